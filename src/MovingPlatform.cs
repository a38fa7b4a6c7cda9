using UnityEngine;

/// <summary>
/// Platform that travels between two endpoints at 5 units per second, pausing at each end and
/// carrying the player while in contact.
/// </summary>
public class MovingPlatform : MonoBehaviour
{
    // endpoints for moving platform
    [SerializeField] private Vector3 endpoint1;
    [SerializeField] private Vector3 endpoint2;

    /// <summary>
    /// Without alternate it stops after one trip to endpoint 2.
    /// </summary>
    [SerializeField] private bool startOnContact; // only start moving after player steps on it
    [SerializeField] private bool alternate; // default move once from point 1 to point 2. True will alternate.

    [SerializeField] private float pauseLength;
    private float pauseTimer;

    private bool move; // determines if platform should start moving
    private bool direction; // determine where platform is going. False: initial direction. True: opposite direction.
    private GameObject player;
    private SC_FPSController playerScript;
    private bool contact;
    [SerializeField] private AudioSource conveyorBelt;

    // Start is called before the first frame update
    void Start()
    {
        if (!startOnContact)
        {
            move = true;
        }
        player = GameObject.FindGameObjectWithTag("Player");
        playerScript = player.GetComponent<SC_FPSController>();
    }

    void FixedUpdate()
    {
        pauseTimer += Time.deltaTime;
        // Exact Vector3 equality works here because MoveTowards lands exactly on the target.
        if (move && pauseTimer > pauseLength)
        {
            if (!conveyorBelt.isPlaying && (!direction || alternate))
            {
                conveyorBelt.Play();
            }

            // Reaching an end restarts the pause, so the platform waits pauseLength there.
            if (transform.position == endpoint2 && !direction) // destination is endpoint 2, reset timer, set direction true, and reset audio
            {
                pauseTimer = 0f;
                direction = true;
                conveyorBelt.Stop();
            }
            else if (transform.position == endpoint1 && direction) // destination is endpoint 1, reset timer, set direction false, and reset audio
            {
                pauseTimer = 0f;
                direction = false;
                conveyorBelt.Stop();
            }
        }
        
        // Runs every tick while the player is dead, holding the platform at endpoint 1.
        if (playerScript.dead) // if player dies, reset position and timer
        {
            if (startOnContact)
            {
                move = false;
            }
            pauseTimer = 0f;
            direction = false;
            transform.position = endpoint1;
            conveyorBelt.Stop();
        }
    }

    // Happens after all movement
    private void LateUpdate()
    {
        // Moves in LateUpdate so the carried player is shifted after its own physics movement;
        // speed is frame based here, not fixed.
        if (move && pauseTimer > pauseLength)
        {
            Vector3 previous = transform.position;
            if (!direction) // direction false
            {
                transform.position = Vector3.MoveTowards(transform.position, endpoint2, 5f * Time.deltaTime);
                if (contact)
                {
                    // Moves the player by the platform's horizontal travel, keeping the player's
                    // height.
                    player.transform.position += new Vector3(transform.position.x - previous.x, 0f, transform.position.z - previous.z);
                }
            }
            else if (direction && alternate) // direction true and alternate true
            {
                transform.position = Vector3.MoveTowards(transform.position, endpoint1, 5f * Time.deltaTime);
                if (contact)
                {
                    player.transform.position += new Vector3(transform.position.x - previous.x, 0f, transform.position.z - previous.z);
                }
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player" && startOnContact)
        {
            move = true;
            contact = true;
        }
        if (other.gameObject.tag == "Player")
        {
            contact = true;
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            contact = true;
        }
    }
    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            contact = false;
        }
    }
}
