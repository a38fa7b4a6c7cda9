/*
 * Plays the example's scenes under xUnit. The constructor resets the static input, screen and
 * application state, sends Console output to a StringWriter and loads Level. Load clears that
 * output after each scene build, so Count sees only the lines a test causes. Tests move time with
 * Scenes.Run and send contacts with Touch or Bump, then check positions, component fields and
 * console lines. Each tick is 0.02 s, so tick counts map to the seconds in the checks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The stand-in's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test runs the game as the example joins it: the example's scenes, ticks and contacts.
/// </summary>
public class GameTests
{
    readonly StringWriter output = new StringWriter();
    Level l;

    public GameTests()
    {
        // Every console line written by the stub, such as sounds, texts and scene loads, now lands
        // in output for Count.
        Console.SetOut(output);
        Input.axes.Clear();
        Input.keys.Clear();
        Input.buttons.Clear();
        Application.hasQuit = false;
        Application.targetFrameRate = -1;
        Screen.width = 1024;
        Screen.height = 768;
        Scenes.Register();
        Load("Level");
    }

    void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Engine.Tick();
        l = Scenes.level;
        // Clearing here drops the "[scene] Level loaded" line, so counts start at zero.
        output.GetStringBuilder().Clear();
    }

    SC_FPSController Player => l.player.GetComponent<SC_FPSController>();

    /// <summary>
    /// Lines are matched by their prefix, so "[sound] jump" counts one line for each Play of the
    /// jump source.
    /// </summary>
    int Count(string line) => output.ToString().Split('\n').Count(s => s.StartsWith(line));

    static string Text(string tag) => GameObject.FindGameObjectWithTag(tag).GetComponent<TMP_Text>().text;

    void Enter(GameObject other) => Scenes.Touch("OnTriggerEnter", l.player, other);

    [Fact]
    public void Job01_WalkRunJumpAndLook()
    {
        Transform player = l.player.transform;
        Input.axes["Vertical"] = 1;
        Scenes.Run(50, l.start);
        // Walking gives 7.5 units in 50 ticks, 0.15 per tick. Holding LeftShift adds 19 - 7.5 =
        // 11.5 units in the next 50 ticks.
        Assert.Equal(7.5f, player.position.z, 3);
        Input.keys.Add(KeyCode.LeftShift);
        Scenes.Run(50, l.start);
        Assert.Equal(19f, player.position.z, 3);

        Input.axes.Clear();
        Input.buttons.Add("Jump");
        Scenes.Run(1, l.start);
        Input.buttons.Clear();
        Scenes.Run(1, l.start);
        Assert.Equal(1, Count("[sound] jump"));
        Assert.Equal(0.16f + 0.152f, player.position.y, 4); // 8 up, less 20 * 0.02 of gravity on the second tick

        Input.axes["Mouse X"] = 45;
        Input.axes["Mouse Y"] = 100;
        Scenes.Run(1, l.start);
        Input.axes.Clear();
        Scenes.Run(1, l.start); // the frame's mouse input turns on the next physics tick
        Assert.Equal(1f, player.forward.x, 4);
        Assert.Equal(MathF.Sqrt(0.5f), l.camera.transform.forward.y, 4); // tilted up to lookXLimit, 45
    }

    [Fact]
    public void SteepContactSlidesThePlayerOffAndTakesControl()
    {
        Input.axes["Vertical"] = 1;
        Scenes.Run(1, l.start);
        // This normal lies about 53 degrees from up (acos 0.6), more than the controller's
        // slopeLimit of 45, and the test expects that to count as steep. Vector3.up, sent later,
        // lies at 0 degrees.
        l.player.SendMessage("OnControllerColliderHit", new ControllerColliderHit { normal = new Vector3(0.8f, 0.6f, 0) });
        Scenes.Run(2, l.start);
        Assert.False(Player.canMove);
        float z = l.player.transform.position.z;
        // The normal points toward +x, so the slide pushes the player that way.
        Assert.True(l.player.transform.position.x > 0.4f);
        Scenes.Run(1, l.start);
        Assert.Equal(z, l.player.transform.position.z); // the input no longer moves it

        l.player.SendMessage("OnControllerColliderHit", new ControllerColliderHit { normal = Vector3.up });
        Scenes.Run(1, l.start);
        Assert.True(Player.canMove);
    }

    [Fact]
    public void Job02_FallingBelowTheLastSurfaceRespawnsAtTheCheckpoint()
    {
        Scenes.Run(1, l.start);
        Enter(l.checkpoint1);
        Enter(l.ledge);
        Enter(l.ambience);
        Scenes.Run(55, l.start);
        // 55 ticks is 1.1 s, past the wind clip's 1 s. The ledge, by contrast, is muted by the
        // touch itself.
        Assert.True(l.ambience.GetComponent<AudioSource>().mute && l.ledge.GetComponent<AudioSource>().mute);

        Scenes.Touch("OnTriggerExit", l.player, l.start);
        // The player is dropped far below any floor. Run with no floor keeps it in the air, so it
        // dies within two ticks.
        l.player.transform.position = new Vector3(0, -50, 0);
        RenderSettings.fogColor = new Color(1, 0, 0);
        Scenes.Run(2);
        Assert.True(Player.dead);
        // Checkpoint 1 sits at the origin, and the respawn point lies 25 units above it.
        Assert.Equal(new Vector3(0, 25, 0), l.player.transform.position);
        Assert.Equal(1, Count("[text] RespawningText: \"Respawning...\""));
        Assert.Equal(Color.black, RenderSettings.fogColor);
        Assert.False(l.ambience.GetComponent<AudioSource>().mute || l.ledge.GetComponent<AudioSource>().mute);
        Scenes.Run(3);
        Assert.True(Player.dead); // 0.08 s
        Scenes.Run(2);
        Assert.False(Player.dead);
    }

    [Fact]
    public void Job03_SurfacesLandingHeartbeatEndingAndClick()
    {
        Scenes.Run(1, l.start);
        // After a death and ten airborne ticks, entering the field counts as landing. That plays
        // land and clears the respawning text.
        Player.Death();
        Scenes.Run(10);
        Enter(l.field);
        Assert.Equal(1, Count("[sound] land"));
        Assert.Equal(1, Count("[text] RespawningText: \"\""));
        Assert.True(Player.GetHeartbeat());
        Enter(l.start);
        Assert.False(Player.GetHeartbeat());
        Enter(l.hill);
        Assert.True(Player.GetHeartbeat());
        Enter(l.ending);
        Assert.False(Player.canMove);

        Input.Click();
        Scenes.Run(2);
        // A single click replays each hum and the doom sound exactly once.
        foreach (string sound in new[] { "Start hum", "Ledge hum", "Far hum", "Field hum", "doom" })
        {
            Assert.Equal(1, Count("[sound] " + sound));
        }
    }

    [Fact]
    public void Job04_CheckpointSetsTheRespawnPointAndDisablesItsObjects()
    {
        Scenes.Run(1, l.start);
        MeshRenderer renderer = l.checkpoint2.GetComponent<MeshRenderer>();
        Material before = renderer.material;
        Enter(l.checkpoint2);
        Assert.Equal(2, Player.GetCheckpoint());
        // Checkpoint 2 sits at z 200, so its respawn point is 25 above at (0, 25, 200).
        Assert.Equal(new Vector3(0, 25, 200), Player.GetCheckpointLocation());
        Assert.NotSame(before, renderer.material);
        Assert.Equal("Checkpoint Reached", Text("CheckpointText"));
        Assert.False(l.monster.activeSelf);
        Scenes.Touch("OnTriggerExit", l.player, l.checkpoint2);
        Assert.Equal("", Text("CheckpointText"));
    }

    [Fact]
    public void CheckpointMessageIsNotShownForSevenOrForTheSameNumberAgain()
    {
        // Numbered 7, checkpoint 2 still becomes the current checkpoint but shows no message.
        // Re-entering checkpoint 1 shows none either, which leaves one message in total.
        Scenes.Set(l.checkpoint2.GetComponent<Checkpoint>(), "checkpoint", 7);
        Scenes.Run(1, l.start);
        Enter(l.checkpoint1);
        Scenes.Touch("OnTriggerExit", l.player, l.checkpoint1);
        Enter(l.checkpoint1);
        Enter(l.checkpoint2);
        Assert.Equal(1, Count("[text] CheckpointText: \"Checkpoint Reached\""));
        Assert.Equal(7, Player.GetCheckpoint());
    }

    [Fact]
    public void Job05_PlatformMutesOnTouchAndGoesOnlyAtItsOwnCheckpoint()
    {
        Scenes.Run(1, l.start);
        Enter(l.ledge);
        Assert.True(l.ledge.GetComponent<AudioSource>().mute);
        Enter(l.checkpoint1);
        Assert.True(l.ledge.activeSelf);
        Enter(l.checkpoint2);
        Assert.False(l.ledge.activeSelf);
        Assert.True(l.start.activeSelf && l.field.activeSelf);
    }

    [Fact]
    public void Job06_MovingPlatformWaitsForThePlayerCarriesItAndComesBack()
    {
        Transform platform = l.conveyor.transform;
        // With startOnContact set, 40 ticks without a rider leave the platform at its first end.
        Scenes.Run(40, l.start);
        Assert.Equal(50f, platform.position.z);
        // The rider starts 2 units off the platform's centre in x. The platform moves only along
        // z, and x stays 2.
        l.player.transform.position = platform.position + new Vector3(2, 0, 0); // off its centre
        Scenes.Run(11, l.conveyor);
        // Eleven ticks on it carry platform and player together by one unit along z.
        Assert.Equal(51f, platform.position.z, 3);
        Assert.Equal(51f, l.player.transform.position.z, 3);
        Assert.Equal(2f, l.player.transform.position.x, 3);
        Assert.Equal(1, Count("[sound] conveyor"));

        // The loop stops on exactly 60, which MoveTowards lands on. The next 25 ticks are the 0.5
        // s pause, and 10 ticks after that it has started back.
        Scenes.Run(100, l.conveyor, () => platform.position.z == 60);
        Scenes.Run(25, l.conveyor);
        Assert.Equal(60f, platform.position.z); // pausing
        Scenes.Run(10, l.conveyor);
        Assert.True(platform.position.z < 60);

        // One tick after a death, the platform is back at its first end, z 50.
        Player.Death();
        Scenes.Run(1);
        Assert.Equal(50f, platform.position.z);
    }

    [Fact]
    public void MovingPlatformWithoutAlternateStaysAtItsSecondEnd()
    {
        Scenes.Set(l.conveyor.GetComponent<MovingPlatform>(), "startOnContact", false);
        Scenes.Set(l.conveyor.GetComponent<MovingPlatform>(), "alternate", false);
        // 150 ticks take it to z 60, where it stops. No new conveyor sound follows in the next 150
        // ticks.
        Scenes.Run(150, l.start);
        int sounds = Count("[sound] conveyor");
        Scenes.Run(150, l.start);
        Assert.Equal(60f, l.conveyor.transform.position.z);
        Assert.Equal(sounds, Count("[sound] conveyor")); // silent there
    }

    [Theory]
    [InlineData(110f, false, 102.9f, 1)] // ahead, within radius: chases
    [InlineData(110f, true, 105.6f, 1)]  // a big one chases faster
    [InlineData(90f, false, 102f, 0)]    // behind: wanders on
    [InlineData(130f, false, 102f, 0)]   // beyond radius: wanders on
    public void Job07_MonsterChasesThePlayerItSeesInTheOpen(float playerZ, bool big, float monsterZ, int screams)
    {
        Scenes.Set(l.monster.GetComponent<Enemy>(), "big", big);
        l.player.transform.position = new Vector3(0, 0, playerZ);
        // Twenty ticks is 0.4 s. A wandering monster ends at z 102, a chasing one at 102.9, and a
        // big chasing one at 105.6.
        Scenes.Run(20, l.field);
        Assert.Equal(monsterZ, l.monster.transform.position.z, 3);
        Assert.Equal(screams, Count("[sound] scream"));
    }

    [Theory]
    [InlineData(26f, 100f, -1f, 0f)] // past the right bound
    [InlineData(-26f, 100f, 1f, 0f)]
    [InlineData(0f, 126f, 0f, -1f)]  // past the top: half the platform ahead
    [InlineData(0f, 89f, 0f, 1f)]    // past the bottom: a fifth of it behind
    public void MonsterTurnsBackIntoTheBoxAroundItsPlatform(float x, float z, float backX, float backZ)
    {
        l.monster.transform.position = new Vector3(x, 0, z);
        Scenes.Run(1);
        Vector3 heading = l.monster.transform.forward;
        // The field is 50 by 50 at z 100, so the x bounds are ±25, the top is 100 + 25 = 125 and
        // the bottom is 100 - 10 = 90. A dot product above 0.7 means the heading is within about
        // 45 degrees of the way back in.
        Assert.True(heading.x * backX + heading.z * backZ > 0.7f);
    }

    [Fact]
    public void Job08_HeartbeatPulsesTheFogRedAndSettlesOnTheBaseColour()
    {
        Color baseColor = new Color(0.2f, 0.1f, 0.05f);
        // At z 95 the player is behind the monster and out of its sight, so the monster does not
        // chase.
        l.player.transform.position = new Vector3(0, 0, 95); // behind the monster
        Scenes.Run(1);
        Player.fogColor = baseColor;
        // The loop sends OnTriggerStay on the field each tick until the first heartbeat, giving up
        // after 14 ticks.
        for (int tick = 0; tick < 14 && Count("[sound] heartbeat") == 0; tick++)
        {
            Scenes.Touch("OnTriggerStay", l.player, l.field);
            Scenes.Run(1);
        }
        Assert.False(Player.GetHeartbeat());
        // At the beat the fog's red channel has been pushed to 0.5. Over the next 20 ticks it
        // settles on the base colour exactly.
        Assert.Equal(0.5f, RenderSettings.fogColor.r, 4);
        Scenes.Run(20);
        Assert.Equal(baseColor, RenderSettings.fogColor);
        Assert.Equal(1, Count("[sound] heartbeat"));
        RenderSettings.fogColor = Color.black;
        Scenes.Run(1);
        Assert.Equal(Color.black, RenderSettings.fogColor); // the pulse has ended
    }

    [Theory]
    [InlineData(10f, 0.25f)]
    [InlineData(24f, 0.5f)]
    [InlineData(31f, 1f)]
    [InlineData(60f, 2f)]
    public void HeartbeatIntervalFollowsTheDistanceBands(float distance, float interval)
    {
        // The monster sits at (0, 0, 100), so the player lies at the given distance along x. That
        // is 90 degrees from its forward, out of its 45-degree half angle.
        l.player.transform.position = new Vector3(distance, 0, 100); // beside the monster, out of its sight
        List<int> beats = new List<int>();
        for (int tick = 0; beats.Count < 2 && tick < 200; tick++)
        {
            Scenes.Touch("OnTriggerStay", l.player, l.field);
            Scenes.Run(1);
            if (Count("[sound] heartbeat") > beats.Count)
            {
                beats.Add(tick);
            }
        }
        // The gap between two beats is converted to seconds at 0.02 s per tick. The extra 0.021
        // allows the second beat to land one tick late.
        Assert.InRange((beats[1] - beats[0]) * 0.02f, interval, interval + 0.021f);
    }

    [Fact]
    public void Job09_MonsterKillsOnTouchAndTurnsAroundAtObstructions()
    {
        Scenes.Run(10, l.start);
        Scenes.Bump(l.monster, l.player);
        Assert.True(Player.dead);
        Assert.Equal(Player.GetCheckpointLocation(), l.player.transform.position);
        Assert.Equal(new Vector3(0, 0, 100), l.monster.transform.position);

        Vector3 before = l.monster.transform.forward;
        Scenes.Bump(l.monster, new GameObject("Wall") { tag = "Obstruction" });
        Vector3 after = l.monster.transform.forward;
        // A dot product below -0.7 means the heading has turned at least about 134 degrees, mostly
        // around.
        Assert.True(before.x * after.x + before.z * after.z < -0.7f);
    }

    [Theory]
    [InlineData("_Tint")]
    [InlineData("_SkyTint")]
    public void Job10_FogFadesToTheAreaColourAndStopsThere(string tint)
    {
        Color color = new Color(0.205f, 0.1f, 0.033f);
        RenderSettings.skybox = new Material(tint);
        Scenes.Set(l.fog.GetComponent<ChangeFog>(), "color", color);
        Scenes.Run(1);
        Enter(l.fog);
        Assert.Equal(color, Player.fogColor);
        Scenes.Run(10);
        // After ten ticks the red channel is at 0.1 on its way to 0.205, and after eleven more the
        // colour is exact.
        Assert.Equal(0.1f, RenderSettings.fogColor.r, 4);
        Scenes.Run(11);
        Assert.Equal(color, RenderSettings.fogColor);
        Assert.Equal(color, RenderSettings.skybox.colors[tint]);
        RenderSettings.fogColor = Color.black;
        Scenes.Run(1);
        Assert.Equal(Color.black, RenderSettings.fogColor); // the fade has ended
    }

    [Fact]
    public void Job11_AmbiencePlaysAndMutesOnceItsClipHasPassed()
    {
        Scenes.Run(1);
        Enter(l.ambience);
        Assert.Equal(1, Count("[sound] wind"));
        Scenes.Run(48);
        // 48 ticks after entry is 0.96 s, still within the 1 s clip. Three ticks later the source
        // is muted.
        Assert.False(l.ambience.GetComponent<AudioSource>().mute);
        Scenes.Run(3);
        Assert.True(l.ambience.GetComponent<AudioSource>().mute);
        Enter(l.ambience);
        Assert.DoesNotContain("(muted)", output.ToString()); // heard again on the next entry
    }

    [Fact]
    public void Job12_SlidePlaysThePlayersSlideSound()
    {
        Scenes.Run(1);
        Enter(l.slide);
        Assert.Equal(1, Count("[sound] slide"));
    }

    [Fact]
    public void Job13_EndingFadesOutForOneAndAHalfSecondsThenLoadsTheEndingAndShowsTheWin()
    {
        Scenes.Run(1);
        Enter(l.ending);
        Scenes.Run(74);
        Assert.Equal("Level", SceneManager.activeScene); // 1.48 s
        Assert.True(GameObject.FindGameObjectWithTag("Fade").GetComponent<Image>().color.a > 1.4f);
        Scenes.Run(2);
        Assert.Equal("Ending", SceneManager.activeScene);
        // 52 ticks is 1.04 s of fade-in before the win text shows.
        Scenes.Run(52);
        Assert.Equal("Congratulations! You beat the game!", Text("CheckpointText"));
    }

    [Fact]
    public void Job14_ButtonLoadsOnlyScenesInTheBuild()
    {
        Load("Menu");
        ChangeScene button = Scenes.play.GetComponent<ChangeScene>();
        // A name that was never registered only logs an error, and the active scene stays Menu.
        button.LoadScene("Nowhere");
        Scenes.Run(1);
        Assert.Equal("Menu", SceneManager.activeScene);
        Assert.Contains("'Nowhere' couldn't be loaded", output.ToString());
        button.LoadScene("Level");
        Scenes.Run(1);
        Assert.Equal("Level", SceneManager.activeScene);
    }

    [Fact]
    public void Job15_FrameRateIsCappedAndEscapeOrQuitQuits()
    {
        Load("Menu");
        Scenes.Run(1);
        // The first menu tick runs the menu scripts' Start, after which the rate is 60.
        Assert.Equal(60, Application.targetFrameRate);
        Assert.False(Application.hasQuit);
        Scenes.quit.GetComponent<ExitGame>().QuitGame();
        Assert.True(Application.hasQuit);

        Application.hasQuit = false;
        Input.Press(KeyCode.Escape);
        Scenes.Run(1);
        Assert.True(Application.hasQuit);
    }

    [Theory]
    [InlineData(1024, 768, 0f, 0.125f, 1f, 0.75f)] // 4:3, letterboxed
    [InlineData(2560, 1080, 0.125f, 0f, 0.75f, 1f)] // 64:27, pillarboxed
    public void Job16_CameraIsFramedTo16By9WhenTheWindowChanges(int width, int height, float x, float y, float w, float h)
    {
        Screen.width = width;
        Screen.height = height;
        Camera camera = l.camera.GetComponent<Camera>();
        Scenes.Run(1);
        Assert.Equal(new[] { x, y, w, h }, new[] { camera.rect.x, camera.rect.y, camera.rect.width, camera.rect.height }, new Near());
        camera.rect = new Rect(0, 0, 1, 1);
        Scenes.Run(1);
        Assert.Equal(1f, camera.rect.height); // the same window: not framed again
    }

    /// <summary>
    /// Floats count as equal within 1e-4. GetHashCode returns 0 for every value, so Equals alone
    /// decides.
    /// </summary>
    class Near : IEqualityComparer<float>
    {
        public bool Equals(float a, float b) => MathF.Abs(a - b) < 1e-4f;
        public int GetHashCode(float value) => 0;
    }
}
