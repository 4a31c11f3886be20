// The race scenes: a route race (glevel), the track generator (env_generator) and all routes side by side (all_level_envs).
using UnityEngine;

public static class RaceScenes {

	public static void Register() {
		Host.RegisterScene("glevel", GLevel);
		Host.RegisterScene("env_generator", EnvGenerator);
		Host.RegisterScene("all_level_envs", AllLevelEnvs);
	}

	static void GLevel() {
		EnvironmentObj();
		HeliBuilder.MRFBars();
		for (int i = 0; i < 10; i++) HeliBuilder.Build("Helicopter_" + i).AddComponent<Helicopter>();
		MenuScenes.Store();

		// the GUI reads the pointer first each frame, then the input sliders use it
		GameObject gui = new GameObject("GUI");
		Add<GUITexture>(gui, "AddBoost/Btn/Bg");
		Add<GUIText>(gui, "AddBoost/Btn/Title");
		Add<GUIText>(gui, "AddBoost/Desc");
		Add<GUITexture>(gui, "Popup/Bg");
		for (int i = 1; i <= 4; i++) {
			Add<GUITexture>(gui, "Popup/Btn" + i + "/Bg");
			Add<GUIText>(gui, "Popup/Btn" + i + "/Title");
		}
		for (int i = 1; i <= 3; i++) Add<GUIText>(gui, "Popup/Text" + i);
		foreach (string path in new string[] { "TraingPopup/Bg", "TraingPopup/Ind", "TraingPopup/OkBtn", "TraingPopup/IKnowBtn", "PauseBtn" })
			Add<GUITexture>(gui, path);
		Add<GUIText>(gui, "TraingPopup/Desc");
		gui.AddComponent<GLevelGUI>();

		GameObject input = new GameObject("Input");
		foreach (string path in new string[] { "Collective/Scale", "Collective/Ind", "Pedal/Scale", "Pedal/Ind" })
			Add<GUITexture>(input, path).enabled = false;  // turned on at fly
		foreach (string path in new string[] { "Cyclic/Scale", "Cyclic/IndEnd", "Cyclic/IndBar", "Cyclic/VelInd" })
			Add<RotatableGuiItem>(input, path).manualCallOnGUI = true;
		Add<GUIText>(input, "Cyclic/GuiText");
		input.AddComponent<GLevelInput>();

		GameObject ind = new GameObject("Indicators");
		Add<AudioSource>(ind, "WarningSound").clip = Resources.Load("Sounds/warning") as AudioClip;
		foreach (string path in new string[] { "HoriAwayInd/Scale", "HoriAwayInd/Ind", "VertAwayInd/Scale", "VertAwayInd/Ind" })
			Add<GUITexture>(ind, path);
		foreach (string name in new string[] { "Map", "Frame", "Heli_0", "Heli_1", "Heli_2", "Heli_3", "Heli_4", "Heli_5", "Heli_6", "Heli_7", "Heli_8", "Heli_9" })
			Add<RotatableGuiItem>(ind, "MapView/" + name).manualCallOnGUI = true;
		Add<GUIText>(ind, "Stat");
		ind.AddComponent<GLevelIndicator>();

		// the camera starts above the start block (its middle lies 180 to 290 m behind the start line) and settles behind the player
		GLevelConf glConf = AppSession.Instance.CurrSceneData == null ? Config.Instance.GLevelGroups[0].GLevels[0]
			: (GLevelConf)AppSession.Instance.CurrSceneData["glConf"];
		GameObject cam = new GameObject("Main Camera");
		cam.transform.position = glConf.InitPathBlockPos - 240 * glConf.InitPathBlockDir + new Vector3(0, 30, 0);
		cam.AddComponent<Camera>();
		cam.AddComponent<HeliCamera>();
	}

	static void EnvGenerator() {
		EnvironmentObj();
		Vector3[] at = { new Vector3(0, 800, -1500), new Vector3(1500, 800, 0), new Vector3(0, 800, 1500),
			new Vector3(-1500, 800, 0), new Vector3(0, 3000, -500) };
		GameObject cameras = new GameObject("Cameras");
		for (int i = 0; i < at.Length; i++) {
			GameObject cam = Obj(cameras, "Camera_" + i);
			cam.transform.position = at[i];
			cam.AddComponent<Camera>().enabled = i == 0;
		}
	}

	static void AllLevelEnvs() {
		EnvironmentObj();
	}

	// Environment with Env and the samples it clones; the road is the top face of each path block's box
	static void EnvironmentObj() {
		GameObject env = new GameObject("Environment");
		Obj(env, "Env");
		GameObject samples = Obj(env, "EnvSamples");
		Solid(Obj(samples, "ground"), 1000, 1000);
		Solid(Obj(samples, "path_forward"), 156.5f, 140);
		Solid(Obj(samples, "path_right"), 156.5f, 107);  // a turn's chord is 91.2 m: longer, to cover its outer edge
		Solid(Obj(samples, "path_left"), 156.5f, 107);
		Tilted(Obj(samples, "path_up"), -45);
		Tilted(Obj(samples, "path_down"), 45);
		Solid(Obj(samples, "path_end"), 156.5f, 748.4f);
		Add<ParticleEmitter>(samples, "Explosion/smoke");
		for (int i = 0; i < 19; i++) {
			float height = 30 + 5 * i;
			BoxCollider box = Add<BoxCollider>(samples, "building_" + i);
			box.isTrigger = true;
			box.size = new Vector3(40, height, 40);
			box.center = new Vector3(0, height / 2, -20);  // the front faces the road
		}
		samples.transform.position = new Vector3(0, -1000, 0);  // out of the way, children along
		env.AddComponent<Environment>();
	}

	static void Solid(GameObject block, float width, float length) {
		BoxCollider box = block.AddComponent<BoxCollider>();
		box.size = new Vector3(width, 10, length);
		box.center = new Vector3(0, -5, 0);
	}

	// up and down blocks stay level; their 60 m road is tilted by 45 degrees about the block's right
	static void Tilted(GameObject block, float degree) {
		GameObject road = Obj(block, "road");
		road.transform.localRotation = Quaternion.Euler(degree, 0, 0);
		Solid(road, 156.5f, 60);
	}

	// the object at path below parent, made where missing
	static GameObject Obj(GameObject parent, string path) {
		GameObject obj = parent;
		foreach (string name in path.Split('/')) {
			Transform t = obj.transform.Find(name);
			obj = t != null ? t.gameObject : HeliBuilder.Child(obj, name);
		}
		return obj;
	}

	static T Add<T>(GameObject parent, string path) where T : Component {
		return Obj(parent, path).AddComponent<T>();
	}
}
