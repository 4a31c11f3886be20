/*
 * Each getter returns a fixed default until its key has been written, and each setter goes through
 * setInt. Booleans are kept as 0 or 1 and the axis input source as its enum number. Per-route
 * values use keys built from the route's group index and route index.
 */
using UnityEngine;

// Saved settings and progress. Each get reads PlayerPrefs; each set saves them.
public sealed class DataStorage {

    static readonly DataStorage instance = new DataStorage();

    DataStorage() {
    }

    public static DataStorage Instance {
        get { return instance; }
    }

    public int PlayerHeliColorIndx {
        get { return PlayerPrefs.GetInt("PlayerHeliColorIndx", 0); }
        set { setInt("PlayerHeliColorIndx", value); }
    }

    // 0-3
    public int PlayerHeliPowerStage {
        get { return PlayerPrefs.GetInt("PlayerHeliPowerStage", 0); }
        set { setInt("PlayerHeliPowerStage", value); }
    }

    // 1-4
    public int TotLap {
        // A first run reads 1 lap, not 0.
        get { return PlayerPrefs.GetInt("TotLap", 1); }
        set { setInt("TotLap", value); }
    }

    public bool SoundMuted {
        // Only a stored 1 reads as true; any other number reads as false.
        get { return PlayerPrefs.GetInt("SoundMuted", 0) == 1; }
        set { setInt("SoundMuted", value ? 1 : 0); }
    }

    public AxisInpSrc AxisInpSource {
        // Defaults to autoSwitch; a stored number outside the enum still casts without error and
        // gives an unnamed value.
        get { return (AxisInpSrc)PlayerPrefs.GetInt("AxisInpSource", (int)AxisInpSrc.autoSwitch); }
        set { setInt("AxisInpSource", (int)value); }
    }

    public bool InvitnCodeDone {
        get { return PlayerPrefs.GetInt("InvitnCodeDone", 0) == 1; }
        set { setInt("InvitnCodeDone", value ? 1 : 0); }
    }

    public int PercentToPassTraining {
        get { return PlayerPrefs.GetInt("PercentToPassTraining", 0); }
        set { setInt("PercentToPassTraining", value); }
    }

    public int PercentToPowerBoost1 {
        get { return PlayerPrefs.GetInt("PercentToPowerBoost1", 0); }
        set { setInt("PercentToPowerBoost1", value); }
    }

    public int PercentToPowerBoost2 {
        get { return PlayerPrefs.GetInt("PercentToPowerBoost2", 0); }
        set { setInt("PercentToPowerBoost2", value); }
    }

    public int PercentToPowerBoost3 {
        get { return PlayerPrefs.GetInt("PercentToPowerBoost3", 0); }
        set { setInt("PercentToPowerBoost3", value); }
    }

    public int GetPercentTo1stInGl(GLevelConf gl) {
        return PlayerPrefs.GetInt(glKey("PercentTo1stInGl", gl), 0);
    }

    public void SetPercentTo1stInGl(GLevelConf gl, int percent) {
        setInt(glKey("PercentTo1stInGl", gl), percent);
    }

    public bool IsGlPassed(GLevelConf gl) {
        return PlayerPrefs.GetInt(glKey("GlPassed", gl), 0) == 1;
    }

    public void SetGlPassed(GLevelConf gl, bool passed) {
        setInt(glKey("GlPassed", gl), passed ? 1 : 0);
    }

    string glKey(string name, GLevelConf gl) {
        // For example, group 1 route 2 gives "PercentTo1stInGl_1_2", so each route of each group
        // keeps its own value.
        return name + "_" + gl.GlgInd + "_" + gl.GlInd;
    }

    void setInt(string key, int value) {
        PlayerPrefs.SetInt(key, value);
        // Saving after every write keeps each value without waiting for the prefs to be saved when
        // the app quits.
        PlayerPrefs.Save();
    }
}
