/*
 * Fades a full-screen image to black after the player enters the trigger, then loads the Ending
 * scene. When scene is true, it instead fades the image out and then shows a congratulations line.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class Ending : MonoBehaviour
{
    [SerializeField] private bool scene;
    private Image fade;
    private TMP_Text checkpointText;
    private float timer;
    private bool begin;

    // Start is called before the first frame update
    void Start()
    {
        fade = GameObject.FindGameObjectWithTag("Fade").GetComponent<Image>();
        checkpointText = GameObject.FindGameObjectWithTag("CheckpointText").GetComponent<TMP_Text>();
    }

    void FixedUpdate()
    {
        if (begin && !scene)
        {
            timer += Time.deltaTime;
            if (timer < 1.5f)
            {
                // Alpha rises by 0.02 per tick until 1.5 seconds of tick time have passed. From
                // then on, LoadScene is called on each tick.
                fade.color = new Color(0, 0, 0, fade.color.a + 0.02f);
            }
            else
            {
                SceneManager.LoadScene("Ending");
            }
        }
        else if (scene)
        {
            fade.color = new Color(0, 0, 0, fade.color.a - 0.02f);
            if (fade.color.a <= 0)
            {
                checkpointText.text = "Congratulations! You beat the game!";
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            begin = true;
        }
    }
}
