/*
 * First-person controller. It moves a CharacterController in FixedUpdate from keyboard input and
 * from mouse deltas gathered in Update. It also holds state that other scripts read and set: the
 * checkpoint number and spawn point, the heartbeat flag that enemies depend on, and the base fog
 * colour. Death pins the player to the spawn point for at least 0.1 s of ticks and unmutes the
 * level's sounds. Falling 50 units below the height last left from a platform, field or ending
 * also counts as death.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

[RequireComponent(typeof(CharacterController))]
public class SC_FPSController : MonoBehaviour
{
    // For controls
    public float walkingSpeed = 7.5f;
    public float runningSpeed = 11.5f;
    public float jumpSpeed = 8.0f;
    public float gravity = 20.0f;

    // Player camera
    public Camera playerCamera;
    public float lookSpeed = 2.0f;
    public float lookXLimit = 45.0f;

    /// <summary>
    /// Kept between ticks so vertical speed builds up under gravity while airborne. The horizontal
    /// part is rebuilt from input on every tick.
    /// </summary>
    Vector3 moveDirection = Vector3.zero;

    [HideInInspector]
    public bool canMove = true;
    private Rigidbody rb;
    private CharacterController characterController;
    private float rotationX;
    // Mouse input of the frames since the last physics tick
    private float mouseX;
    private float mouseY;
    private bool mouseClicked;
    private Vector3 hitNormal;
    private bool isGrounded;
    /// <summary>
    /// True while airborne. A platform or field entry plays the landing sound only while this is
    /// set.
    /// </summary>
    private bool jumping;

    // Death
    public bool dead;
    private float deadTimer;

    // Heartbeat
    private bool heartbeat;

    // Screen Color
    public Color fogColor;

    // Platforms, Fields, Ambiences, Ending
    private GameObject[] platforms;
    private GameObject[] fields;
    private GameObject[] ambiences;
    private GameObject ending;

    // Spawning at Checkpoints
    private int checkpoint;
    private Vector3 checkpointLocation;

    // Falling off Platform
    private float platformY;

    // UI
    [SerializeField] private TMP_Text respawning;
    [SerializeField] private AudioSource jump;
    [SerializeField] private AudioSource land;
    [SerializeField] private AudioSource footsteps;
    [SerializeField] private AudioSource slide;

    public int GetCheckpoint()
    {
        return checkpoint;
    }

    public void SetCheckpoint(int set)
    {
        checkpoint = set;
    }

    public bool GetHeartbeat()
    {
        return heartbeat;
    }

    public void SetHeartbeat(bool set)
    {
        heartbeat = set;
    }

    public Vector3 GetCheckpointLocation()
    {
        return checkpointLocation;
    }

    public void SetCheckpointLocation(Vector3 set)
    {
        checkpointLocation = set;
    }

    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody>();
        characterController = GetComponent<CharacterController>();
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
        platforms = GameObject.FindGameObjectsWithTag("Platform");
        fields = GameObject.FindGameObjectsWithTag("Field");
        ambiences = GameObject.FindGameObjectsWithTag("Ambience");
        ending = GameObject.FindGameObjectWithTag("Ending");
        fogColor = new Color(0, 0, 0); // change screen color
        RenderSettings.fogColor = new Color(fogColor.r, fogColor.g, fogColor.b);

        if (RenderSettings.skybox.HasProperty("_Tint"))
        {
            RenderSettings.skybox.SetColor("_Tint", new Color(fogColor.r, fogColor.g, fogColor.b));
        }
        else if (RenderSettings.skybox.HasProperty("_SkyTint"))
        {
            RenderSettings.skybox.SetColor("_SkyTint", new Color(fogColor.r, fogColor.g, fogColor.b));
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Mouse deltas and clicks come per frame, while physics ticks may run less or more often, so
        // they are gathered here for the next tick.
        mouseX += Input.GetAxis("Mouse X");
        mouseY += Input.GetAxis("Mouse Y");
        // The OR keeps a click from any frame until FixedUpdate consumes it.
        mouseClicked |= Input.GetMouseButtonDown(0);
    }

    void FixedUpdate()
    {
        Vector3 forward = transform.TransformDirection(Vector3.forward);
        Vector3 right = transform.TransformDirection(Vector3.right);

        bool isRunning = Input.GetKey(KeyCode.LeftShift);
        // Forward speed comes from the vertical axis and sideways speed from the horizontal axis.
        // Both are zero while canMove is false. For example, full forward input with Left Shift
        // held gives 11.5.
        float curSpeedX = canMove ? (isRunning ? runningSpeed : walkingSpeed) * Input.GetAxis("Vertical") : 0;
        float curSpeedY = canMove ? (isRunning ? runningSpeed : walkingSpeed) * Input.GetAxis("Horizontal") : 0;
        float movementDirectionY = moveDirection.y;
        moveDirection = (forward * curSpeedX) + (right * curSpeedY); // set moveDirection using key inputs

        if (Input.GetButton("Jump") && canMove && characterController.isGrounded) // press space to jump
        {
            moveDirection.y = jumpSpeed;
            jump.Play(); // jump sound effect
            jumping = true;
        }
        else // otherwise, move normally
        {
            moveDirection.y = movementDirectionY;
        }

        if (!characterController.isGrounded) // add gravity if not touching ground
        {
            // Each airborne tick subtracts gravity times deltaTime. With the defaults and a 0.02 s
            // tick that is 0.4 per tick, so a jump at 8 peaks after about 20 ticks.
            moveDirection.y -= gravity * Time.deltaTime;
            jumping = true;
        }
        else // we're touching the ground
        {
            jumping = false;
        }

        if (dead) // if the player has been killed
        {
            deadTimer += Time.deltaTime;
            // The player is placed back on the spawn point on every dead tick, and Move is
            // skipped, so no input moves them until the hold ends.
            transform.position = checkpointLocation; // spawn at last checkpoint
            respawning.text = "Respawning...";

            // change screen color
            RenderSettings.fogColor = new Color(fogColor.r, fogColor.g, fogColor.b);

            if (RenderSettings.skybox.HasProperty("_Tint"))
            {
                RenderSettings.skybox.SetColor("_Tint", new Color(fogColor.r, fogColor.g, fogColor.b));
            }
            else if (RenderSettings.skybox.HasProperty("_SkyTint"))
            {
                RenderSettings.skybox.SetColor("_SkyTint", new Color(fogColor.r, fogColor.g, fogColor.b));
            }

            if (transform.position.x == checkpointLocation.x && transform.position.z == checkpointLocation.z && deadTimer >= 0.1f)
            {
                // back in bounds, so reset
                dead = false;
                deadTimer = 0f;
            }
            else if (transform.position.x != checkpointLocation.x && transform.position.z != checkpointLocation.z && deadTimer < 0.1f)
            {
                deadTimer = 0f;
            }
        }
        else // alive
        {
            // A slope steeper than slopeLimit counts as not grounded, even when the controller
            // reports ground. The player is then pushed along the surface normal and input is
            // disabled until a walkable surface is touched. For example, a normal with x 0.5 and y
            // 0.7 adds (10 - 0.7) * 0.5 = 4.65 to the x speed.
            isGrounded = Vector3.Angle(Vector3.up, hitNormal) <= characterController.slopeLimit;

            if (!isGrounded && characterController.isGrounded) // falling off platform
            {
                moveDirection.y -= gravity * Time.deltaTime;
                curSpeedX += (10f - hitNormal.y) * hitNormal.x;
                curSpeedY += (10f - hitNormal.y) * hitNormal.z;
                moveDirection = new Vector3(curSpeedX, moveDirection.y, curSpeedY);
                canMove = false;
            }
            else if (isGrounded)
            {
                canMove = true;
            }

            characterController.Move(moveDirection * Time.deltaTime);
        }

        // camera movement
        rotationX += -mouseY * lookSpeed;
        rotationX = Mathf.Clamp(rotationX, -lookXLimit, lookXLimit);
        playerCamera.transform.localRotation = Quaternion.Euler(rotationX, 0, 0);
        transform.rotation *= Quaternion.Euler(0, mouseX * lookSpeed, 0);
        mouseX = 0f;
        mouseY = 0f;

        // For example, leaving a platform at y 10 causes death once y reaches -40.
        if (transform.position.y <= platformY - 50f)
        {
            Death();
        }

        // clicking the mouse replays the ambience
        if (mouseClicked)
        {
            mouseClicked = false;
            // platform and field sounds
            for (int i = 0; i < platforms.Length; i++)
            {
                AudioSource sound = platforms[i].GetComponent<AudioSource>();
                sound.Stop();
                sound.Play();
            }

            for (int i = 0; i < fields.Length; i++)
            {
                AudioSource sound = fields[i].GetComponent<AudioSource>();
                sound.Stop();
                sound.Play();
            }

            // the elusive ending sound of doom
            ending.GetComponent<AudioSource>().Stop();
            ending.GetComponent<AudioSource>().Play();
        }
    }

    // landing when falling
    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Platform" || other.gameObject.tag == "Field")
        {
            // The landing sound, the return of movement and the clearing of the respawn text
            // happen only when arriving airborne.
            if (jumping)
            {
                land.Play();
                canMove = true;
                respawning.text = "";
            }
        }

        if (other.gameObject.tag == "Ending")
        {
            land.Play();
            canMove = false;
            respawning.text = "";
        }
        
        if (other.gameObject.tag == "Field" || other.gameObject.tag == "Hill")
        {
            heartbeat = true;
        }

        // Stepping onto a platform clears heartbeat, so enemies stop chasing. Fields and hills set
        // it again on every stay tick.
        if (other.gameObject.tag == "Platform")
        {
            heartbeat = false;
            respawning.text = "";
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if (other.gameObject.tag == "Field" || other.gameObject.tag == "Hill")
        {
            heartbeat = true;
        }

        if (other.gameObject.tag == "Ending")
        {
            canMove = false;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag == "Platform" || other.gameObject.tag == "Field" || other.gameObject.tag == "Ending")
        {
            // Stores the height that the fall-death check in FixedUpdate measures against.
            platformY = transform.position.y;
        }
    }

    // collision against platform
    void OnControllerColliderHit(ControllerColliderHit hit)
    {
        // Runs during Move, so FixedUpdate works from the normal found by the previous tick's
        // Move.
        hitNormal = hit.normal;
    }

    // called when player has been killed by enemy or falls off the platform
    public void Death()
    {
        dead = true;
        heartbeat = false;
        moveDirection = Vector3.zero;
        canMove = false;
        transform.position = checkpointLocation;
        // Marked as airborne so the next platform or field entry counts as a landing and clears
        // the respawn text.
        jumping = true;

        // unmute audios
        for (int i = 0; i < platforms.Length; i++)
        {
            // Unmutes the sounds that platforms and ambience triggers mute on entry, so they play
            // again after respawn.
            platforms[i].GetComponent<AudioSource>().mute = false;
        }

        for (int i = 0; i < fields.Length; i++)
        {
            fields[i].GetComponent<AudioSource>().mute = false;
        }

        for (int i = 0; i < ambiences.Length; i++)
        {
            ambiences[i].GetComponent<AudioSource>().mute = false;
        }
    }

    // called when player steps on slides
    public void PlaySlide()
    {
        slide.Play();
    }
}
