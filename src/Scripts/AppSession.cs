/*
 * Holds one shared session. loadScene stores the data a scene is loaded with before loading it,
 * and the new scene reads that data through CurrSceneData. CurrSceneType parses the loaded scene's
 * name back into SceneType; Enum.Parse throws for a name that is not in the enum.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// The loaded scene, and the data a scene was loaded with.
public sealed class AppSession {

    static readonly AppSession instance = new AppSession();

    Dictionary<string, object> currSceneData;

    AppSession() {
        currSceneData = null;
    }

    public static AppSession Instance {
        get { return instance; }
    }

    public SceneType CurrSceneType {
        get { return (SceneType)Enum.Parse(typeof(SceneType), Application.loadedLevelName); }
    }

    public Dictionary<string, object> CurrSceneData {
        get { return currSceneData; }
    }

    public void loadScene(SceneType sceneType, Dictionary<string, object> data = null) {
        // Stored before the load so the new scene finds it; a load without data resets it to null,
        // so reloadScene passes the same dictionary on again.
        currSceneData = data;
        Application.LoadLevel(sceneType.ToString());
    }

    public void reloadScene() {
        loadScene(CurrSceneType, currSceneData);
    }

    public void loadGlScene(GLevelConf gl) {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("glConf", gl);
        loadScene(SceneType.glevel, data);
    }
}
