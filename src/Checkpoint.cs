/*
 * Marks this checkpoint as reached when the player enters it. It swaps its material and records
 * its number on the player controller, along with a spawn point 25 units above it. It then tells
 * each platform, field and enemy found at start to disable itself if its disable number matches.
 * The message shown on entry is cleared when the player leaves.
 */
using UnityEngine;
using TMPro;

public class Checkpoint : MonoBehaviour
{
    private SC_FPSController player;
    private MeshRenderer meshRenderer;
    [SerializeField] private Material material;
    [SerializeField] private int checkpoint;
    private GameObject[] platforms;
    private GameObject[] fields;
    private GameObject[] enemies;
    private TMP_Text checkpointText;

    // Start is called before the first frame update
    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player").GetComponent<SC_FPSController>();
        meshRenderer = GetComponent<MeshRenderer>();
        platforms = GameObject.FindGameObjectsWithTag("Platform");
        fields = GameObject.FindGameObjectsWithTag("Field");
        enemies = GameObject.FindGameObjectsWithTag("Enemy");
        checkpointText = GameObject.FindGameObjectWithTag("CheckpointText").GetComponent<TMP_Text>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            meshRenderer.material = material;

            // The message appears only when the checkpoint number changes, and never for
            // checkpoint 7.
            if (player.GetCheckpoint() != checkpoint && checkpoint != 7)
            {
                checkpointText.text = "Checkpoint Reached";
            }

            player.SetCheckpoint(checkpoint);
            player.SetCheckpointLocation(new Vector3(transform.position.x, transform.position.y + 25f, transform.position.z));

            foreach (GameObject platform in platforms)
            {
                platform.GetComponent<Platform>().CheckCheckpoint(checkpoint);
            }

            foreach (GameObject field in fields)
            {
                // Field-tagged objects are also looked up as Platform components, so each of them
                // needs one.
                field.GetComponent<Platform>().CheckCheckpoint(checkpoint);
            }

            foreach (GameObject enemy in enemies)
            {
                enemy.GetComponent<Enemy>().CheckCheckpoint(checkpoint);
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            checkpointText.text = "";
        }
    }
}
