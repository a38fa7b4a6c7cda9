/*
 * Caps the frame rate at 60. Quits the application on Escape or when QuitGame is called.
 */
using UnityEngine;

public class ExitGame : MonoBehaviour
{
    private void Start()
    {
        Application.targetFrameRate = 60;
    }
    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
    }

    public void QuitGame()
    {
        Application.Quit();
    }
}
