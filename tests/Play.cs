using System.Collections.Generic;
using System.IO;
using UnityEngine;

// Drives the example's scenes as a player would: the same commands as typed input.
public static class Play {

    public static void Fresh() {
        Device.Setup();
        // Every Fresh starts from a new, empty preferences file, so nothing saved by an earlier
        // test carries over.
        System.Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.GetTempFileName());
        Host.ReloadPlayerPrefs();
        // Purchases are refused unless a test sets Pays.
        Soomla.Market.Pays = false;
        Host.Print = System.Console.WriteLine;
    }

    public static void Start(string scene) {
        Fresh();
        Host.LoadScene(scene);
    }

    public static void Do(params string[] commands) {
        foreach (string command in commands) Commands.Run(command);
    }

    public static string Show() {
        return Commands.Show();
    }

    // what the game printed (Debug.Log, OpenURL, the stand-ins) from now on
    public static List<string> Printed() {
        List<string> log = new List<string>();
        // Only the list from the latest call collects output, until Fresh sends it to the console
        // again.
        Host.Print = log.Add;
        return log;
    }

    public static GLevelConf Gl(int glgInd, int glInd) {
        return Config.Instance.GLevelGroups[glgInd].GLevels[glInd];
    }

    public static StoreManager Store() {
        return GameObject.Find("StoreManager").GetComponent<StoreManager>();
    }
}
