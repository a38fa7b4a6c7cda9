using UnityEngine;

/// <summary>
/// Plays its clip once each time the player enters the trigger, then mutes the source once a clip's
/// length has elapsed.
/// </summary>
public class Ambience : MonoBehaviour
{
    [SerializeField] private AudioSource sound;
    private bool startedSound = false;
    private float soundTimer = 0f;
    private float soundLength;

    // Update is called once per frame
    void Update()
    {
        // Read every frame so a clip swapped at runtime still sets the cutoff.
        soundLength = sound.clip.length;

        if (startedSound)
        {
            soundTimer += Time.deltaTime;
            if (soundTimer >= soundLength)
            {
                // Muted rather than stopped; the player's Death unmutes objects tagged Ambience.
                sound.mute = true;
                startedSound = false;
                soundTimer = 0f;
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            // Unmuted first, as an earlier entry may have muted it.
            sound.mute = false;
            sound.Play();
            startedSound = true;
        }
    }
}
