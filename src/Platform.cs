/*
 * Disables itself when a checkpoint with its number is reached. Mutes its own audio once the
 * player enters it.
 */
using UnityEngine;

public class Platform : MonoBehaviour
{
    [SerializeField] private int disableAt;

    public void CheckCheckpoint(int checkpoint)
    {
        if (checkpoint == disableAt)
        {
            gameObject.SetActive(false);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            GetComponent<AudioSource>().mute = true;
        }
    }
}
