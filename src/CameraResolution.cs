/*
 * Keeps the game view at a 16:9 aspect. When the screen size changes, at start or on any later
 * frame, it shrinks the camera viewport and centres it, which leaves bars above and below or at
 * the sides. Outside the editor, the whole screen is cleared to black before each cull, so those
 * bars are black.
 */
using UnityEngine;

public class CameraResolution : MonoBehaviour
{
    int ScreenSizeX;
    int ScreenSizeY;

    void RescaleCamera()
    {
        if (Screen.width == ScreenSizeX && Screen.height == ScreenSizeY)
        {
            return;
        }

        float targetaspect = 16.0f / 9.0f;
        float windowaspect = (float)Screen.width / Screen.height;

        // Below 1 the window is narrower than 16:9, so the height shrinks and the view is centred
        // vertically. For example, a 4:3 window gives 1.333 / 1.778 = 0.75, so the height is 0.75
        // and y is 0.125.
        float scaleheight = windowaspect / targetaspect;

        Camera camera = GetComponent<Camera>();

        if (scaleheight < 1.0f)
        {
            Rect rect = camera.rect;
            rect.width = 1.0f;
            rect.height = scaleheight;
            rect.x = 0;
            rect.y = (1.0f - scaleheight) / 2.0f;

            camera.rect = rect;
        }
        else
        {
            float scalewidth = 1.0f / scaleheight;
            Rect rect = camera.rect;
            rect.width = scalewidth;
            rect.height = 1.0f;
            rect.x = (1.0f - scalewidth) / 2.0f;
            rect.y = 0;

            camera.rect = rect;
        }

        ScreenSizeX = Screen.width;
        ScreenSizeY = Screen.height;
    }

    void OnPreCull()
    {
        if (Application.isEditor) return;
        Rect viewport = Camera.main.rect;

        Camera.main.rect = new Rect(0, 0, 1, 1);
        GL.Clear(true, true, Color.black);

        Camera.main.rect = viewport;

    }

    // Start is called before the first frame update
    void Start()
    {
        RescaleCamera();
    }

    // Update is called once per frame
    void Update()
    {
        RescaleCamera();
    }
}
