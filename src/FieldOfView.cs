using UnityEngine;

/// <summary>
/// Monster sight: the player is seen within the view radius and within half the view angle of the
/// monster's forward direction.
/// </summary>
public class FieldOfView : MonoBehaviour
{
    public float radius;
    [SerializeField] private float angle; // whole view angle in degrees

    [HideInInspector]
    public bool canSeePlayer;
    private GameObject player;

    // Start is called before the first frame update
    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player");
    }

    void FixedUpdate()
    {
        Vector3 direction = player.transform.position - transform.position;
        canSeePlayer = Vector3.Distance(transform.position, player.transform.position) <= radius && Vector3.Angle(transform.forward, direction) <= angle / 2;
    }
}
