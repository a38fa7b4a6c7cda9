// The game's start: registers the scenes, opens the menu at a 1024x768 window and plays every job,
// printing one line a step. The stand-in's own lines show the sounds, texts and scene loads.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Runs the whole game once, step by step: it sets the window, registers the scenes and opens the
/// menu, then drives each job through Scenes.Run ticks, Scenes.Touch contacts and held Input
/// values, printing a state line after each step.
/// </summary>
public static class Program
{
    /// <summary>
    /// Set once the Level scene is built and never refreshed, so after the Ending scene loads it
    /// still points at objects that are gone. Standing reads it.
    /// </summary>
    static Level l;

    public static void Main()
    {
        Screen.width = 1024;
        Screen.height = 768;
        Scenes.Register();
        // LoadScene only records the name. The menu is built at the end of the next Engine.Tick,
        // which is why a Tick follows before anything in it exists.
        SceneManager.LoadScene("Menu");
        Engine.Tick();
        Step("menu");

        // The same rule applies here: Scenes.level holds the new level only after the Tick that
        // follows.
        Scenes.play.GetComponent<ChangeScene>().LoadScene("Level");
        Engine.Tick();
        l = Scenes.level;
        // The scene was built at the end of the previous tick, so this tick is the first one in
        // which every level script gets Start.
        Scenes.Run(1, l.start);
        Step("play: the level, letterboxed to " + l.camera.GetComponent<Camera>().rect.height * 100 + "% of the height");

        // Enter, one tick, then Exit. The checkpoint records respawn point 1, and the exit clears
        // its text again (Job04 checks the same).
        Scenes.Touch("OnTriggerEnter", l.player, l.checkpoint1);
        Scenes.Run(1, l.start);
        Scenes.Touch("OnTriggerExit", l.player, l.checkpoint1);
        Step("checkpoint 1");

        // Each tick is 0.02 s, so 50 ticks is one second. Job01 expects 7.5 units of walking, then
        // 11.5 more with LeftShift held.
        Input.axes["Vertical"] = 1;
        Scenes.Run(50, l.start);
        Step("walk a second");
        Input.keys.Add(KeyCode.LeftShift);
        Scenes.Run(50, l.start);
        Input.keys.Clear();
        Input.axes.Clear();
        Step("run a second");

        Input.buttons.Add("Jump");
        Scenes.Run(1, l.start);
        Input.buttons.Clear();
        // The condition is checked before each tick, so the loop stops on the first tick after
        // Stand has put the player back at Start's height and marked it grounded.
        Scenes.Run(100, l.start, () => l.player.GetComponent<CharacterController>().isGrounded);
        Step("jump and land");

        // A Mouse X of 45 turns the player to face +x (Job01 shows forward.x reaching 1). The turn
        // of -45 below faces it forward again for the later steps.
        Input.axes["Mouse X"] = 45;
        Input.axes["Mouse Y"] = -5;
        Scenes.Run(1, l.start);
        Input.axes.Clear();
        Scenes.Run(1, l.start); // a frame's mouse input turns on the next physics tick
        Step("look right and down: facing " + l.player.transform.forward);
        Input.axes["Mouse X"] = -45;
        Scenes.Run(1, l.start);
        Input.axes.Clear();

        Scenes.Touch("OnTriggerEnter", l.player, l.ambience);
        // 60 ticks is 1.2 s, longer than the wind clip's 1 s, so the ambience is muted by the end.
        Scenes.Run(60, l.start);
        Step("ambience, muted after its clip");

        Scenes.Touch("OnTriggerEnter", l.player, l.fog);
        Scenes.Run(30, l.start);
        Step("fog area");

        Scenes.Touch("OnTriggerEnter", l.player, l.slide);
        Step("slide");

        // Run with the conveyor as floor makes Stand send OnTriggerEnter and then OnTriggerStay,
        // and that contact starts the platform, which has startOnContact set.
        l.player.transform.position = l.conveyor.transform.position;
        Scenes.Run(110, l.conveyor);
        Scenes.Touch("OnTriggerExit", l.player, l.conveyor);
        Step("ride the moving platform");

        Transform monster = l.monster.transform;
        // The monster sits at z 100 with identity rotation, facing +z. This puts the player 10
        // units straight ahead: inside its 20-unit radius and its 45-degree half angle, so it can
        // see the player.
        l.player.transform.position = monster.position + monster.forward * 10;
        Scenes.Run(300, l.field, () => Vector3.Distance(monster.position, l.player.transform.position) < 1);
        Step("the monster sees, screams and chases");
        // OnCollisionEnter goes both ways, and the monster's contact kills the player.
        Scenes.Bump(l.monster, l.player);
        Step("killed");
        // Standing means respawned and grounded again. Stand on Start re-grounds the player once
        // it falls to height 0.
        Scenes.Run(200, l.start, Standing);
        Step("respawned at checkpoint 1");

        // Entering checkpoint 2 switches off the objects whose disableAt is 2 (the monster and the
        // ledge), so this line should print both as off.
        l.player.transform.position = l.far.transform.position;
        Scenes.Touch("OnTriggerEnter", l.player, l.checkpoint2);
        Scenes.Run(1, l.far);
        Scenes.Touch("OnTriggerExit", l.player, l.checkpoint2);
        Step("checkpoint 2: monster " + (l.monster.activeSelf ? "on" : "off") + ", ledge " + (l.ledge.activeSelf ? "on" : "off"));

        Scenes.Touch("OnTriggerExit", l.player, l.far);
        // With no floor, Stand marks the player ungrounded every tick, so it falls until it dies.
        Scenes.Run(200, null, () => l.player.GetComponent<SC_FPSController>().dead);
        Step("fell off an edge");
        Scenes.Run(200, l.far, Standing);
        Step("respawned at checkpoint 2");

        Input.Click();
        Scenes.Run(2, l.far);
        Step("click: the sounds replay");

        // Stand on the ending area sends its OnTriggerEnter, which starts the fade. The loop waits
        // until the Ending scene becomes active.
        l.player.transform.position = l.ending.transform.position;
        Scenes.Run(200, l.ending, () => SceneManager.activeScene == "Ending");
        Step("ending: faded out");
        Scenes.Run(200, null, () => GameObject.FindGameObjectWithTag("CheckpointText").GetComponent<TMP_Text>().text != "");
        Step("ending: faded in");

        // Press lasts for one tick only, so a single tick is enough for the escape check.
        Input.Press(KeyCode.Escape);
        Scenes.Run(1);
        Step("escape");
    }

    static bool Standing() => !l.player.GetComponent<SC_FPSController>().dead && l.player.GetComponent<CharacterController>().isGrounded;

    static void Step(string step)
    {
        // The Menu and Ending scenes have no player, so the position part is left empty there.
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        string where = player == null ? "" : $" | player {player.transform.position} checkpoint {player.GetComponent<SC_FPSController>().GetCheckpoint()}";
        Console.WriteLine($"== {step} | scene {SceneManager.activeScene}{where} | fog {RenderSettings.fogColor}");
    }
}
