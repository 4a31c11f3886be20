// Shared by the menu and race scene builders: one helicopter as Helicopter.Awake finds it.
using UnityEngine;

public static class HeliBuilder {

	public static GameObject Build(string name) {
		GameObject heli = new GameObject(name);
		heli.tag = "Helicopter";
		heli.AddComponent<Rigidbody>();
		heli.AddComponent<HeliRobot>().enabled = false;  // the caller adds Helicopter after it
		GameObject body = Child(heli, "Body", new Vector3(0, 1, 0));
		Child(body, "sound").AddComponent<AudioSource>();
		Model(body, "heli_body", "Diffuse");
		GameObject mainRotor = Child(heli, "MainRotor", new Vector3(0, 2.5f, 0));
		Model(Child(Child(mainRotor, "model"), "blade_0"), "heli_main_blade", "Transparent/Diffuse");
		Model(Child(mainRotor, "blade_broken"), "heli_m_blade_broken", "Diffuse");
		GameObject tailRotor = Child(heli, "TailRotor", new Vector3(0, 1.5f, -5));
		Model(Child(Child(tailRotor, "model"), "blade_0"), "heli_tail_blade", "Transparent/Diffuse");
		Model(Child(tailRotor, "blade_broken"), "heli_t_blade_broken", "Diffuse");
		Child(heli, "Bottom");
		GameObject boosts = Child(heli, "PowerBoosts");
		for (int i = 1; i <= 3; i++) Child(boosts, "P" + i);
		return heli;
	}

	public static GameObject Child(GameObject parent, string name) {
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child;
	}

	static GameObject Child(GameObject parent, string name, Vector3 localPosition) {
		GameObject child = Child(parent, name);
		child.transform.localPosition = localPosition;
		return child;
	}

	// the main rotor's force bars of a race, each a rotor's radius from the origin; every helicopter clones them
	public static void MRFBars() {
		GameObject bars = new GameObject("HeliMRFBars");
		Child(bars, "Forward", new Vector3(0, 0, 5));
		Child(bars, "Back", new Vector3(0, 0, -5));
		Child(bars, "Right", new Vector3(5, 0, 0));
		Child(bars, "Left", new Vector3(-5, 0, 0));
	}

	// a mesh child whose renderer has one material of the given name
	static void Model(GameObject parent, string name, string shader) {
		Material mat = new Material(Shader.Find(shader));
		mat.name = name;
		Child(parent, name).AddComponent<MeshRenderer>().material = mat;
	}
}
