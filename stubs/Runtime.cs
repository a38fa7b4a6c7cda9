// A stand-in for the Unity engine, not the engine: input, time, screen, application, camera, materials,
// sound sources and the colliders that scripts call. The host part sets the input, the screen size and
// isGrounded; sounds, quitting and scene loads are written to the console in place of a speaker.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { LeftShift, Escape }

    public enum CursorLockMode { None, Locked }

    public static class Input
    {
        // Held axes, keys and buttons, set by the host part.
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        public static readonly HashSet<string> buttons = new HashSet<string>();
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static bool clicked;

        // Presses a key, or the left mouse button, for the next tick.
        public static void Press(KeyCode key) => keysDown.Add(key);

        public static void Click() => clicked = true;

        internal static void EndTick()
        {
            keysDown.Clear();
            clicked = false;
        }

        public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);

        public static bool GetKey(KeyCode key) => keys.Contains(key);

        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        public static bool GetButton(string buttonName) => buttons.Contains(buttonName);

        public static bool GetMouseButtonDown(int button) => button == 0 && clicked;
    }

    public static class Time
    {
        internal static float time;

        // Every tick is one fixed step.
        public static float deltaTime => 0.02f;
    }

    public static class Screen
    {
        public static int width;
        public static int height;
    }

    public static class Application
    {
        public static bool hasQuit;
        public static int targetFrameRate = -1;

        // A player build, not the editor.
        public static bool isEditor => false;

        public static void Quit()
        {
            hasQuit = true;
            Console.WriteLine("[application] quit");
        }
    }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public static class GL
    {
        // There is no renderer: nothing is cleared.
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
    }

    public static class RenderSettings
    {
        public static Color fogColor;
        public static Material skybox;
    }

    public class Camera : Component
    {
        public Rect rect = new Rect(0, 0, 1, 1);

        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();
    }

    // A blank material: the colour properties its shader has, and nothing to draw.
    public class Material
    {
        public readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material(params string[] colorProperties)
        {
            foreach (string property in colorProperties)
            {
                colors[property] = default;
            }
        }

        public bool HasProperty(string name) => colors.ContainsKey(name);

        public void SetColor(string name, Color value)
        {
            colors[name] = value;
        }
    }

    public class MeshRenderer : Component
    {
        public Material material;
    }

    // A blank clip: a name and a length.
    public class AudioClip
    {
        public string name;
        public float length;
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool mute;
        bool playing;
        float startTime;

        public bool isPlaying => playing && Time.time - startTime < clip.length;

        public void Play()
        {
            if (!gameObject.activeSelf)
            {
                return;
            }
            playing = true;
            startTime = Time.time;
            Console.WriteLine($"[sound] {clip.name}{(mute ? " (muted)" : "")}");
        }

        public void Stop()
        {
            playing = false;
        }
    }

    public class Rigidbody : Component { }

    public class Collider : Component { }

    public class CharacterController : Collider
    {
        public bool isGrounded;
        public float slopeLimit = 45f;

        // No physics: the motion is added to the position; the host part keeps the player on the ground.
        public void Move(Vector3 motion)
        {
            transform.position += motion;
        }
    }

    public class Collision
    {
        public GameObject gameObject;
    }

    public class ControllerColliderHit
    {
        public Vector3 normal;
    }
}
