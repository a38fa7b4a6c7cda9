// The host's part of the engine: builds the game's scenes with the tags and serialized values a scene
// file would give them, and sends the contacts that a physics engine would find.
using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Handles on the level's objects, filled by BuildLevel. The example and the tests use them to
/// place the player and send contacts without searching by tag.
/// </summary>
public class Level
{
    public GameObject player, camera, start, ledge, far, field, hill, checkpoint1, checkpoint2, conveyor, monster,
        fog, ambience, slide, ending;
}

public static class Scenes
{
    public static GameObject play, quit; // the menu's buttons
    public static Level level;
    static GameObject ground; // what the player stands on

    /// <summary>
    /// SceneManager.EndTick runs these builders after clearing the object list, so each load starts
    /// from empty.
    /// </summary>
    public static void Register()
    {
        SceneManager.Register("Menu", BuildMenu);
        SceneManager.Register("Level", BuildLevel);
        SceneManager.Register("Ending", BuildEnding);
    }

    static void BuildMenu()
    {
        // Clearing level makes Run skip Stand in scenes that have no player.
        level = null;
        play = Make("Play", "Untagged", 0, 0, 0);
        play.AddComponent<ChangeScene>();
        quit = Make("Quit", "Untagged", 0, 0, 0);
        quit.AddComponent<ExitGame>();
    }

    static void BuildLevel()
    {
        Level l = level = new Level();
        // The skybox has a _Tint colour property, so a fog change has a tint to set. Job10 swaps
        // in _SkyTint as well.
        RenderSettings.skybox = new Material("_Tint");
        Make("CheckpointText", "CheckpointText", 0, 0, 0).AddComponent<TMP_Text>();
        Make("Fade", "Fade", 0, 0, 0).AddComponent<Image>();
        Sound(Make("Heartbeat", "Heartbeat", 0, 0, 0), "heartbeat", 0.2f);
        Make("Exit", "Untagged", 0, 0, 0).AddComponent<ExitGame>();
        GameObject respawning = Make("RespawningText", "Untagged", 0, 0, 0);
        respawning.AddComponent<TMP_Text>();
        l.camera = Make("Camera", "MainCamera", 0, 0, 0);
        l.camera.AddComponent<Camera>();
        l.camera.AddComponent<CameraResolution>();

        l.player = Make("Player", "Player", 0, 0, 0);
        // Each Sound call adds another AudioSource to the player, and GetComponent<AudioSource>
        // would find only the first one (jump). The controller is therefore handed each source
        // through its own field.
        Add<SC_FPSController>(l.player, ("playerCamera", l.camera.GetComponent<Camera>()), ("respawning", respawning.GetComponent<TMP_Text>()),
            ("jump", Sound(l.player, "jump", 0.5f)), ("land", Sound(l.player, "land", 0.5f)),
            ("footsteps", Sound(l.player, "footsteps", 0.5f)), ("slide", Sound(l.player, "slide", 1f)));
        // Grounded from the start, before any Stand call has run.
        l.player.GetComponent<CharacterController>().isGrounded = true;

        // ground starts as Start, so the first Stand on Start sends OnTriggerStay rather than
        // OnTriggerEnter.
        l.start = ground = Platform("Start", "Platform", 0, 0, 0, 10, 60, 0);
        // The ledge sits 2 units up and has disableAt 2, so it is switched off at checkpoint 2.
        // Start and Far use 0.
        l.ledge = Platform("Ledge", "Platform", 0, 0, 40, 10, 10, 2);
        l.far = Platform("Far", "Platform", 0, 0, 200, 10, 10, 0);
        // 50 by 50 around z 100, and it is the platform given to the monster. Job07 places the
        // player at z 90, 110 and 130 against it.
        l.field = Platform("Field", "Field", 0, 0, 100, 50, 50, 0);
        l.hill = Area("Hill", "Hill", 40, 5, 100);
        l.checkpoint1 = Checkpoint("Checkpoint 1", 0, 0, 0, 1);
        l.checkpoint2 = Checkpoint("Checkpoint 2", 0, 0, 200, 2);

        l.conveyor = Area("Conveyor", "Untagged", 0, 0, 50);
        // The platform runs between z 50 and z 60, waiting 0.5 s at each end.
        Add<MovingPlatform>(l.conveyor, ("endpoint1", new Vector3(0, 0, 50)), ("endpoint2", new Vector3(0, 0, 60)),
            ("startOnContact", true), ("alternate", true), ("pauseLength", 0.5f), ("conveyorBelt", Sound(l.conveyor, "conveyor", 1f)));

        l.monster = Area("Monster", "Enemy", 0, 0, 100);
        l.monster.AddComponent<Rigidbody>();
        // An angle of 90 gives 45 degrees on either side of forward. With forward +z, a player at
        // z 110 is seen, one at z 90 is behind, and one at z 130 is 30 units away, beyond the
        // radius.
        Add<FieldOfView>(l.monster, ("radius", 20f), ("angle", 90f));
        Add<Enemy>(l.monster, ("platform", l.field), ("footsteps", Sound(l.monster, "monster footsteps", 0.3f)),
            ("scream", Sound(l.monster, "scream", 1.5f)), ("disableAt", 2));

        l.fog = Area("Fog", "Untagged", 0, 0, 30);
        Add<ChangeFog>(l.fog, ("color", new Color(0.2f, 0.1f, 0f)));
        l.ambience = Area("Ambience", "Ambience", 0, 0, 20);
        Add<Ambience>(l.ambience, ("sound", Sound(l.ambience, "wind", 1f)));
        l.slide = Area("Slide", "Untagged", 0, 0, 45);
        l.slide.AddComponent<Slide>();
        l.ending = Area("Ending", "Ending", 0, 0, 300);
        // This AudioSource has no field that points to it. Job03 still expects "doom" to replay on
        // a click.
        Sound(l.ending, "doom", 2f);
        l.ending.AddComponent<Ending>();
    }

    static void BuildEnding()
    {
        level = null;
        // The Ending scene starts fully black so that it fades in.
        Make("Fade", "Fade", 0, 0, 0).AddComponent<Image>().color = Color.black;
        Make("CheckpointText", "CheckpointText", 0, 0, 0).AddComponent<TMP_Text>();
        // scene set to true marks this Ending as the one belonging to the Ending scene, as opposed
        // to the trigger area in the level.
        Add<Ending>(Make("Ending", "Untagged", 0, 0, 0), ("scene", true));
        Make("Exit", "Untagged", 0, 0, 0).AddComponent<ExitGame>();
    }

    static GameObject Make(string name, string tag, float x, float y, float z)
    {
        // FindGameObjectWithTag returns the first active object with a tag in creation order. That
        // is why each scene makes its CheckpointText and Fade only once.
        GameObject o = new GameObject(name) { tag = tag };
        o.transform.position = new Vector3(x, y, z);
        return o;
    }

    // An object that is touched: it has a collider.
    static GameObject Area(string name, string tag, float x, float y, float z)
    {
        GameObject o = Make(name, tag, x, y, z);
        o.AddComponent<Collider>();
        return o;
    }

    static GameObject Platform(string name, string tag, float x, float y, float z, float width, float length, int disableAt)
    {
        GameObject o = Area(name, tag, x, y, z);
        o.transform.localScale = new Vector3(width, 1, length);
        // The hum is named after the platform, giving the "Start hum", "Far hum" and similar lines
        // that Job03 counts.
        Sound(o, name + " hum", 2f);
        Add<Platform>(o, ("disableAt", disableAt));
        return o;
    }

    static GameObject Checkpoint(string name, float x, float y, float z, int number)
    {
        GameObject o = Area(name, "Untagged", x, y, z);
        // The renderer's starting material and the Checkpoint's material field are separate
        // instances. Job04 checks that entering swaps the renderer's material.
        o.AddComponent<MeshRenderer>().material = new Material();
        Add<Checkpoint>(o, ("material", new Material()), ("checkpoint", number));
        return o;
    }

    static AudioSource Sound(GameObject o, string clip, float length)
    {
        AudioSource source = o.AddComponent<AudioSource>();
        // length is in seconds. AudioSource.isPlaying compares it with the time elapsed since
        // Play.
        source.clip = new AudioClip { name = clip, length = length };
        return source;
    }

    static T Add<T>(GameObject o, params (string field, object value)[] fields) where T : Component
    {
        T component = o.AddComponent<T>();
        foreach ((string field, object value) in fields)
        {
            Set(component, field, value);
        }
        return component;
    }

    // Sets a serialized field, as the scene loader does.
    public static void Set(object component, string field, object value)
    {
        // Only fields declared on the component's own type or public inherited ones are found. An
        // unknown name makes GetField return null, and SetValue then throws a
        // NullReferenceException.
        component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
    }

    // Sends a trigger message (OnTriggerEnter, OnTriggerStay, OnTriggerExit) to both objects.
    public static void Touch(string message, GameObject a, GameObject b)
    {
        // Each side gets the other's first Collider. For the player that is its
        // CharacterController, which derives from Collider.
        a.SendMessage(message, b.GetComponent<Collider>());
        b.SendMessage(message, a.GetComponent<Collider>());
    }

    public static void Bump(GameObject a, GameObject b)
    {
        // The Collision carries only the other object.
        a.SendMessage("OnCollisionEnter", new Collision { gameObject = b });
        b.SendMessage("OnCollisionEnter", new Collision { gameObject = a });
    }

    // Runs ticks until the count or the condition is reached, or the application quits. With a floor,
    // the player stands on its height: landing there sends OnTriggerEnter, standing OnTriggerStay.
    public static void Run(int ticks, GameObject floor = null, Func<bool> until = null)
    {
        // The condition is checked before each tick, so if it already holds no tick runs at all. A
        // quit, such as escape, also ends the loop early.
        for (int i = 0; i < ticks && !(until?.Invoke() ?? false) && !Application.hasQuit; i++)
        {
            Engine.Tick();
            if (level != null)
            {
                Stand(floor);
            }
        }
    }

    static void Stand(GameObject floor)
    {
        Transform player = level.player.transform;
        // The player counts as on the floor at or below its height. A null floor always means
        // being in the air.
        bool on = floor != null && player.position.y <= floor.transform.position.y;
        if (on)
        {
            player.position = new Vector3(player.position.x, floor.transform.position.y, player.position.z);
            // The first tick on a floor sends Enter, and later ticks on the same floor send Stay,
            // because ground holds the previous tick's floor.
            Touch(ground == floor ? "OnTriggerStay" : "OnTriggerEnter", level.player, floor);
        }
        // Leaving a floor sends no OnTriggerExit. Callers send it themselves through Touch, as
        // Program does for Far.
        ground = on ? floor : null;
        level.player.GetComponent<CharacterController>().isGrounded = on;
    }
}
