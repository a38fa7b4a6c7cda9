using UnityEngine;

/// <summary>
/// Monster that wanders a box around its platform, chases when it sees a moving player, drives the
/// heartbeat and its red fog pulse, and kills on contact.
/// </summary>
public class Enemy : MonoBehaviour
{
    private Rigidbody rb;
    private Vector3 startingPosition;
    private bool chasing;
    private FieldOfView fov;

    [SerializeField] private bool big;

    // Movement boundaries
    [SerializeField] private GameObject platform;
    float topBounds;
    float bottomBounds;
    float leftBounds;
    float rightBounds;

    // Heartbeat
    private GameObject player;
    private SC_FPSController playerScript;
    private AudioSource heartbeat;
    private float heartbeatTimer;
    private float heartbeatInterval;
    private float redColor = 0f;
    private float greenColor = 0f;
    private float blueColor = 0f;

    // Audios
    [SerializeField] private AudioSource footsteps;
    private float footstepsTimer;
    [SerializeField] private AudioSource scream;
    private bool screamed;

    // Disable
    [SerializeField] private int disableAt;

    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody>();
        startingPosition = gameObject.transform.position; // store start position
        chasing = false; // default navigate mode
        fov = GetComponent<FieldOfView>(); // refer to Field-of-View

        // initialize movement boundaries
        float xScale = platform.transform.localScale.x;
        float zScale = platform.transform.localScale.z;
        Vector3 v = platform.transform.position;
        // Wander box extends half the platform scale forward and sideways but only a fifth
        // backward. Example: z 100 at scale 50 gives 125 top and 90 bottom.
        topBounds = v.z + (zScale / 2);
        bottomBounds = v.z - (zScale / 5);
        leftBounds = v.x - (xScale / 2);
        rightBounds = v.x + (xScale / 2);

        // initialize heartbeat stuff
        player = GameObject.FindGameObjectWithTag("Player");
        playerScript = player.GetComponent<SC_FPSController>();
        heartbeat = GameObject.FindGameObjectWithTag("Heartbeat").GetComponent<AudioSource>();
    }

    void FixedUpdate()
    {
        footstepsTimer += Time.deltaTime; // tick up timer for walking sound effects

        if (!chasing) // navigate
        {
            // Translate moves in local space, so wandering is always straight ahead at 0.1 units
            // per tick.
            rb.transform.Translate(new Vector3(0, 0, 0.1f));

            if (footstepsTimer >= 0.75f) // walking sound
            {
                footsteps.Play();
                footstepsTimer = 0f;
            }
            /* movement restrictions */
            if (rb.transform.position.x > rightBounds)
            {
                // Random.Range with ints excludes the upper bound, so 316 yields at most 315
                // degrees; each case picks a heading back into the box.
                rb.transform.rotation = Quaternion.Euler(0, Random.Range(225, 316), 0); // If on our right, rotate between 225 and 315 degrees (90 fields of view)
            }
            if (rb.transform.position.x < leftBounds)
            {
                rb.transform.rotation = Quaternion.Euler(0, Random.Range(45, 136), 0); // If on our left, rotate between 45 and 135 degrees (90 fields of view)
            }
            if (rb.transform.position.z > topBounds)
            {
                rb.transform.rotation = Quaternion.Euler(0, Random.Range(135, 226), 0); // If at our front, rotate between 135 and 225 degrees (90 fields of view)
            }
            if (rb.transform.position.z < bottomBounds)
            {
                // Checks run in order, so at a corner the last matching check sets the heading.
                rb.transform.rotation = Quaternion.Euler(0, Random.Range(-45, 46), 0); // If at our back, rotate between -45 and 45 degrees (90 fields of view)
            }
        }
        else // chase
        {
            if (!big) // walking sound, faster when big
            {
                if (footstepsTimer >= 0.25)
                {
                    footsteps.Play();
                    footstepsTimer = 0f;
                }
            }
            else
            {
                if (footstepsTimer >= 0.15)
                {
                    footsteps.Play();
                    footstepsTimer = 0f;
                }
            }
            Vector3 direction = player.transform.position - transform.position; // look at player
            // Flattened so the monster turns only around the vertical axis.
            direction.y = 0;
            rb.transform.rotation = Quaternion.LookRotation(direction);
            if (!big)
            {
                rb.transform.Translate(new Vector3(0, 0, 0.15f)); // speed up
            }
            else
            {
                rb.transform.Translate(new Vector3(0, 0, 0.3f)); // even faster
            }
        }

        // Chasing needs both sight and the player's heartbeat flag, so standing still or being on
        // a platform stops the chase.
        if (fov.canSeePlayer && playerScript.GetHeartbeat()) // if we can see the player
        {
            chasing = true; // chase
            if (!screamed)
            {
                scream.Play(); // THE BIG SCREAM
                screamed = true;
            }
        }
        else
        {
            chasing = false; // navigate
            // Resetting lets the scream play again on the next sighting.
            screamed = false;
        }

        if (playerScript.GetHeartbeat()) // if player moves
        {
            heartbeatTimer += Time.deltaTime; // tick up timer for heartbeat

            // The interval used here comes from the previous tick's distance calculation below.
            if (heartbeatTimer >= heartbeatInterval) // based on our heartbeatInterval, play a heartbeat
            {
                // Resets fog to the player's base colour before starting a new red pulse.
                RenderSettings.fogColor = new Color(playerScript.fogColor.r, playerScript.fogColor.g, playerScript.fogColor.b);

                if (RenderSettings.skybox.HasProperty("_Tint"))
                {
                    RenderSettings.skybox.SetColor("_Tint", new Color(playerScript.fogColor.r, playerScript.fogColor.g, playerScript.fogColor.b));
                }
                else if (RenderSettings.skybox.HasProperty("_SkyTint"))
                {
                    RenderSettings.skybox.SetColor("_SkyTint", new Color(playerScript.fogColor.r, playerScript.fogColor.g, playerScript.fogColor.b));
                }

                heartbeatTimer = 0f;
                redColor = 0.525f;
                greenColor = 0f;
                blueColor = 0f;
                heartbeat.Stop();
                heartbeat.Play();
                // Clears the player's flag, so each step on a field yields at most one beat per
                // monster; the player's trigger stay sets it again.
                playerScript.SetHeartbeat(false); // stop checking for heartbeats until player moves again
            }
        }
        else
        {
            heartbeatTimer = 0f;
        }

        float distance = Vector3.Distance(transform.position, player.transform.position); // get distance from player

        // Closer means faster beats: inside the view radius 0.25 s, within 7.5 more 0.5 s, within
        // 15 more 1 s, beyond that 2 s.
        if (distance <= fov.radius)
        {
            heartbeatInterval = 0.25f;
        }
        else if (distance <= fov.radius + 7.5f && distance > fov.radius)
        {
            heartbeatInterval = 0.5f;
        }
        else if (distance <= fov.radius + 15f && distance > fov.radius + 7.5f)
        {
            heartbeatInterval = 1f;
        }
        else if (distance > fov.radius + 15f)
        {
            heartbeatInterval = 2f;
        }

        // Pulse runs from red 0.525 toward the base colour by 0.025 per tick and ends once it stands
        // on it.
        if (redColor > 0f) // change screen color
        {
            if (redColor > playerScript.fogColor.r)
            {
                redColor = Mathf.Max(redColor - 0.025f, playerScript.fogColor.r);
            }
            else if (redColor < playerScript.fogColor.r)
            {
                redColor = Mathf.Min(redColor + 0.025f, playerScript.fogColor.r);
            }

            // Green and blue only rise, so they never come back down on their own.
            if (greenColor < playerScript.fogColor.g)
            {
                greenColor = Mathf.Min(greenColor + 0.025f, playerScript.fogColor.g);
            }

            if (blueColor < playerScript.fogColor.b)
            {
                blueColor = Mathf.Min(blueColor + 0.025f, playerScript.fogColor.b);
            }

            RenderSettings.fogColor = new Color(redColor, greenColor, blueColor);

            if (RenderSettings.skybox.HasProperty("_Tint"))
            {
                RenderSettings.skybox.SetColor("_Tint", new Color(redColor, greenColor, blueColor));
            }
            else if (RenderSettings.skybox.HasProperty("_SkyTint"))
            {
                RenderSettings.skybox.SetColor("_SkyTint", new Color(redColor, greenColor, blueColor));
            }

            if (redColor == playerScript.fogColor.r && greenColor >= playerScript.fogColor.g && blueColor >= playerScript.fogColor.b)
            {
                redColor = 0f;
            }
        }
    }

    // collision to deal with walls and platform edges
    void OnCollisionEnter(Collision collision)
    {
        // Bumping a wall or platform edge turns the monster roughly around.
        if (collision.gameObject.tag == "Obstruction" || collision.gameObject.tag == "Platform")
        {
            rb.transform.Rotate(new Vector3(0, Random.Range(135, 226), 0)); // turn around
        }

        if (collision.gameObject.tag == "Player")
        {
            playerScript.Death();
            chasing = false; // navigate

            // back to start
            gameObject.transform.position = startingPosition;
            // Resets facing too, unlike the trigger path below.
            gameObject.transform.rotation = Quaternion.Euler(0, -45, 0);
        }
    }

    // player death
    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            playerScript.Death();
            chasing = false; // navigate
            gameObject.transform.position = startingPosition; // back to start
        }
    }

    /// <summary>
    /// Called by a checkpoint; once disabled the monster stays off for the session.
    /// </summary>
    public void CheckCheckpoint(int checkpoint)
    {
        if (checkpoint == disableAt)
        {
            gameObject.SetActive(false);
        }
    }
}
