/*
 * Fades the fog colour and the skybox tint from the player's previous fog colour toward this
 * object's colour once the player enters the trigger. Each channel moves 0.01 per physics tick. On
 * entry the new colour is stored on the player controller as its base fog colour, which other
 * scripts use.
 */
using UnityEngine;

public class ChangeFog : MonoBehaviour
{
    private GameObject player;
    private SC_FPSController playerScript;
    [SerializeField] private Color color;
    /// <summary>
    /// Holds the colour of the fade so far. It starts from the player's fogColor at the moment of
    /// entry.
    /// </summary>
    private Color prevColor;
    private bool change = false;

    // Start is called before the first frame update
    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player");
        playerScript = player.GetComponent<SC_FPSController>();
    }

    void FixedUpdate()
    {
        if (change)
        {
            // Each channel moves independently and stops on its target.
            if (prevColor.r > color.r)
            {
                prevColor.r = Mathf.Max(prevColor.r - 0.01f, color.r);
            }
            else if (prevColor.r < color.r)
            {
                prevColor.r = Mathf.Min(prevColor.r + 0.01f, color.r);
            }

            if (prevColor.g > color.g)
            {
                prevColor.g = Mathf.Max(prevColor.g - 0.01f, color.g);
            }
            else if (prevColor.g < color.g)
            {
                prevColor.g = Mathf.Min(prevColor.g + 0.01f, color.g);
            }

            if (prevColor.b > color.b)
            {
                prevColor.b = Mathf.Max(prevColor.b - 0.01f, color.b);
            }
            else if (prevColor.b < color.b)
            {
                prevColor.b = Mathf.Min(prevColor.b + 0.01f, color.b);
            }

            RenderSettings.fogColor = new Color(prevColor.r, prevColor.g, prevColor.b);

            // Only one skybox property is set: _Tint if the material has it, otherwise _SkyTint,
            // otherwise neither.
            if (RenderSettings.skybox.HasProperty("_Tint"))
            {
                RenderSettings.skybox.SetColor("_Tint", new Color(prevColor.r, prevColor.g, prevColor.b));
            }
            else if (RenderSettings.skybox.HasProperty("_SkyTint"))
            {
                RenderSettings.skybox.SetColor("_SkyTint", new Color(prevColor.r, prevColor.g, prevColor.b));
            }

            // The fade ends once every channel stands on the target.
            if (prevColor.r == color.r && prevColor.g == color.g && prevColor.b == color.b)
            {
                change = false;
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            // The old colour is read before it is overwritten, so the fade starts from the colour
            // in effect before this trigger. For example, fading from black to a red of 0.5 brings
            // the red channel to its target after 50 ticks.
            prevColor = playerScript.fogColor;
            playerScript.fogColor = color;
            change = true;
        }
    }

    
}
