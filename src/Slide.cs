using UnityEngine;

/// <summary>
/// Trigger that plays the player's slide sound whenever the player enters it.
/// </summary>
public class Slide : MonoBehaviour
{
    private SC_FPSController player; // refer to above player

    // Start is called before the first frame update
    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player").GetComponent<SC_FPSController>();
    }

    // play slide sound on contact
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            player.PlaySlide();
        }
    }
}
