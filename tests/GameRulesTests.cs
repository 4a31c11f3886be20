/*
 * Checks the game's own rules by reading its singletons (Config, Helper, DataStorage, StoreManager
 * and MouseTouch) directly. Each test first resets the device, the saved preferences file and the
 * print sink through Play.Fresh or Play.Start. Some tests step frames with Host.Step, and some
 * call Host.ReloadPlayerPrefs so that values must come back from the saved file. Play.Gl(group,
 * route) indexes Config.Instance.GLevelGroups, so the catalogue asserted first is also the key to
 * every index used later in this class.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The game's own rules: route catalogue, saved progress, R$ and the pointer.
public class GameRulesTests {

    [Fact]
    public void CatalogueOfRoutes() {
        Play.Fresh();
        Helper h = Helper.Instance;
        List<GLevelGroupConf> groups = Config.Instance.GLevelGroups;

        // There are thirteen routes in all. Earth counts from 0 and the other groups from 1, and
        // each route's reward equals its place in the flat list, so Mars 1, the fifth route, pays
        // 4.
        Assert.Equal(new[] { "Earth", "Mars", "Venus", "Eris" }, groups.Select(g => g.Title));
        Assert.Equal(new[] { 4, 3, 3, 3 }, groups.Select(g => g.GLevels.Count));
        Assert.Equal(new[] { "Earth 0", "Earth 1", "Earth 2", "Earth 3", "Mars 1", "Mars 2", "Mars 3",
            "Venus 1", "Venus 2", "Venus 3", "Eris 1", "Eris 2", "Eris 3" },
            groups.SelectMany(g => g.GLevels).Select(gl => h.GetGlgGlTitle(gl)));
        Assert.Equal(Enumerable.Range(0, 13), groups.SelectMany(g => g.GLevels).Select(gl => gl.Reward));

        // Only the first Earth route is a training route; Mars 1 is also first in its group but is
        // not one.
        Assert.True(h.IsGlTraining(Play.Gl(0, 0)));
        Assert.False(h.IsGlTraining(Play.Gl(0, 1)));
        Assert.False(h.IsGlTraining(Play.Gl(1, 0)));
        // GetNextGl follows the flat order across group ends, from Earth 3 to Mars 1 and from
        // Venus 3 to Eris 1, and gives null after Eris 3, the last route.
        Assert.Same(Play.Gl(0, 2), h.GetNextGl(Play.Gl(0, 1)));
        Assert.Same(Play.Gl(1, 0), h.GetNextGl(Play.Gl(0, 3)));
        Assert.Same(Play.Gl(3, 0), h.GetNextGl(Play.Gl(2, 2)));
        Assert.Null(h.GetNextGl(Play.Gl(3, 2)));
    }

    [Fact]
    public void SavedValuesSurviveRestart() {
        Play.Fresh();
        DataStorage ds = DataStorage.Instance;
        // These are the defaults read from a fresh preferences file, before anything is saved.
        Assert.Equal(AxisInpSrc.autoSwitch, ds.AxisInpSource);
        Assert.False(ds.SoundMuted);

        ds.PlayerHeliColorIndx = 7;
        ds.PlayerHeliPowerStage = 2;
        ds.TotLap = 3;
        ds.SoundMuted = true;
        ds.AxisInpSource = AxisInpSrc.keyboard;
        ds.InvitnCodeDone = true;
        ds.PercentToPassTraining = 100;
        ds.PercentToPowerBoost2 = 100;
        ds.SetPercentTo1stInGl(Play.Gl(1, 2), 89);
        ds.SetGlPassed(Play.Gl(2, 0), true);
        // Rereads the preferences file as a restarted game would, so each assert below checks a
        // value that was written out, not one held in memory.
        Host.ReloadPlayerPrefs();

        Assert.Equal(7, ds.PlayerHeliColorIndx);
        Assert.Equal(2, ds.PlayerHeliPowerStage);
        Assert.Equal(3, ds.TotLap);
        Assert.True(ds.SoundMuted);
        Assert.Equal(AxisInpSrc.keyboard, ds.AxisInpSource);
        Assert.True(ds.InvitnCodeDone);
        Assert.Equal(100, ds.PercentToPassTraining);
        // Keys that were never set read as zero or false: the first power boost percentage here,
        // Mars 2's percentage and Earth 2's pass.
        Assert.Equal(0, ds.PercentToPowerBoost1);
        Assert.Equal(100, ds.PercentToPowerBoost2);
        Assert.Equal(89, ds.GetPercentTo1stInGl(Play.Gl(1, 2)));
        Assert.Equal(0, ds.GetPercentTo1stInGl(Play.Gl(1, 1)));
        Assert.True(ds.IsGlPassed(Play.Gl(2, 0)));
        Assert.False(ds.IsGlPassed(Play.Gl(0, 2)));

        // the option screen shows what was kept
        Host.LoadScene("option");
        // The option screen builds its titles from the reloaded values: 3 laps, sound muted and
        // keyboard input.
        string shown = Play.Show();
        Assert.Contains("3 Laps", shown);
        Assert.Contains("Sound: Off", shown);
        Assert.Contains("Input: Keyboard", shown);
    }

    [Fact]
    public void RouteIsPlayableOnlyAfterThePreviousIsPassed() {
        Play.Fresh();
        Helper h = Helper.Instance;
        DataStorage ds = DataStorage.Instance;

        // A route is playable once the route before it in the flat list is passed; the first route
        // is playable from the start.
        Assert.True(h.IsPlayableGl(Play.Gl(0, 0)));
        Assert.False(h.IsPlayableGl(Play.Gl(0, 1)));
        // GetMaxPlayableGl moves forward with each pass, first to Earth 1 and later to Mars 1.
        Assert.Same(Play.Gl(0, 0), h.GetMaxPlayableGl());

        ds.SetGlPassed(Play.Gl(0, 0), true);
        Assert.True(h.IsPlayableGl(Play.Gl(0, 1)));
        Assert.Same(Play.Gl(0, 1), h.GetMaxPlayableGl());

        ds.SetGlPassed(Play.Gl(0, 1), true);
        ds.SetGlPassed(Play.Gl(0, 2), true);
        // Passing Earth 2 is not enough for Mars 1, because its predecessor in the flat order is
        // Earth 3.
        Assert.False(h.IsPlayableGl(Play.Gl(1, 0)));
        ds.SetGlPassed(Play.Gl(0, 3), true);
        Assert.True(h.IsPlayableGl(Play.Gl(1, 0)));
        Assert.False(h.IsPlayableGl(Play.Gl(1, 1)));
        Assert.Same(Play.Gl(1, 0), h.GetMaxPlayableGl());
    }

    [Fact]
    public void SpendRDRefusesShortBalance() {
        // Play.Start loads the home scene, which holds the StoreManager object that Play.Store
        // finds by name.
        Play.Start("home");
        StoreManager sm = Play.Store();
        Assert.Equal(0, sm.GetBalanceRD());

        sm.EarnRD(98, EarnRdType.reward);
        // 98 is one short of 99, so the spend is refused and the balance is left as it was.
        Assert.False(sm.SpendRD(99));
        Assert.Equal(98, sm.GetBalanceRD());

        // Earnings of either type add to one balance, so 98 + 1 covers the 99 and leaves 0.
        sm.EarnRD(1, EarnRdType.from_friend);
        Assert.True(sm.SpendRD(99));
        Assert.Equal(0, sm.GetBalanceRD());
    }

    [Fact]
    public void PurchaseEndsWhenTheMarketAnswers() {
        Play.Start("home");
        StoreManager sm = Play.Store();
        GUIText msg = GameObject.Find("ShopGUI").GetComponent<ShopGUI>().MsgTxt;
        sm.EarnRD(50, EarnRdType.reward);

        // Play.Fresh set Soomla.Market.Pays to false, so this purchase ends cancelled and the R$50
        // stays unchanged.
        sm.PurchaseRD1000();
        Assert.True(sm.Processing);
        // While the purchase waits, the shop message shows the store's processing status.
        Assert.Equal(sm.ProcStatus, msg.text);
        StepUntilAnswered(sm);
        Assert.Equal(50, sm.GetBalanceRD());
        Assert.Contains("cancelled", msg.text);

        Soomla.Market.Pays = true;
        sm.PurchaseRD2250();
        StepUntilAnswered(sm);
        // With payment allowed, the pack adds 2,250 to the 50 already held: 2300.
        Assert.Equal(2300, sm.GetBalanceRD());
        Assert.Equal("You bought R$2,250!", msg.text);
    }

    static void StepUntilAnswered(StoreManager sm) {
        // Allows at most ten frames for the market's answer; a purchase still processing after
        // that fails the test.
        for (int i = 0; i < 10 && sm.Processing; i++) Host.Step();
        Assert.False(sm.Processing);
    }

    [Fact]
    public void PointerPhasesOverPressHoldRelease() {
        Play.Start("home");
        MouseTouch mt = MouseTouch.Instance;
        var phases = new List<TouchPhase>();
        // Each frame sets the pointer, steps once and records the phase MouseTouch computed for
        // that frame.
        void Frame(float x, float y, bool down) {
            Host.SetMouse(x, y, down);
            Host.Step();    // the home screen reads the pointer in its Update
            phases.Add(mt.GetMouseTouchPhase());
        }

        Frame(100, 100, false);
        Frame(100, 100, true);
        Frame(100, 100, true);
        Frame(130, 110, true);
        Frame(130, 110, false);
        Frame(130, 110, false);

        // Trace: up with no earlier press gives Canceled, the first frame down gives Began, down
        // at the same point gives Stationary, down at a new point gives Moved, the first frame up
        // gives Ended, and up again gives Canceled.
        Assert.Equal(new[] { TouchPhase.Canceled, TouchPhase.Began, TouchPhase.Stationary,
            TouchPhase.Moved, TouchPhase.Ended, TouchPhase.Canceled }, phases);
        // MousePhase holds the same phase the getter returns, and MousePosition keeps the last
        // point, (130, 110).
        Assert.Equal(mt.MousePhase, mt.GetMouseTouchPhase());
        Assert.Equal(130f, mt.MousePosition.x);
        Assert.Equal(110f, mt.MousePosition.y);
    }
}
