/*
 * Plays races in the glevel scene frame by frame through Host.Step, using helpers that find the
 * Environment, the numbered helicopters and the GUI by object name. Race loads a route through
 * AppSession and steps one frame. Until then advances frames until Environment.playState reaches a
 * given state, fails after 1000 frames, and returns the count. A race passes through the camera,
 * start and fly states in turn, so tests wait for fly before giving input. CarryPlayer moves the
 * player along its target points by setting its transform, and FlyWith starts a Mars race with a
 * chosen input source. The last two tests load the generator and all-routes scenes instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Races (scene glevel), the track generator and all routes side by side, through the example's scenes.
public class RaceTests {

    static Environment Env() {
        return GameObject.Find("Environment").GetComponent<Environment>();
    }

    /// <summary>
    /// Helicopter_0 belongs to the player; 1 to 9 are robots.
    /// </summary>
    static Helicopter Heli(int indx) {
        return GameObject.Find("Helicopter_" + indx).GetComponent<Helicopter>();
    }

    static GLevelGUI Gui() {
        return GameObject.Find("GUI").GetComponent<GLevelGUI>();
    }

    // The route list starts a route.
    static void Race(int glgInd, int glInd) {
        // Steps one frame after loading so the race scene's objects have run before the tests look
        // them up.
        AppSession.Instance.loadGlScene(Play.Gl(glgInd, glInd));
        Host.Step();
    }

    // Frames until the race is in that state; how many.
    static int Until(PlayState state) {
        int frames = 0;
        for (; Env().playState != state; frames++) {
            // A state not reached in 1000 frames fails the test instead of stepping forever.
            Assert.True(frames < 1000);
            Host.Step();
        }
        return frames;
    }

    // The player's helicopter carried along its route's target points, at most 10 m a frame, until a popup opens.
    static void CarryPlayer() {
        Helicopter player = Heli(0);
        Rigidbody body = player.GetComponent<Rigidbody>();
        List<Vector3> points = Env().CalcMajorTargetPointsOfHeli(0);
        // Starts at the last target point and wraps by modulo. n caps the walk at two passes over
        // the points, for example 40 legs for 20 points, if no popup opens.
        for (int i = points.Count - 1, n = 0; Gui().CurrPopupType == GlPopupType.none; i = (i + 1) % points.Count, n++) {
            Assert.True(n < 2 * points.Count);
            Vector3 from = player.transform.position;
            // Legs are at most 10 m long: a 25 m leg takes ceil(2.5) = 3 steps of about 8.3 m.
            int steps = (int)Math.Ceiling((points[i] - from).magnitude / 10);
            for (int s = 1; s <= steps && Gui().CurrPopupType == GlPopupType.none; s++) {
                player.transform.position = Vector3.Lerp(from, points[i], (float)s / steps);
                // Velocity is zeroed each frame, so each step starts the body from rest and it
                // ends near the point it was placed at.
                body.velocity = Vector3.zero;
                Host.Step();
            }
        }
    }

    // A new race on Mars that has started, the cyclic read from that source.
    static void FlyWith(AxisInpSrc source) {
        Play.Fresh();
        DataStorage.Instance.AxisInpSource = source;
        Race(1, 0);
        Until(PlayState.fly);
    }

    static int Balance() {
        return Play.Store().GetBalanceRD();
    }

    [Fact]
    public void TrackIsLaidWithTenHelicoptersOnTheStartBlock() {
        Play.Fresh();
        // With three laps the HUD shows 1/3. The Earth 0 race below shows 1/1 with Env().TotLap at
        // 1, even though this saved setting is still 3.
        DataStorage.Instance.TotLap = 3;
        Race(1, 0);
        Play.Do("wait 2");
        Environment env = Env();
        GLevelConf gl = Play.Gl(1, 0);
        List<GameObject> laid = Host.AllObjects().Where(o => o.transform.parent != null && o.transform.parent.name == "Env").ToList();
        // There is one laid object under Env per path block and per building, plus 25 ground
        // pieces.
        Assert.Equal(gl.PathBlocks.Count, laid.Count(o => o.tag.StartsWith("path_")));
        Assert.Equal(gl.PathBlocks.Sum(pb => pb.Buildings == null ? 0 : pb.Buildings.Count), laid.Count(o => o.tag.StartsWith("building_")));
        Assert.Equal(25, laid.Count(o => o.tag == "ground"));
        // a lap: the blocks' lengths and the start block's gap (310 to 600 m, as the generator closes a route)
        float blocks = gl.PathBlocks.Sum(pb => pb.Type == PathBlockType.forward ? 140f : pb.Type == PathBlockType.left
            || pb.Type == PathBlockType.right ? 91.156f : pb.Type == PathBlockType.end ? 0 : 60 * Mathf.Cos(Mathf.PI / 4));
        // The sum counts forward blocks at 140 m, left and right at 91.156 m, the end at 0 and the
        // rest at 60·cos 45° ≈ 42.43 m; LapAway minus that sum is the start block's gap.
        Assert.InRange(env.LapAway - blocks, 310, 600);
        for (int i = 0; i < 10; i++) {
            Helicopter heli = Heli(i);
            // Every helicopter starts on the last block in the list, which is the start block.
            Assert.Equal(env.PathBlocks.Count - 1, heli.CurrPbIndx);
            Assert.InRange(heli.AwayFromPbUp, 0.9f, 1.1f);  // its body 1 m above the road
            Assert.True(heli.EngineOn);
        }
        // The rounded x values all differ, so the ten helicopters stand side by side.
        Assert.Equal(10, Enumerable.Range(0, 10).Select(i => Math.Round(Heli(i).transform.position.x)).Distinct().Count());
        // In Play.Show's text, the HUD's line breaks appear as a backslash followed by n.
        Assert.Contains("Mars 1\\nPos: 1st\\nLap: 1/3", Play.Show());

        Race(0, 0);
        Assert.Equal(1, Env().TotLap);
        Play.Do("wait 0.1");
        Assert.Contains("Earth 0\\nPos: 1st\\nLap: 1/1", Play.Show());
    }

    [Fact]
    public void CameraSettlesBehindThePlayerThenTheRaceStarts() {
        Play.Fresh();
        Race(1, 0);
        Assert.Equal(PlayState.camera, Env().playState);
        int toStart = Until(PlayState.start);
        Transform cam = GameObject.Find("Main Camera").transform, player = Heli(0).transform;
        // The camera settles 8 m behind the player and 2.5 m above it, checked to within 5 cm.
        Vector3 behind = player.position - 8 * player.forward + 2.5f * Vector3.up;
        Assert.True((cam.position - behind).magnitude < 0.05f);
        // The input sliders appear only once the race is flying.
        Assert.DoesNotContain("Input/Collective/Scale", Play.Show());
        int toFly = Until(PlayState.fly);
        Assert.True(toFly > 10);
        // 245 to 255 frames for 5 s makes a frame about 0.02 s.
        Assert.InRange(toStart + toFly, 245, 255);  // the start sound's 5 s
        Play.Do("wait 0.1");
        Assert.Contains("texture Input/Collective/Scale", Play.Show());
        Assert.Contains("texture Input/Pedal/Scale", Play.Show());
    }

    [Fact]
    public void PlayerFliesWithSlidersKeysAndTilt() {
        Play.Fresh();
        Race(1, 0);
        Until(PlayState.fly);
        Helicopter player = Heli(0);
        Play.Do("press 40 440", "wait 2");  // collective slider held at 0.7
        Assert.Equal(0.7f, player.inpCollective, 2);
        // After two seconds at that input, the body is more than 5 m above the road.
        Assert.True(player.AwayFromPbUp > 5);
        Play.Do("release", "press 40 320", "wait 0.5", "release");
        Vector3 heading = player.transform.forward;
        Play.Do("press 1116 40", "wait 0.5");  // pedal slider to the right
        // Full right pedal reads 1, and half a second of it turns the heading by over 20°. Release
        // returns the pedal to 0 and the indicator to its resting rectangle.
        Assert.Equal(1f, player.inpPedal);
        Assert.True(Vector3.Angle(heading, player.transform.forward) > 20);
        Play.Do("release");
        Assert.Equal(0f, player.inpPedal);
        Assert.Contains("texture Input/Pedal/Ind (745, 10, 142, 60)", Play.Show());

        RotatableGuiItem scale = GameObject.Find("Input/Cyclic/Scale").GetComponent<RotatableGuiItem>();
        RotatableGuiItem indEnd = GameObject.Find("Input/Cyclic/IndEnd").GetComponent<RotatableGuiItem>();
        Vector3 up = player.transform.up;
        Play.Do("key UpArrow 1", "wait 0.3");
        // UpArrow held for 1 s gives full forward cyclic, whose indicator end sits 2 px inside the
        // scale's far edge. The body tilts over 10° and its level speed passes 10.
        Assert.Equal(1f, player.inpCyclicFord, 2);
        Assert.Equal(scale.y + scale.width / 2 - 2, indEnd.y, 1);
        Assert.True(Vector3.Angle(up, player.transform.up) > 10);
        Assert.True(new Vector2(player.HeliKmph.x, player.HeliKmph.z).magnitude > 10);

        // a double tap on the collective slider: it follows the height by itself
        Play.Do("tap 40 300", "tap 40 300");
        float coll = player.inpCollective;
        Play.Do("wait 0.2");
        Assert.NotEqual(coll, player.inpCollective);

        FlyWith(AxisInpSrc.accelerometer);
        // The asserts expect tilt x 0.25 and y 0.2 to give right cyclic 0.5 and forward cyclic
        // 0.4, each twice its tilt component.
        Play.Do("tilt 0.25 0.2 -0.9");
        Assert.Equal(0.5f, Heli(0).inpCyclicRigt, 3);
        Assert.Equal(0.4f, Heli(0).inpCyclicFord, 3);

        // on a phone, a tap on the cyclic area takes the tilt as level
        RotatableGuiItem cyclic = GameObject.Find("Input/Cyclic/Scale").GetComponent<RotatableGuiItem>();
        // The device type is set only for this tap and cleared in the finally block, so later
        // tests see the default device.
        System.Environment.SetEnvironmentVariable("DEVICE_TYPE", "Handheld");
        try {
            Play.Do("tap " + cyclic.x + " " + cyclic.y, "wait 0.1");
        } finally {
            System.Environment.SetEnvironmentVariable("DEVICE_TYPE", null);
        }
        // After calibration the same tilt reads as level, so forward cyclic is 0.
        Assert.Equal(0f, Heli(0).inpCyclicFord, 3);

        // the joystick source reads the key axis (arrows or WASD), which moves at 3 a second
        FlyWith(AxisInpSrc.joystick);
        Play.Do("key W 0.1");
        Assert.Equal(0.24f, Heli(0).inpCyclicFord, 2);
    }

    [Fact]
    public void RobotsFlyTheRouteAndLandAfterTheLastLap() {
        Play.Fresh();
        Race(1, 0);
        Until(PlayState.fly);
        // Twenty seconds in, every robot has passed 300 m and is on a block index from 0 to 20,
        // while the untouched player is last.
        Play.Do("wait 20");
        for (int i = 1; i < 10; i++) {
            Assert.True(Heli(i).PassedAway > 300);
            Assert.InRange(Heli(i).CurrPbIndx, 0, 20);
        }
        Assert.Contains("Pos: 10th", Play.Show());
        Helicopter leader = Heli(9);  // the most powerful robot
        // Steps until the leader starts its second lap, for at most 8000 frames. Fifteen seconds
        // later it has landed: engine on, about 1 m up and nearly still.
        for (int frames = 0; leader.NthLap <= 1; frames++) {
            Assert.True(frames < 8000);
            Host.Step();
        }
        Play.Do("wait 15");
        Assert.True(leader.EngineOn);
        Assert.InRange(leader.AwayFromPbUp, 0.9f, 1.5f);
        Assert.True(leader.HeliKmph.magnitude < 1);
    }

    [Fact]
    public void HudShowsRoutePositionLapSpeedAndWarns() {
        Play.Fresh();
        Race(1, 0);
        Until(PlayState.fly);
        Play.Do("wait 3");
        string show = Play.Show();
        // Play.Fresh leaves one lap, and the player has not moved, so it is tenth at 0 km/h.
        Assert.Contains("text Indicators/Stat: Mars 1\\nPos: 10th\\nLap: 1/1", show);
        Assert.Contains("text Input/Cyclic/GuiText: 0.0 km/h", show);
        AudioSource warning = GameObject.Find("Indicators/WarningSound").GetComponent<AudioSource>();
        Assert.False(warning.isPlaying);
        Helicopter player = Heli(0);
        Transform start = Env().PathBlocks.Last().transform;
        for (int i = 0; i < 3; i++) {  // held near the path's right edge
            // Placed 65 m right of the start block's centre and 20 m up, with its speed zeroed in
            // each of the three frames so it stays there.
            player.transform.position = start.position + 65 * start.right + 20 * Vector3.up;
            player.GetComponent<Rigidbody>().velocity = Vector3.zero;
            Host.Step();
        }
        // The engine keeps running near the edge while the warning sounds.
        Assert.True(player.EngineOn);
        Assert.True(warning.isPlaying);
        Play.Do("tap GUI/PauseBtn", "wait 1");  // the pause stills the warning as the engine's sound
        Assert.False(warning.isPlaying);
        Play.Do("tap GUI/Popup/Btn1/Bg");  // Resume, still near the edge
        Assert.True(warning.isPlaying);
    }

    [Fact]
    public void FinishingPlacesRewardsAndOffersTheNextRoute() {
        Play.Fresh();
        Race(1, 0);
        Until(PlayState.fly);
        // Carried along the route, the player finishes first; the reward of 4 matches Mars 1's
        // place in the catalogue.
        CarryPlayer();
        string show = Play.Show();
        Assert.Contains("text GUI/Popup/Text1: You Placed 1st!", show);
        Assert.Contains("text GUI/Popup/Text2: Reward R$4!", show);
        Assert.Contains("text GUI/Popup/Btn4/Title: Play Next", show);
        Assert.Equal(4, Balance());
        Assert.True(DataStorage.Instance.IsGlPassed(Play.Gl(1, 0)));
        // Play Next loads Mars 2, and the boost button in that race leads to the home scene.
        Play.Do("tap GUI/Popup/Btn4/Bg");
        Assert.Same(Play.Gl(1, 1), Env().GlConf);
        Play.Do("tap GUI/AddBoost/Btn/Bg");
        Assert.Equal("home", Application.loadedLevelName);
    }

    [Fact]
    public void CrashOrLeavingThePathStopsThePlayerWhoMayContinue() {
        Play.Fresh();
        Race(1, 0);
        Until(PlayState.fly);
        // The helicopter climbs at 0.7 for 3 s, then the collective sits near the bottom for 4 s;
        // the helicopter falls and is destroyed.
        Play.Do("press 40 440", "wait 3", "release", "press 40 20", "wait 4", "release");
        Assert.False(Heli(0).EngineOn);
        Assert.Contains("text GUI/Popup/Text1: Helicopter Destroyed", Play.Show());
        Play.Do("tap GUI/Popup/Btn1/Bg");  // Continue (R$99) with R$0
        Assert.Contains("text ShopGUI/View/Msg: You don't have enough R$!", Play.Show());
        Play.Do("tap ShopGUI/View/CloseBtn", "wait 1");

        Soomla.Market.Pays = true;
        // With payment allowed, the 1000 pack is bought outside the shop; Continue then takes 99,
        // which leaves 901.
        Soomla.StoreInventory.BuyItem(GameStoreAssets.RD_1000_PACK_ITEM_ID);
        Play.Do("wait 0.1", "tap GUI/Popup/Btn1/Bg", "wait 0.1");
        Assert.Equal(901, Balance());
        Helicopter player = Heli(0);
        Assert.True(player.EngineOn);
        Assert.False(Env().GamePaused);
        Assert.Equal(GlPopupType.none, Gui().CurrPopupType);
        // Continue puts the player 10 to 70 m above the road.
        Assert.InRange(player.AwayFromPbUp, 10, 70);
        Assert.True(player.HeliKmph.magnitude < 1);  // from rest, not with the wreck's speed from before the shop

        Play.Do("press 1096 600");  // on the pause button as the player leaves the path
        // 300 m to the right is out of range. The press held on the pause button across that frame
        // does not open the pause popup in its place.
        player.transform.position += 300 * player.transform.right;
        Play.Do("wait 0.1", "release");
        Assert.Contains("text GUI/Popup/Text1: Helicopter out of Range", Play.Show());
        Play.Do("tap GUI/Popup/Btn3/Bg");  // Quit Race
        Assert.Equal("glevel_list", Application.loadedLevelName);
    }

    [Fact]
    public void PauseResumeRestart() {
        Play.Fresh();
        Race(1, 0);
        Until(PlayState.fly);
        Play.Do("wait 1", "tap GUI/PauseBtn");
        Assert.Contains("text GUI/Popup/Text1: Paused", Play.Show());
        Assert.True(Env().GamePaused);
        // While the race is paused the robots stand still for a second, and they move again after
        // the resume.
        Vector3 robot = Heli(9).transform.position;
        Play.Do("wait 1");
        Assert.Equal(robot, Heli(9).transform.position);
        Play.Do("tap GUI/Popup/Btn1/Bg", "wait 0.5");  // Resume
        Assert.False(Env().GamePaused);
        Assert.NotEqual(robot, Heli(9).transform.position);
        List<string> log = Play.Printed();
        Play.Do("tap GUI/PauseBtn", "tap GUI/Popup/Btn1/Bg", "wait 1.5");  // resumed before the popup's interstitial came
        // No interstitial was shown for the short pause.
        Assert.DoesNotContain(log, l => l.StartsWith("Ads: show interstitial"));
        Environment env = Env();
        Play.Do("tap GUI/PauseBtn", "tap GUI/Popup/Btn2/Bg");  // Restart
        // Restart builds a new Environment, which starts again in the camera state.
        Assert.NotSame(env, Env());
        Assert.Equal(PlayState.camera, Env().playState);
    }

    [Fact]
    public void TrainingPopupsComeInTurn() {
        Play.Fresh();
        Race(0, 0);
        Play.Do("wait 0.5");
        // The training popups come one at a time: the basics first, then calibration after the
        // start, then collective, cyclic and pedal as each input is tried.
        Assert.Contains("the basics of how helicopters work", Play.Show());
        Play.Do("tap GUI/TraingPopup/IKnowBtn");
        Until(PlayState.start);
        Play.Do("wait 3.5");
        Assert.Contains("to calibrate", Play.Show());
        Play.Do("tap 1046 420");  // the cyclic area
        Until(PlayState.fly);
        Play.Do("wait 1.5");
        Assert.Contains("Slide this up to give collective input", Play.Show());
        Play.Do("press 40 440", "wait 3");
        Assert.Contains("Tilt your device/joystick", Play.Show());
        // A release, a low press, then forward and back cyclic answer the cyclic popup, which then
        // closes.
        Play.Do("release", "press 40 300", "wait 0.2", "release", "key UpArrow 0.5", "key DownArrow 0.5");
        Assert.DoesNotContain("TraingPopup/Desc", Play.Show());
        Play.Do("wait 5.5");
        // Five and a half seconds later the pedal popup comes, and its OK button closes it.
        Assert.Contains("pedal input", Play.Show());
        Play.Do("tap GUI/TraingPopup/OkBtn");
        Assert.DoesNotContain("TraingPopup/Desc", Play.Show());
    }

    [Fact]
    public void GeneratorLaysARouteAndPrintsItsLine() {
        Play.Start("env_generator");
        Environment env = Env();
        // Five backspaces clear the field before the start values are typed.
        Host.TypeText("\b\b\b\b\b100,200,90");
        Play.Do("tap 1068 570", "key RightArrow", "key LeftArrow", "key PageUp", "key UpArrow", "key PageDown");  // Forwd button, keys
        // Each key adds one block, after the button's forward block: RightArrow right, LeftArrow
        // left, PageUp up, UpArrow forward, PageDown down.
        Assert.Equal(new[] { "path_forward", "path_right", "path_left", "path_up", "path_forward", "path_down" },
            env.PathBlocks.Select(pb => pb.tag));
        // The first block's centre lies 70 m, half its 140 m, along x from the typed 100, at
        // height 3 and z 200.
        Assert.True((env.PathBlocks[0].transform.position - new Vector3(100 + 70, 3, 200)).magnitude < 0.01f);
        Play.Do("key Delete");
        Assert.Equal(5, env.PathBlocks.Count);
        // Only the first of the five cameras is on; V switches to the next one.
        Assert.Equal(new[] { true, false, false, false, false },
            Enumerable.Range(0, 5).Select(i => GameObject.Find("Cameras/Camera_" + i).GetComponent<Camera>().enabled));
        Play.Do("key V");
        Assert.True(GameObject.Find("Cameras/Camera_1").GetComponent<Camera>().enabled);

        // N starts a new Environment with no blocks.
        Play.Do("key N");
        env = Env();
        Assert.Empty(env.PathBlocks);
        // one forward, a half turn, four forward, a half turn: the end is 420 m behind the start
        Play.Do("key UpArrow");
        for (int i = 0; i < 16; i++) Play.Do("key RightArrow");
        // Sixteen right blocks make a half turn, 11.25° each. The route is not closed yet, so
        // there is no Done button.
        Assert.DoesNotContain("Done", Play.Show());
        for (int i = 0; i < 4; i++) Play.Do("key UpArrow");
        for (int i = 0; i < 16; i++) Play.Do("key RightArrow");
        // Done appears only once the route is closed.
        Assert.Contains("gui Button (1011, 225, 115, 20): Done", Play.Show());
        // D adds the end block and writes the route's constructor line into the text area.
        Play.Do("key D", "wait 0.1");
        Assert.Equal("path_end", env.PathBlocks.Last().tag);
        string line = Host.LastGui.Single(c => c.Kind == "TextArea").Text;
        Assert.StartsWith("gLevels.Add(new GLevelConf(v(0,3,0),v(0,0,1),lp(p(0", line);
        Assert.EndsWith(",p(5))));", line);
        // 1 + 16 + 4 + 16 blocks plus the end block gives 38.
        Assert.Equal(38, env.PathBlocks.Count);
    }

    [Fact]
    public void AllRoutesLieSideBySide() {
        Play.Start("all_level_envs");
        List<GameObject> all = Host.AllObjects();
        foreach (GLevelConf gl in Config.Instance.GLevelGroups.SelectMany(g => g.GLevels)) {
            // Each route's Env child is named from its group index, its route index and its title.
            Transform env = GameObject.Find("Environment/Env/env_" + gl.GlgInd + "_" + gl.GlInd + "_" + Helper.Instance.GetGlgGlTitle(gl)).transform;
            // Routes sit 3150 m apart: x grows with the route index and z falls with the group, so
            // Mars 2 at (1, 1) lies at (3150, 0, -3150).
            Assert.True((env.position - new Vector3(gl.GlInd * 3150, 0, -gl.GlgInd * 3150)).magnitude < 0.1f);
            Assert.Equal(gl.PathBlocks.Count, all.Count(o => o.transform.parent == env && o.tag.StartsWith("path_")));
        }
    }
}
