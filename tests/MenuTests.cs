/*
 * Drives the menu scenes with Play.Do command strings, then checks what Play.Show renders or what
 * the game printed into a Play.Printed log. Restart rereads the saved preferences and reloads a
 * scene, so a test can check that the effect of a tap was kept.
 * MistypedCommandsLeaveTheStartRunning runs Program.Main on a scripted standard input instead, and
 * restores the real one afterwards.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The menu screens, driven by typed commands: home, options, shop, Game Center and ads.
public class MenuTests {

    // a new process on the same saved preferences
    static void Restart(string scene) {
        // Preferences are reread before the scene loads, so the scene starts from the saved
        // values.
        Host.ReloadPlayerPrefs();
        Host.LoadScene(scene);
    }

    [Fact]
    public void HomeScreen() {
        Play.Start("home");
        // Colour indices wrap: back from 0 gives 9 and forward from 9 gives 0. A second forward
        // tap leaves 1, which the restart below finds saved.
        Play.Do("tap GUI/PrevHeliBtn");
        Assert.Equal(9, DataStorage.Instance.PlayerHeliColorIndx);
        Play.Do("tap GUI/NextHeliBtn");
        Assert.Equal(0, DataStorage.Instance.PlayerHeliColorIndx);
        // OK with an empty field leaves the prompt in place, and no boost offer shows before Earth
        // 3 is passed.
        Play.Do("tap GUI/NextHeliBtn", "tap GUI/InvitnCode/OkBtn/Bg", "wait 0.2");
        Assert.Contains("InvitnCode/Desc: Enter invitation code and earn R$800!", Play.Show());
        Assert.DoesNotContain("AddBoost", Play.Show());

        // The don't-have button dismisses the prompt for good; after the restart it is still gone.
        Play.Do("tap GUI/InvitnCode/DontHaveBtn/Bg");
        // With Earth 3 passed, the boost offer appears at R$999. With R$0, tapping it opens the
        // shop with the shortage message.
        DataStorage.Instance.SetGlPassed(Config.Instance.GLevelGroups[0].GLevels[3], true);
        Restart("home");
        Assert.Equal(1, DataStorage.Instance.PlayerHeliColorIndx);
        Assert.DoesNotContain("InvitnCode", Play.Show());
        Assert.Contains("AddBoost/Btn/Title: Add Boost1 (R$999)", Play.Show());
        Play.Do("tap GUI/AddBoost/Btn/Bg", "wait 1");
        Assert.Contains("ShopGUI/View/Msg: You don't have enough R$!", Play.Show());

        Restart("home");
        Play.Do("tap GUI/RaceBtn");
        Assert.StartsWith("scene glevel_list", Play.Show());
        Restart("home");
        Play.Do("tap GUI/OptionBtn");
        Assert.StartsWith("scene option", Play.Show());
    }

    // a mistyped command at the start is told and skipped, and holds no key
    [Fact]
    public void MistypedCommandsLeaveTheStartRunning() {
        Play.Fresh();
        System.IO.TextReader stdin = System.Console.In;
        // Standard input feeds the start one command per line. The lines before the option tap
        // must neither stop the run nor leave UpArrow held.
        System.Console.SetIn(new System.IO.StringReader("tap GUI/Nothing\ntap GUI/AddRDBtn\ntap\nkey UpArrow x\ntap GUI/OptionBtn\n"));
        try {
            Program.Main(new[] { "home" });
        } finally {
            // The real input comes back even if Main throws, so later tests do not read this
            // script.
            System.Console.SetIn(stdin);
        }
        Assert.False(Input.GetKey(KeyCode.UpArrow));
        Assert.StartsWith("scene option", Play.Show());
    }

    // the options, and the saved settings through the screen
    [Fact]
    public void OptionsScreen() {
        Play.Start("option");
        // The count starts at one lap, each tap adds one and 4 wraps to 1, so five taps end on 2
        // Laps.
        foreach (string laps in new[] { "2 Laps", "3 Laps", "4 Laps", "1 Lap", "2 Laps" }) {
            Play.Do("tap GUI/LapBtn/Bg");
            Assert.Contains("LapBtn/Title: " + laps + "\n", Play.Show());
        }
        // Sound is tapped once and input twice; the restart below shows both kept, along with the
        // laps.
        Play.Do("tap GUI/SoundBtn/Bg", "tap GUI/InputBtn/Bg", "tap GUI/InputBtn/Bg", "tap GUI/InfoBtn/Bg");
        Assert.Contains("InfoPopup/Text: daldeTro", Play.Show());
        Play.Do("tap GUI/InfoPopup/CloseBtn");
        Assert.DoesNotContain("InfoPopup", Play.Show());

        // The log starts here, and its OpenURL lines must come in the order of the four taps.
        List<string> log = Play.Printed();
        Play.Do("tap GUI/LikeBtn/Bg", "tap GUI/FollowBtn/Bg", "tap GUI/InviteBtn/Bg", "tap GUI/MoreGameBtn/Bg");
        Assert.Equal(new[] { "OpenURL: https://www.facebook.com/daldeTro", "OpenURL: https://twitter.com/daldeTro",
            "OpenURL: http://play.daldetro.example/helicopter-race/invite/?di=" + SystemInfo.deviceUniqueIdentifier,
            "OpenURL: http://play.daldetro.example/" }, log.FindAll(l => l.StartsWith("OpenURL")));

        Restart("option");
        string shown = Play.Show();
        Assert.Contains("LapBtn/Title: 2 Laps\n", shown);
        Assert.Contains("SoundBtn/Title: Sound: Off\n", shown);
        Assert.Contains("InputBtn/Title: Input: Accele..\n", shown);
        Play.Do("tap GUI/BackBtn");
        Assert.StartsWith("scene home", Play.Show());
    }

    [Fact]
    public void ShopSlidesInAndOut() {
        Play.Start("home");
        // The shop view shows R$1250 with no separator, while the home button shows R$1,250 with
        // one after the shop closes.
        GameObject.Find("StoreManager").GetComponent<StoreManager>().EarnRD(1250, EarnRdType.reward);
        Play.Do("tap GUI/AddRDBtn/Bg", "wait 1");
        string shown = Play.Show();
        Assert.Contains("texture ShopGUI/View/CloseBtn (10, 570, 150, 60)", shown);
        Assert.Contains("ShopGUI/View/CurrBalance: R$1250", shown);
        Assert.DoesNotContain("D1Btn", shown);

        List<string> log = Play.Printed();
        // The check goes to a loopback address where these tests start no server, so it fails with
        // the connection message; the variable is cleared right after.
        System.Environment.SetEnvironmentVariable("WWW_SERVER", "http://127.0.0.1:9");
        Play.Do("tap ShopGUI/View/InviteBtn/Bg", "tap ShopGUI/View/CheckBtn/Bg", "wait 0.2");
        System.Environment.SetEnvironmentVariable("WWW_SERVER", null);
        Assert.Contains("OpenURL: http://invite.example/helicopter-race/invite/?di=" + SystemInfo.deviceUniqueIdentifier, log);
        Assert.Contains("ShopGUI/View/Msg: Error: Please check internet connection", Play.Show());

        // The one-second wait lets the shop slide out, after which its objects are gone from the
        // screen.
        Play.Do("tap ShopGUI/View/CloseBtn", "wait 1");
        Assert.DoesNotContain("ShopGUI", Play.Show());
        Assert.Contains("GUI/AddRDBtn/Title: R$1,250", Play.Show());
    }

    [Fact]
    public void GameCenterSignInAndReports() {
        Play.Fresh();
        // Set before the home scene loads, so its start reports 100 percent for the training
        // achievement.
        DataStorage.Instance.PercentToPassTraining = 100;
        List<string> log = Play.Printed();
        Host.LoadScene("home");
        Assert.Contains("ReportProgress: hr_pass_training 100", log);
        Play.Do("tap GUI/GCenterBtn");
        Assert.Contains("ShowAchievementsUI", log);
    }

    [Fact]
    public void BannerPlacePerScene() {
        Play.Fresh();
        List<string> log = Play.Printed();
        Host.LoadScene("home");
        Play.Do("tap GUI/OptionBtn");
        // Home and option put the banner at the bottom and the race scene puts it at the top; one
        // step lets the race scene start.
        AppSession.Instance.loadGlScene(Config.Instance.GLevelGroups[0].GLevels[1]);
        Host.Step();
        Assert.Equal(new[] { "Ads: banner at Bottom", "Ads: banner at Bottom", "Ads: banner at Top" },
            log.FindAll(l => l.StartsWith("Ads: banner")));
    }
}
