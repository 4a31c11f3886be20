/*
 * Drives the options screen. Awake caches scene objects and button textures, converts grid units
 * to pixels to lay out every button, icon and label, and fills the labels from stored settings.
 * Each frame, Update reads the pointer phase: a press highlights the button under the pointer,
 * moving off that button clears the highlight, and releasing runs the highlighted button's action.
 * Actions save changed settings to the data store and refresh their labels, open the info popup or
 * an external page, or show the shop. While the shop view is visible, input here is ignored, and
 * when the shop closes the balance label is refreshed.
 */
using UnityEngine;
							
public class OptionGUI : MonoBehaviour {
	
	// cached object
	private Helper h;
	private MouseTouch mt;
	private AppSession appSess;
	private DataStorage ds;
	private StoreManager sm;
	private GameObject infoPopup;
	
	// left game object
	private GUITexture backBtnTxr;
	private GUITexture addRDBtnTxr;
	private GUITexture lapBtnTxr;
	private GUITexture soundBtnTxr;
	private GUITexture inputBtnTxr;
	private GUITexture infoBtnTxr;
	private GUITexture likeBtnTxr;
	private GUITexture followBtnTxr;
	private GUITexture inviteBtnTxr;
	private GUITexture moreGmBtnTxr;
	private GUITexture closeInfoBtnTxr;
	private GUIText addRDBtnTxt;
	private AudioSource btn1Snd;
	private AudioSource bg1Snd;
	
	// active button
	private GUITexture actBtnTxr;
	
	// textures
	private Texture2D backBtnTxr2d;
	/// <summary>
	/// Each button kind has a normal texture and a highlight texture. UpdActBtnTxr swaps between
	/// the two, and the eight grid buttons share one pair.
	/// </summary>
	private Texture2D backBtnTxr2dAct;
	private Texture2D addRDBtnTxr2d;
	private Texture2D addRDBtnTxr2dAct;
	private Texture2D optionBtnBgTxr2d;
	private Texture2D optionBtnBgTxr2dAct;
	private Texture2D closeInfoBtnTxr2d;
	private Texture2D closeInfoBtnTxr2dAct;
	private GUIText lapBtnTxt;
	private GUIText soundBtnTxt;
	private GUIText inputBtnTxt;
	private GUITexture soundBtnIcnTxr;
	/// <summary>
	/// Sound icon variants, chosen by UpdSoundBtn from the mute flag.
	/// </summary>
	private Texture2D soundBtnIcnTxr2dOn;
	private Texture2D soundBtnIcnTxr2dOff;
	
	// shopGui
	private ShopGUI shopGui;
	/// <summary>
	/// Visibility of the shop view on the previous frame. Update compares it with the current
	/// visibility to catch the frame on which the shop closes.
	/// </summary>
	private bool shopGuiActive;
	
	
	
	// awake: find game object (executes even if script component is disabled)
	void Awake() {
		// get cached object
		h = Helper.Instance;
		mt = MouseTouch.Instance;
		appSess = AppSession.Instance;
		ds = DataStorage.Instance;
		sm = GameObject.Find("StoreManager").GetComponent<StoreManager>();
		// transform.Find paths are relative to this object, so the child names must match the
		// hierarchy. If a path is missing, Find returns null and the chained call throws.
		infoPopup = transform.Find("InfoPopup").gameObject;
		
		// find left game object
		backBtnTxr = transform.Find("BackBtn").GetComponent<GUITexture>();
		addRDBtnTxr = transform.Find("AddRDBtn/Bg").GetComponent<GUITexture>();
		lapBtnTxr = transform.Find("LapBtn/Bg").GetComponent<GUITexture>();
		soundBtnTxr = transform.Find("SoundBtn/Bg").GetComponent<GUITexture>();
		inputBtnTxr = transform.Find("InputBtn/Bg").GetComponent<GUITexture>();
		infoBtnTxr = transform.Find("InfoBtn/Bg").GetComponent<GUITexture>();
		likeBtnTxr = transform.Find("LikeBtn/Bg").GetComponent<GUITexture>();
		followBtnTxr = transform.Find("FollowBtn/Bg").GetComponent<GUITexture>();
		inviteBtnTxr = transform.Find("InviteBtn/Bg").GetComponent<GUITexture>();
		moreGmBtnTxr = transform.Find("MoreGameBtn/Bg").GetComponent<GUITexture>();
		closeInfoBtnTxr = transform.Find("InfoPopup/CloseBtn").GetComponent<GUITexture>();
		lapBtnTxt = transform.Find("LapBtn/Title").GetComponent<GUIText>();
		soundBtnTxt = transform.Find("SoundBtn/Title").GetComponent<GUIText>();
		inputBtnTxt = transform.Find("InputBtn/Title").GetComponent<GUIText>();
		soundBtnIcnTxr = transform.Find("SoundBtn/Icon").GetComponent<GUITexture>();
		addRDBtnTxt = transform.Find("AddRDBtn/Title").GetComponent<GUIText>();
		// The click and background sounds are looked up by global path rather than under this
		// object.
		btn1Snd = GameObject.Find("UISounds/Btn_1").GetComponent<AudioSource>();
		bg1Snd = GameObject.Find("UISounds/Bg_1").GetComponent<AudioSource>();
		
		// no acting button
		actBtnTxr = null;
		
		// load textures for button
		backBtnTxr2d = Resources.Load("Buttons/back") as Texture2D;
		// Resources.Load combined with "as" gives null for a missing asset or one of the wrong
		// type.
		backBtnTxr2dAct = Resources.Load("Buttons/back_act") as Texture2D;
		addRDBtnTxr2d = Resources.Load("Buttons/add_rd") as Texture2D;
		addRDBtnTxr2dAct = Resources.Load("Buttons/add_rd_act") as Texture2D;
		optionBtnBgTxr2d = Resources.Load("Buttons/option_item") as Texture2D;
		optionBtnBgTxr2dAct = Resources.Load("Buttons/option_item_act") as Texture2D;
		closeInfoBtnTxr2d = Resources.Load("Buttons/close") as Texture2D;				
		closeInfoBtnTxr2dAct = Resources.Load("Buttons/close_act") as Texture2D;				
		soundBtnIcnTxr2dOn = Resources.Load("Icons/sound_on") as Texture2D;				
		soundBtnIcnTxr2dOff = Resources.Load("Icons/sound_off") as Texture2D;				
		
		// shopGui
		shopGui = GameObject.Find("ShopGUI").GetComponent<ShopGUI>();
		// Because this starts at false, a shop that is already open on the first frame is recorded
		// as open without a balance refresh.
		shopGuiActive = false;
			
		// dynamically arrange left game object
		transform.Find("Background").GetComponent<GUITexture>().pixelInset = new Rect(
			h.gridToPixel(h.GridSize.x / 2f - 568 / 2f),
			h.gridToPixel(h.GridSize.y / 2f - 320 / 2f),
			h.gridToPixel(568),
			h.gridToPixel(320)
		);
		// GUITexture insets grow upward from the bottom-left corner. Setting y to GridSize.y - 30
		// - 5 puts the top of the 30-unit-tall back button 5 units below the top edge.
		backBtnTxr.pixelInset = new Rect(
			h.gridToPixel(5),
			h.gridToPixel(h.GridSize.y - 30 - 5),
			h.gridToPixel(75),
			h.gridToPixel(30)
		);
		// Mirrors the back button in the top-right corner: x is GridSize.x - 5 - 117, so the
		// 117-unit-wide button ends 5 units from the right edge.
		addRDBtnTxr.pixelInset = new Rect(
			h.gridToPixel(h.GridSize.x - 5 - 117),
			h.gridToPixel(h.GridSize.y - 5 - 30),
			h.gridToPixel(117),
			h.gridToPixel(30)
		);
		// The eight option buttons form a 440x200-unit block of two columns and four rows, each
		// button 190x40 units.
		Vector2 grpSz = new Vector2(h.gridToPixel(440), h.gridToPixel(200));
		Vector2 btnSz = new Vector2(h.gridToPixel(190), h.gridToPixel(40));
		// The horizontal gap is 440 - 2*190 = 60 units. The vertical gap is (200 - 4*40)/3 ≈ 13.3
		// units, because four rows leave three gaps.
		Vector2 itmSpc = new Vector2(grpSz.x - 2 * btnSz.x, (grpSz.y - 4 * btnSz.y) / 3);
		// grpSz is already in pixels, so the block is centred against Screen.width and
		// Screen.height directly.
		float itmX1 = (Screen.width - grpSz.x) / 2;
		float itmX2 = itmX1 + btnSz.x + itmSpc.x;
		// Starts at the bottom edge of the top row: the block's top, (H + blockHeight)/2, minus
		// one button height. Each later row steps down by one button height plus the vertical gap.
		float itmY = (Screen.height + grpSz.y) / 2 - btnSz.y;
		// Icon offset within a button: a 26-unit square, 10 units from the left and centred
		// vertically, (40 - 26)/2 = 7 units up.
		Rect iconInset = new Rect(
			h.gridToPixel(10),
			(btnSz.y - h.gridToPixel(26)) / 2,
			h.gridToPixel(26),
			h.gridToPixel(26)
		);
		// The title starts after the icon plus a 10-unit gap, so x is 10 + 26 + 10 = 46 units and
		// y is (40 - 18)/2 = 11 units. Its 18-unit height also becomes the font size.
		Rect titleInset = new Rect(
			iconInset.x + iconInset.width + h.gridToPixel(10),
			(btnSz.y - h.gridToPixel(18)) / 2,
			btnSz.x - iconInset.width,
			h.gridToPixel(18)
		);
		lapBtnTxr.pixelInset = new Rect(itmX1, itmY, btnSz.x, btnSz.y);
		soundBtnTxr.pixelInset = new Rect(itmX2, itmY, btnSz.x, btnSz.y);
		itmY -= btnSz.y + itmSpc.y;
		inputBtnTxr.pixelInset = new Rect(itmX1, itmY, btnSz.x, btnSz.y);
		infoBtnTxr.pixelInset = new Rect(itmX2, itmY, btnSz.x, btnSz.y);
		itmY -= btnSz.y + itmSpc.y;
		likeBtnTxr.pixelInset = new Rect(itmX1, itmY, btnSz.x, btnSz.y);
		followBtnTxr.pixelInset = new Rect(itmX2, itmY, btnSz.x, btnSz.y);
		itmY -= btnSz.y + itmSpc.y;
		inviteBtnTxr.pixelInset = new Rect(itmX1, itmY, btnSz.x, btnSz.y);
		moreGmBtnTxr.pixelInset = new Rect(itmX2, itmY, btnSz.x, btnSz.y);
		// Each icon and title is placed at its button's inset origin plus the shared offsets.
		// Moving a button inset above therefore moves its icon and label with it.
		transform.Find("LapBtn/Icon").GetComponent<GUITexture>().pixelInset = new Rect(
			lapBtnTxr.pixelInset.x + iconInset.x,
			lapBtnTxr.pixelInset.y + iconInset.y,
			iconInset.width,
			iconInset.height
		);
		soundBtnIcnTxr.pixelInset = new Rect(
			soundBtnTxr.pixelInset.x + iconInset.x,
			soundBtnTxr.pixelInset.y + iconInset.y,
			iconInset.width,
			iconInset.height
		);
		transform.Find("InputBtn/Icon").GetComponent<GUITexture>().pixelInset = new Rect(
			inputBtnTxr.pixelInset.x + iconInset.x,
			inputBtnTxr.pixelInset.y + iconInset.y,
			iconInset.width,
			iconInset.height
		);
		transform.Find("InfoBtn/Icon").GetComponent<GUITexture>().pixelInset = new Rect(
			infoBtnTxr.pixelInset.x + iconInset.x,
			infoBtnTxr.pixelInset.y + iconInset.y,
			iconInset.width,
			iconInset.height
		);
		transform.Find("LikeBtn/Icon").GetComponent<GUITexture>().pixelInset = new Rect(
			likeBtnTxr.pixelInset.x + iconInset.x,
			likeBtnTxr.pixelInset.y + iconInset.y,
			iconInset.width,
			iconInset.height
		);
		transform.Find("FollowBtn/Icon").GetComponent<GUITexture>().pixelInset = new Rect(
			followBtnTxr.pixelInset.x + iconInset.x,
			followBtnTxr.pixelInset.y + iconInset.y,
			iconInset.width,
			iconInset.height
		);
		transform.Find("InviteBtn/Icon").GetComponent<GUITexture>().pixelInset = new Rect(
			inviteBtnTxr.pixelInset.x + iconInset.x,
			inviteBtnTxr.pixelInset.y + iconInset.y,
			iconInset.width,
			iconInset.height
		);
		transform.Find("MoreGameBtn/Icon").GetComponent<GUITexture>().pixelInset = new Rect(
			moreGmBtnTxr.pixelInset.x + iconInset.x,
			moreGmBtnTxr.pixelInset.y + iconInset.y,
			iconInset.width,
			iconInset.height
		);
		// The font size is the title height in pixels, rounded to the nearest integer.
		GUIText titleTxt = lapBtnTxt;
		titleTxt.fontSize = Mathf.RoundToInt(titleInset.height);
		titleTxt.pixelOffset = new Vector2(
			lapBtnTxr.pixelInset.x + titleInset.x,
			lapBtnTxr.pixelInset.y + titleInset.y
		);
		titleTxt = soundBtnTxt;
		titleTxt.fontSize = Mathf.RoundToInt(titleInset.height);
		titleTxt.pixelOffset = new Vector2(
			soundBtnTxr.pixelInset.x + titleInset.x,
			soundBtnTxr.pixelInset.y + titleInset.y
		);
		titleTxt = inputBtnTxt;
		titleTxt.fontSize = Mathf.RoundToInt(titleInset.height);
		titleTxt.pixelOffset = new Vector2(
			inputBtnTxr.pixelInset.x + titleInset.x,
			inputBtnTxr.pixelInset.y + titleInset.y
		);
		titleTxt = transform.Find("InfoBtn/Title").GetComponent<GUIText>();
		titleTxt.fontSize = Mathf.RoundToInt(titleInset.height);
		titleTxt.pixelOffset = new Vector2(
			infoBtnTxr.pixelInset.x + titleInset.x,
			infoBtnTxr.pixelInset.y + titleInset.y
		);
		titleTxt = transform.Find("LikeBtn/Title").GetComponent<GUIText>();
		titleTxt.fontSize = Mathf.RoundToInt(titleInset.height);
		titleTxt.pixelOffset = new Vector2(
			likeBtnTxr.pixelInset.x + titleInset.x,
			likeBtnTxr.pixelInset.y + titleInset.y
		);
		titleTxt = transform.Find("FollowBtn/Title").GetComponent<GUIText>();
		titleTxt.fontSize = Mathf.RoundToInt(titleInset.height);
		titleTxt.pixelOffset = new Vector2(
			followBtnTxr.pixelInset.x + titleInset.x,
			followBtnTxr.pixelInset.y + titleInset.y
		);
		titleTxt = transform.Find("InviteBtn/Title").GetComponent<GUIText>();
		titleTxt.fontSize = Mathf.RoundToInt(titleInset.height);
		titleTxt.pixelOffset = new Vector2(
			inviteBtnTxr.pixelInset.x + titleInset.x,
			inviteBtnTxr.pixelInset.y + titleInset.y
		);
		titleTxt = transform.Find("MoreGameBtn/Title").GetComponent<GUIText>();
		titleTxt.fontSize = Mathf.RoundToInt(titleInset.height);
		titleTxt.pixelOffset = new Vector2(
			moreGmBtnTxr.pixelInset.x + titleInset.x,
			moreGmBtnTxr.pixelInset.y + titleInset.y
		);
		// The balance label sits 47 units right of the shop button's left edge, with its offset at
		// the button's vertical middle.
		addRDBtnTxt.fontSize = h.gridToPixel(13);
		addRDBtnTxt.pixelOffset = new Vector2(
			addRDBtnTxr.pixelInset.x + h.gridToPixel(47),
			addRDBtnTxr.pixelInset.y + addRDBtnTxr.pixelInset.height / 2
		);
		
		// dynamically arrange info popup game object
		GUITexture infoPopupBgTxr = infoPopup.transform.Find("Bg").guiTexture;
		GUIText infoPopupTxt = infoPopup.transform.Find("Text").guiText;
		// The popup background matches the main background's 568x320 units. txtSz is a
		// 320x240-unit area centred on screen, used only to place the close button and the text.
		Vector2 infoPopupSz = new Vector2(h.gridToPixel(568), h.gridToPixel(320));
		Vector2 txtSz = new Vector2(h.gridToPixel(320), h.gridToPixel(240));
		infoPopupBgTxr.pixelInset = new Rect(
			(Screen.width - infoPopupSz.x) / 2, 
			(Screen.height - infoPopupSz.y) / 2,
			infoPopupSz.x,
			infoPopupSz.y
		);
		// The left edge is (W - textWidth - 30)/2, which puts the close button's centre at (W -
		// textWidth)/2, the text area's left edge. The same holds vertically at its top edge, so
		// the button is centred on the area's top-left corner.
		closeInfoBtnTxr.pixelInset = new Rect(
			(Screen.width - txtSz.x - h.gridToPixel(30)) / 2, 
			(Screen.height + txtSz.y - h.gridToPixel(30)) / 2,
			h.gridToPixel(30),
			h.gridToPixel(30)
		);
		infoPopupTxt.fontSize = h.gridToPixel(14);
		// The text offset is at the horizontal screen centre, 20 units below the top of the text
		// area.
		infoPopupTxt.pixelOffset = new Vector2(
			Screen.width / 2,
			(Screen.height + txtSz.y) / 2 - h.gridToPixel(20)
		);
		// The popup text is fixed except for the game version, which is read from Config when the
		// scene loads.
		infoPopupTxt.text = "daldeTro" +
			"\n\n" + "Helicopter Race" +
			"\n" + "v" + Config.Instance.GameVersion +
			"\n\n" + "support@daldetro.example" +
			"\n\n" + "Developer" +
			"\n" + "Jordan Sample" +
			"\n\n" + "3D Designer" +
			"\n" + "Casey Example";
			
		// play sound
		if (!bg1Snd.isPlaying) {
			// The background sound is started only when it is not already playing, so an existing
			// playback is not restarted.
			bg1Snd.Play();
		}
			
		// option texts
		UpdLapBtn(ds.TotLap);
		// UpdSoundBtn also calls MuteAllSound, so loading the screen applies the stored mute
		// state, not just its label.
		UpdSoundBtn(ds.SoundMuted);
		UpdInputBtn(ds.AxisInpSource);
		
		// shop info
		UpdShopInfo();
 
 		// game center login
 		GCenterManager.Instance.Process();
 		
		// keep screen awake
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		// update ad
		GameObject.Find("AdManager").GetComponent<AdManager>().UpdPosForCurrScene();
	}
	
	
	
	// update: handle input
	void Update() {
		// check shop is active
		bool newShopGuiActive = shopGui.View.activeSelf;
		if (shopGuiActive != newShopGuiActive) {
			// Only the open-to-closed change refreshes the balance, so the label picks up any
			// balance change made while the shop was shown.
			if (shopGuiActive && !newShopGuiActive) {
				UpdShopInfo();
			}
			shopGuiActive = newShopGuiActive;
		}
		// While the shop view is shown, pointer state is neither updated nor read here, so no
		// option button can be highlighted or pressed through the shop.
		if (!shopGuiActive) {		
			// update mouse		
			mt.updMouse();
			
			// check input
			TouchPhase touchPhase = mt.GetMouseTouchPhase();
			// The phase is read after updMouse has refreshed this frame's pointer state. On a
			// press, the button under the pointer becomes active, or none if the press missed
			// every button.
			if (touchPhase == TouchPhase.Began) {
				// calculate new active button
				UpdActBtnTxr(CalcNewActBtnTxr());
				
			} else if (touchPhase == TouchPhase.Moved) {
				// Dragging off the highlighted button clears it, so releasing elsewhere does
				// nothing. Sliding back onto the button does not restore the highlight, because
				// only the Began phase picks a button.
				if (actBtnTxr != null) {
					if (!mt.IsMouseTouchOnTexr(actBtnTxr)) {
						// remove highlighted
						UpdActBtnTxr(null);
					}
				}
				
			} else if (touchPhase == TouchPhase.Ended || touchPhase == TouchPhase.Canceled) {
				// do task for active button
				DoTaskForActBtnTxr();
			}
		}
	}


	
	// calculate new active button texture
	private GUITexture CalcNewActBtnTxr() {
		// When the info popup is open, only its close button is hit-tested, so the buttons behind
		// the popup cannot be pressed. Otherwise, the first button in this order that contains the
		// pointer wins.
		GUITexture newActBtnTxr = null;
		if (infoPopup.activeSelf) {
			if (mt.IsMouseTouchOnTexr(closeInfoBtnTxr)) {
				newActBtnTxr = closeInfoBtnTxr;
			}
		} else {
			if (mt.IsMouseTouchOnTexr(backBtnTxr)) {
				newActBtnTxr = backBtnTxr;
			} else if (mt.IsMouseTouchOnTexr(addRDBtnTxr)) {
				newActBtnTxr = addRDBtnTxr;
			} else if (mt.IsMouseTouchOnTexr(lapBtnTxr)) {
				newActBtnTxr = lapBtnTxr;
			} else if (mt.IsMouseTouchOnTexr(soundBtnTxr)) {
				newActBtnTxr = soundBtnTxr;
			} else if (mt.IsMouseTouchOnTexr(inputBtnTxr)) {
				newActBtnTxr = inputBtnTxr;
			} else if (mt.IsMouseTouchOnTexr(infoBtnTxr)) {
				newActBtnTxr = infoBtnTxr;
			} else if (mt.IsMouseTouchOnTexr(likeBtnTxr)) {
				newActBtnTxr = likeBtnTxr;
			} else if (mt.IsMouseTouchOnTexr(followBtnTxr)) {
				newActBtnTxr = followBtnTxr;
			} else if (mt.IsMouseTouchOnTexr(inviteBtnTxr)) {
				newActBtnTxr = inviteBtnTxr;
			} else if (mt.IsMouseTouchOnTexr(moreGmBtnTxr)) {
				newActBtnTxr = moreGmBtnTxr;
			}
		}
		return newActBtnTxr;
	}
	
	
	// update acting button
	private void UpdActBtnTxr(GUITexture newActBtnTxr) {
		// same as before
		if (actBtnTxr == newActBtnTxr) {
			// Returning early when nothing changes skips redundant texture writes, and makes
			// UpdActBtnTxr(null) a no-op when no button is highlighted.
			return;
		}
		
		// remove current acting button
		if (actBtnTxr != null) {
			// The outgoing button gets its normal texture back. Buttons are matched by reference
			// against the cached fields, and any other texture is left as it is.
			if (actBtnTxr == backBtnTxr) {
				actBtnTxr.texture = backBtnTxr2d;
			} else if (actBtnTxr == addRDBtnTxr) {
				actBtnTxr.texture = addRDBtnTxr2d;
			} else if (actBtnTxr == closeInfoBtnTxr) {
				actBtnTxr.texture = closeInfoBtnTxr2d;
			} else if (actBtnTxr == lapBtnTxr || actBtnTxr == soundBtnTxr || actBtnTxr == inputBtnTxr || actBtnTxr == infoBtnTxr || actBtnTxr == likeBtnTxr || actBtnTxr == followBtnTxr || actBtnTxr == inviteBtnTxr || actBtnTxr == moreGmBtnTxr) {
				actBtnTxr.texture = optionBtnBgTxr2d;
			}
		}
		
		// set new acting button
		if (newActBtnTxr != null) {
			// The incoming button gets the highlight texture of its kind, and the field then
			// records it so that release and Moved can find it.
			if (newActBtnTxr == backBtnTxr) {
				newActBtnTxr.texture = backBtnTxr2dAct;
			} else if (newActBtnTxr == addRDBtnTxr) {
				newActBtnTxr.texture = addRDBtnTxr2dAct;
			} else if (newActBtnTxr == closeInfoBtnTxr) {
				newActBtnTxr.texture = closeInfoBtnTxr2dAct;
			} else if (newActBtnTxr == lapBtnTxr || newActBtnTxr == soundBtnTxr || newActBtnTxr == inputBtnTxr || newActBtnTxr == infoBtnTxr || newActBtnTxr == likeBtnTxr || newActBtnTxr == followBtnTxr || newActBtnTxr == inviteBtnTxr || newActBtnTxr == moreGmBtnTxr) {
				newActBtnTxr.texture = optionBtnBgTxr2dAct;
			}
		}

		// record new acting button
		actBtnTxr = newActBtnTxr;
	}


	// do task for acting button
	private void DoTaskForActBtnTxr() {
		// nothing act
		if (actBtnTxr == null) {
			// Reached when a release follows a press that missed every button, or a drag that
			// cleared the highlight.
			return;
		}
		
		if (actBtnTxr == backBtnTxr) {
			PressedBackBtn();
		} else if (actBtnTxr == addRDBtnTxr) {
			PressedAddRDBtn();
		} else if (actBtnTxr == lapBtnTxr) {
			PressedLapBtn();
		} else if (actBtnTxr == soundBtnTxr) {
			PressedSoundBtn();
		} else if (actBtnTxr == inputBtnTxr) {
			PressedInputBtn();
		} else if (actBtnTxr == infoBtnTxr) {
			PressedInfoBtn();
		} else if (actBtnTxr == likeBtnTxr) {
			PressedLikeBtn();
		} else if (actBtnTxr == followBtnTxr) {
			PressedFollowBtn();
		} else if (actBtnTxr == inviteBtnTxr) {
			PressedInviteBtn();
		} else if (actBtnTxr == closeInfoBtnTxr) {
			PressedCloseInfoBtn();
		} else if (actBtnTxr == moreGmBtnTxr) {
			PressedMoreGmBtn();
		}
	}
	
	
	// task for each button
	private void PressedBackBtn() {
		btn1Snd.Play();
		// Unlike the other actions, this does not clear the highlight before handing off to
		// loadScene.
		appSess.loadScene(SceneType.home, null);
	}
	
	private void PressedAddRDBtn() {
		btn1Snd.Play();
		// Once the shop view becomes active, Update stops handling input on this screen until the
		// shop closes.
		shopGui.ShowShop(false);
		UpdActBtnTxr(null);
	}

	private void PressedLapBtn() {
		btn1Snd.Play();
		int lap = ds.TotLap;
		lap++;
		// The lap count cycles from 1 to 4: 4 becomes 5 and wraps to 1, and a stored 0 becomes 1.
		if (lap > 4) {
			lap = 1;
		}
		// The label is updated before the new value is stored.
		UpdLapBtn(lap);
		ds.TotLap = lap;
		UpdActBtnTxr(null);
	}
	
	private void PressedSoundBtn() {
		btn1Snd.Play();
		bool muted = ds.SoundMuted;
		muted = !muted;
		// Flips the stored flag. UpdSoundBtn changes the icon and label and also applies the mute
		// through MuteAllSound.
		UpdSoundBtn(muted);
		ds.SoundMuted = muted;
		UpdActBtnTxr(null);
	}

	private void PressedInputBtn() {
		btn1Snd.Play();
		int axisSrc = (int)ds.AxisInpSource;
		axisSrc++;
		// Cycles the source as an integer from 0 to 3: 3 becomes 4 and wraps to 0, then the value
		// is cast back to the enum.
		if (axisSrc > 3) {
			axisSrc = 0;
		}
		AxisInpSrc newAxisSrc = (AxisInpSrc)axisSrc;
		UpdInputBtn(newAxisSrc);
		ds.AxisInpSource = newAxisSrc;
		UpdActBtnTxr(null);
	}

	private void PressedInfoBtn() {
		btn1Snd.Play();
		infoPopup.SetActive(true);
		UpdActBtnTxr(null);
	}
	
	private void PressedLikeBtn() {
		// The external-page actions open their page without playing the click sound, and clear the
		// highlight after OpenURL returns.
		Application.OpenURL("https://www.facebook.com/daldeTro");
		UpdActBtnTxr(null);
	}

	private void PressedFollowBtn() {
		Application.OpenURL("https://twitter.com/daldeTro");
		UpdActBtnTxr(null);
	}

	private void PressedInviteBtn() {
		// The device id from CalcDeviceId is appended as the value of the final query parameter.
		string url = "http://play.daldetro.example/helicopter-race/invite/?di=" + h.CalcDeviceId();
		Application.OpenURL(url);
		UpdActBtnTxr(null);
	}
	
	private void PressedCloseInfoBtn() {
		btn1Snd.Play();
		infoPopup.SetActive(false);
		UpdActBtnTxr(null);
	}

	private void PressedMoreGmBtn() {
		Application.OpenURL("http://play.daldetro.example/");
		UpdActBtnTxr(null);
	}


	
	// update option texts
	private void UpdLapBtn(int totLap) {
		// 1 gives "1 Lap" and 2 gives "2 Laps". Zero and negative values also get the singular
		// form.
		lapBtnTxt.text = (totLap <= 1) ? totLap + " Lap" : totLap + " Laps";
	}

	private void UpdInputBtn(AxisInpSrc src) {
		string inpTxt;
		if (src == AxisInpSrc.joystick) {
			inpTxt = "Input: Joystick";
		} else if (src == AxisInpSrc.accelerometer) {
			inpTxt = "Input: Accele..";
		} else if (src == AxisInpSrc.keyboard) {
			inpTxt = "Input: Keyboard";
		} else {
			// Any value other than the three named sources, including values beyond them, shows
			// "Auto".
			inpTxt = "Input: Auto";
		}
		inputBtnTxt.text = inpTxt;
	}
	
	private void UpdSoundBtn(bool mute) {
		soundBtnIcnTxr.texture = mute ? soundBtnIcnTxr2dOff : soundBtnIcnTxr2dOn;
		soundBtnTxt.text = mute ? "Sound: Off" : "Sound: On";
		// This mutes or unmutes the sound itself, not just the label, so it must run whenever the
		// flag changes.
		h.MuteAllSound(mute);
	}
	
	
	
	// shop info
	private void UpdShopInfo() {
		// The label is "R$" followed by the balance returned by the store manager.
		addRDBtnTxt.text = "R$" + sm.GetBalanceRD();
	}
}
