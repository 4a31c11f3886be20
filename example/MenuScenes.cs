// Builders of the menu scenes: the objects and components that their scripts look up.
using UnityEngine;

public static class MenuScenes {

	public static void Register() {
		Host.RegisterScene("home", BuildHome);
		Host.RegisterScene("option", BuildOption);
		Host.RegisterScene("glevel_list", () => { });
	}

	static void BuildHome() {
		HeliBuilder.Build("Helicopter_0").AddComponent<Helicopter>();
		HeliBuilder.Child(HeliBuilder.Child(new GameObject("Garage"), "garage"), "pad");
		GameObject gui = BuildCommon();
		GameObject addBoost = HeliBuilder.Child(gui, "AddBoost");
		Button(addBoost, "Btn", null);
		Text(addBoost, "Desc", null);
		GameObject invitnCode = HeliBuilder.Child(gui, "InvitnCode");
		Button(invitnCode, "OkBtn", null);
		Button(invitnCode, "DontHaveBtn", null);
		Text(invitnCode, "Desc", null);
		foreach (string name in new[] { "RaceBtn", "OptionBtn", "GCenterBtn", "NextHeliBtn", "PrevHeliBtn" }) Texture(gui, name);
		gui.AddComponent<HomeGUI>();
	}

	static void BuildOption() {
		GameObject gui = BuildCommon();
		GameObject infoPopup = HeliBuilder.Child(gui, "InfoPopup");
		Texture(infoPopup, "Bg");
		Text(infoPopup, "Text", null);
		Texture(infoPopup, "CloseBtn");
		infoPopup.SetActive(false);
		Texture(gui, "Background");
		Texture(gui, "BackBtn");
		string[,] items = { { "LapBtn", null }, { "SoundBtn", null }, { "InputBtn", null }, { "InfoBtn", "Info" },
			{ "LikeBtn", "Like" }, { "FollowBtn", "Follow" }, { "InviteBtn", "Invite" }, { "MoreGameBtn", "More Games" } };
		for (int i = 0; i < items.GetLength(0); i++) {
			GameObject item = Button(gui, items[i, 0], items[i, 1]);
			Texture(item, "Icon");
		}
		gui.AddComponent<OptionGUI>();
	}

	// what every menu scene has: the store's objects and the screen's GUI object with its Add R$ button, script not yet added
	static GameObject BuildCommon() {
		Store();
		GameObject gui = new GameObject("GUI");
		Button(gui, "AddRDBtn", null);
		return gui;
	}

	// the store, ads, UI sounds and the shop, which every scene with a screen has
	public static void Store() {
		new GameObject("StoreManager").AddComponent<StoreManager>();
		new GameObject("AdManager").AddComponent<AdManager>();
		GameObject sounds = new GameObject("UISounds");
		HeliBuilder.Child(sounds, "Btn_1").AddComponent<AudioSource>();
		HeliBuilder.Child(sounds, "Bg_1").AddComponent<AudioSource>().loop = true;
		GameObject shop = new GameObject("ShopGUI");
		GameObject view = HeliBuilder.Child(shop, "View");
		Texture(view, "Background");
		Texture(view, "CloseBtn");
		foreach (string name in new[] { "D1Btn", "D2Btn", "D3Btn", "D5Btn", "InviteBtn" }) Button(view, name, null);
		Button(view, "CheckBtn", "Check");
		Text(view, "CurrBalance", null);
		Text(view, "InviteDesc", null);
		Text(view, "Msg", null);
		shop.AddComponent<ShopGUI>();
	}

	// a button: Bg with a GUITexture and Title with a GUIText
	static GameObject Button(GameObject parent, string name, string title) {
		GameObject btn = HeliBuilder.Child(parent, name);
		Texture(btn, "Bg");
		Text(btn, "Title", title);
		return btn;
	}

	static void Texture(GameObject parent, string name) {
		HeliBuilder.Child(parent, name).AddComponent<GUITexture>();
	}

	static void Text(GameObject parent, string name, string text) {
		HeliBuilder.Child(parent, name).AddComponent<GUIText>().text = text ?? string.Empty;
	}
}
