/*
 * Sends the saved progress to Game Center through Unity's Social API and shows the achievements,
 * signing the local user in first when needed. When sign-in fails, that call does nothing more.
 * Progress comes from DataStorage: the training percent, first place in each route other than
 * training, and the three power boosts.
 */
using UnityEngine;

// Game Center: sign in, report achievement progress, show the achievements.
public sealed class GCenterManager {

    static readonly GCenterManager instance = new GCenterManager();

    GCenterManager() {
    }

    public static GCenterManager Instance {
        get { return instance; }
    }

    public void Process() {
        if (Social.localUser.authenticated) {
            reportProgress();
        } else {
            Social.localUser.Authenticate(success => {
                if (success) reportProgress();
            });
        }
    }

    public void ShowGameCenter() {
        if (Social.localUser.authenticated) {
            Social.ShowAchievementsUI();
        } else {
            Social.localUser.Authenticate(success => {
                if (success) Social.ShowAchievementsUI();
            });
        }
    }

    void reportProgress() {
        DataStorage ds = DataStorage.Instance;
        report("hr_pass_training", ds.PercentToPassTraining);
        foreach (GLevelGroupConf glg in Config.Instance.GLevelGroups) {
            foreach (GLevelConf gl in glg.GLevels) {
                if (!Helper.Instance.IsGlTraining(gl)) {
                    // The id joins the lowercased group title with the route title unchanged; a
                    // group titled "Mars" and a route titled "3" give "hr_1st_mars_3".
                    report("hr_1st_" + glg.Title.ToLower() + "_" + gl.Title, ds.GetPercentTo1stInGl(gl));
                }
            }
        }
        report("hr_power_boost_1", ds.PercentToPowerBoost1);
        report("hr_power_boost_2", ds.PercentToPowerBoost2);
        report("hr_power_boost_3", ds.PercentToPowerBoost3);
    }

    // Only progress made is reported.
    void report(string achievementId, int percent) {
        if (percent > 0) {
            Social.ReportProgress(achievementId, percent, success => { });
        }
    }
}
