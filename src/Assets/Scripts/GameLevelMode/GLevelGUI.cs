/*
 * Runs the in-race GUI: a pause button, an add-boost button, a shared four-button result popup
 * (pause, disqualify, explode, race finish) and, in training levels, a series of one-time tutorial
 * popups. Each frame Update polls touch input, but only while the shop view and any interstitial
 * ad are hidden. A press picks a button through CalcNewActBtnTxr and highlights it with
 * UpdActBtnTxr, and the release runs that button's handler through DoTaskForActBtnTxr. The result
 * popup and the tutorial popup pause the game through separate flags, which UpdGamePaused ORs into
 * env.GamePaused, so closing one leaves the game paused while the other is still open. Tutorial
 * steps are scheduled with Invoke by method name and retry every 0.3 s until no popup, tutorial
 * popup or shop is showing.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Game level mode GUI.
/// </summary>
public class GLevelGUI : MonoBehaviour {

	Helper h;
	MouseTouch mt;
	AppSession appSess;
	DataStorage ds;
	Config conf;
	Environment env;
	StoreManager sm;
	GLevelIndicator glInd;
	GLevelInput glInp;
	AdManager adManager;
	/// <summary>
	/// Container for the add-boost button and its description. UpdAddBoostCont shows it only when
	/// the level's GlgInd exceeds the stored power stage, and CalcNewActBtnTxr ignores the button
	/// while the container is inactive.
	/// </summary>
	GameObject addBoostGObj;
	
	/// <summary>
	/// Cached once in Awake. Update reads its offsets and inputs every frame to trigger and dismiss
	/// tutorial steps, and ContinueRace calls Reconstruct on it.
	/// </summary>
	Helicopter playerHeli;

	// Game objects of popup.
	GameObject popup;
	/// <summary>
	/// Single tutorial popup whose background, arrow, buttons and text OpenTraingPopup repositions
	/// and rewrites for each step.
	/// </summary>
	GameObject traingPopup;
	// Texture of game objects of popup.
	GUITexture popupTxr;
	GUITexture traingPopupBgTxr;
	GUITexture traingPopupIndTxr;
	GUITexture traingPpOkBtnTxr;
	GUITexture traingPpIKnowBtnTxr;
	/// <summary>
	/// The pause button and the add-boost button are the only press targets while no result popup
	/// is open.
	/// </summary>
	GUITexture pauseBtnTxr;
	GUITexture addBoostBtnTxr;
	/// <summary>
	/// Slot buttons of the result popup. Buttons that a popup type does not use are moved to
	/// -100000 rather than disabled.
	/// </summary>
	GUITexture popupBtn1Txr;
	GUITexture popupBtn2Txr;
	GUITexture popupBtn3Txr;
	GUITexture popupBtn4Txr;

	// Text of game objects of popup.
	GUIText addBoostBtnTxt;
	GUIText popupBtn1Txt;
	GUIText popupBtn2Txt;
	GUIText popupBtn3Txt;
	GUIText popupBtn4Txt;
	GUIText popupText1Txt;
	GUIText popupText2Txt;
	GUIText popupText3Txt;
	GUIText traingPopupDescTxt;

	// Sounds
	AudioSource btn1Snd;
	AudioSource bg1Snd;

	// Reference to other guis.
	ShopGUI shopGui;

	// A flag check if shopGui is active.
	bool shopGuiActive;

	// Reference to currently activated button texture.
	GUITexture actBtnTxr;

	// Resouce to textures.
	Texture2D pauseBtnTxr2d;
	/// <summary>
	/// Each pressable button has a normal texture and an "Act" texture. UpdActBtnTxr swaps between
	/// the two so that exactly one pressed button shows the active look.
	/// </summary>
	Texture2D pauseBtnTxr2dAct;
	Texture2D addBoostBtnTxr2d;
	Texture2D addBoostBtnTxr2dAct;
	Texture2D popupBtnBgTxr2d;
	Texture2D popupBtnBgTxr2dAct;

	/// <summary>
	/// Arrow textures for the tutorial indicator, pointing right, left, up and down.
	/// OpenTraingPopup picks the one that points at the control being explained.
	/// </summary>
	Texture2D traingPopupIndTxr2dR;
	Texture2D traingPopupIndTxr2dL;
	Texture2D traingPopupIndTxr2dU;
	Texture2D traingPopupIndTxr2dD;

	// Popup data.
	GlPopupType currPopupType;

	// Traing popup data.
	TraingPopupType currTraingPopupType;

	// Variable for checking paused by each popup.
	bool pausedByPopup;
	/// <summary>
	/// Kept separate from pausedByPopup so that closing one kind of popup does not unpause the game
	/// while the other kind is still open.
	/// </summary>
	bool pausedByTraingPopup;

	// Training popup flags.
	bool isTrainingGl;
	/// <summary>
	/// Each flag is set just before its step's Invoke, so every tutorial step is scheduled at most
	/// once per scene load, whether or not the player sees it immediately.
	/// </summary>
	bool trainHowWorkInved;
	bool trainCalbCyclInpInved;
	bool trainCollInpInved;
	bool trainCyclInpInved;
	bool trainPedlInpInved;
	bool trainVertIndInved;
	bool trainHoriIndInved;

	#region Public methods

	/// <summary>
	/// Read-only view of the open result popup; none means no result popup is showing.
	/// </summary>
	public GlPopupType CurrPopupType {
		get {return currPopupType;}
	}

	#endregion

	#region Builtin Methods
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake () {
	
		// Get reference to other game objects.
		h = Helper.Instance;
		mt = MouseTouch.Instance;
		appSess = AppSession.Instance;
		ds = DataStorage.Instance;
		conf = Config.Instance;
		// GameObject.Find returns null when no object has that name, so a renamed or missing scene
		// object makes the chained GetComponent call throw here in Awake.
		env = GameObject.Find("Environment").GetComponent<Environment>();
		sm = GameObject.Find ("StoreManager").GetComponent<StoreManager>();
		glInd = GameObject.Find("Indicators").GetComponent<GLevelIndicator>();
		glInp = GameObject.Find("Input").GetComponent<GLevelInput>();
		adManager = GameObject.Find("AdManager").GetComponent<AdManager>();

		addBoostGObj = transform.Find("AddBoost").gameObject;
		// Cached once. Everything later in this class assumes the player helicopter exists when
		// the scene wakes.
		playerHeli = h.FindPlayerHelicopter().GetComponent<Helicopter>();

		// Get reference to popup game objects.
		popup = transform.Find("Popup").gameObject;
		traingPopup = transform.Find("TraingPopup").gameObject;

		// Get reference to popup game objects' texture.
		popupTxr = transform.Find("Popup/Bg").GetComponent<GUITexture>();
		traingPopupBgTxr = transform.Find("TraingPopup/Bg").GetComponent<GUITexture>();
		traingPopupIndTxr = transform.Find("TraingPopup/Ind").GetComponent<GUITexture>();
		traingPpOkBtnTxr = transform.Find("TraingPopup/OkBtn").GetComponent<GUITexture>();
		traingPpIKnowBtnTxr = transform.Find("TraingPopup/IKnowBtn").GetComponent<GUITexture>();
		pauseBtnTxr = transform.Find("PauseBtn").GetComponent<GUITexture>();
		// Looked up relative to addBoostGObj, so these paths depend on that container's own child
		// layout rather than on this object's.
		addBoostBtnTxr = addBoostGObj.transform.Find("Btn/Bg").GetComponent<GUITexture>();
		popupBtn1Txr = transform.Find("Popup/Btn1/Bg").GetComponent<GUITexture>();
		popupBtn2Txr = transform.Find("Popup/Btn2/Bg").GetComponent<GUITexture>();
		popupBtn3Txr = transform.Find("Popup/Btn3/Bg").GetComponent<GUITexture>();
		popupBtn4Txr = transform.Find("Popup/Btn4/Bg").GetComponent<GUITexture>();

		// Get reference to popup game objects' Text.
		addBoostBtnTxt = addBoostGObj.transform.Find("Btn/Title").GetComponent<GUIText>();
		popupBtn1Txt = transform.Find("Popup/Btn1/Title").GetComponent<GUIText>();
		popupBtn2Txt = transform.Find("Popup/Btn2/Title").GetComponent<GUIText>();
		popupBtn3Txt = transform.Find("Popup/Btn3/Title").GetComponent<GUIText>();
		popupBtn4Txt = transform.Find("Popup/Btn4/Title").GetComponent<GUIText>();
		popupText1Txt = transform.Find("Popup/Text1").GetComponent<GUIText>();
		popupText2Txt = transform.Find("Popup/Text2").GetComponent<GUIText>();
		popupText3Txt = transform.Find("Popup/Text3").GetComponent<GUIText>();
		traingPopupDescTxt = transform.Find("TraingPopup/Desc").GetComponent<GUIText>();

		// Get reference to sounds.
		btn1Snd = GameObject.Find("UISounds/Btn_1").GetComponent<AudioSource>();
		bg1Snd = GameObject.Find("UISounds/Bg_1").GetComponent<AudioSource>();

		// Get reference to other guis.
		shopGui = GameObject.Find("ShopGUI").GetComponent<ShopGUI>();

		// Set shopGui flag.
		shopGuiActive = false;

		// Set actBtnTxr.
		actBtnTxr = null;
				
		// Set load textures.
		pauseBtnTxr2d = Resources.Load("Buttons/pause") as Texture2D;
		// Resources.Load combined with "as Texture2D" gives null if the asset is missing or is not
		// a texture. A null texture would then make the button blank when UpdActBtnTxr swaps to
		// it.
		pauseBtnTxr2dAct = Resources.Load("Buttons/pause_act") as Texture2D;
		addBoostBtnTxr2d = Resources.Load("Buttons/add_boost_2") as Texture2D;
		addBoostBtnTxr2dAct = Resources.Load("Buttons/add_boost_2_act") as Texture2D;
		popupBtnBgTxr2d = Resources.Load("Buttons/gl_popup_item") as Texture2D;
		popupBtnBgTxr2dAct = Resources.Load("Buttons/gl_popup_item_act") as Texture2D;

		traingPopupIndTxr2dR = Resources.Load("TraingPoppInds/traing_popp_ind_r") as Texture2D;
		traingPopupIndTxr2dL = Resources.Load("TraingPoppInds/traing_popp_ind_l") as Texture2D;
		traingPopupIndTxr2dU = Resources.Load("TraingPoppInds/traing_popp_ind_u") as Texture2D;
		traingPopupIndTxr2dD = Resources.Load("TraingPoppInds/traing_popp_ind_d") as Texture2D;

		// Set popup data.
		currPopupType = GlPopupType.none;

		// Set traing popup data.
		currTraingPopupType = TraingPopupType.none;

		// Set paused flags.
		pausedByPopup = false;
		pausedByTraingPopup = false;

		// Set training flags.
		isTrainingGl = h.IsGlTraining(env.GlConf);
		// Every tutorial step starts unscheduled, because these flags live only as long as this
		// scene instance.
		trainHowWorkInved = false;
		trainCalbCyclInpInved = false;
		trainCollInpInved = false;
		trainCyclInpInved = false;
		trainPedlInpInved = false;
		trainVertIndInved = false;
		trainHoriIndInved = false;
		
		// Initialize GUI object.
		popup.SetActive(false);
		traingPopup.SetActive(false);
		// The inset is 30 grid units square and starts 35 units from the right and top edges,
		// which leaves a 5-unit margin in the top-right corner.
		pauseBtnTxr.pixelInset = new Rect(
			Screen.width - h.gridToPixel(35),
			Screen.height - h.gridToPixel(35),
			h.gridToPixel(30), 
			h.gridToPixel(30));
		// The button is 100 units wide and centred on the grid width. For example, if GridSize.x
		// were 480 the x value would be gridToPixel(190); the button sits 45 units up from the
		// bottom.
		addBoostBtnTxr.pixelInset = new Rect(
			h.gridToPixel((h.GridSize.x - 100) / 2),
			h.gridToPixel(45), 
			h.gridToPixel(100), 
			h.gridToPixel(30));
		addBoostBtnTxr.texture = addBoostBtnTxr2d;
		addBoostBtnTxt.fontSize = h.gridToPixel(14);
		// Places the label at the button's centre. This must come after the inset above is set,
		// because it reads that inset.
		addBoostBtnTxt.pixelOffset = new Vector2(
			addBoostBtnTxr.pixelInset.x + addBoostBtnTxr.pixelInset.width / 2,
			addBoostBtnTxr.pixelInset.y + addBoostBtnTxr.pixelInset.height / 2);
		GUIText desc;
		desc = addBoostGObj.transform.Find("Desc").GetComponent<GUIText>();
		desc.fontSize = h.gridToPixel(16);
		// The description is centred horizontally and sits 23 units above the top edge of the
		// add-boost button.
		desc.pixelOffset = new Vector2(
			Screen.width / 2f,
			addBoostBtnTxr.pixelInset.y + addBoostBtnTxr.pixelInset.height + h.gridToPixel(23));
		desc.text = "Add power boost to your helicopter\nto win this race!";

		traingPopupDescTxt.fontSize = h.gridToPixel(16);

		// Sound objects reset.
		bg1Snd.Stop();
		
		// Update guis contents.
		UpdAddBoostCont();
		GCenterManager.Instance.Process();
		adManager.UpdPosForCurrScene();
		// Prepares an interstitial for OpenPopup's delayed ShowInterstitial. ClosePopup caches
		// again after every popup.
		adManager.CacheInterstitial();
	}

	/// <summary>
	/// Per-frame driver: tracks shop visibility, handles press, move and release on the buttons,
	/// then runs the tutorial trigger and dismiss checks.
	/// </summary>
	void Update () {
		
		// Add this for detecting activating popup of shopGui.
		bool isShopGuiActive = shopGui.View.activeSelf;
		// Edge detection on the shop view. Only the closing transition (true to false) calls
		// UpdShopInfo, which restores the ShowRgi flags that ContinueRace cleared when it opened
		// the shop.
		if (shopGuiActive != isShopGuiActive) {
			if (shopGuiActive == true && isShopGuiActive == false) {
				UpdShopInfo();
			}
			shopGuiActive = isShopGuiActive;
		}
		
		// Codes for handling input from users.
		if (shopGuiActive == false && adManager.IsInterstitialVisible() == false) {

			// Input is not polled at all while the shop or an interstitial is up, so presses in
			// those states never reach this class.
			mt.updMouse();
			TouchPhase mtp = mt.GetMouseTouchPhase();

			// Press selects the button under the touch, moving off it drops the selection, and
			// release fires it. This way a press can be cancelled by sliding away before lifting.
			if (mtp == TouchPhase.Began) {
				UpdActBtnTxr(CalcNewActBtnTxr());

			} else if (mtp == TouchPhase.Moved) {
				if (actBtnTxr != null && !mt.IsMouseTouchOnTexr(actBtnTxr)) {
					UpdActBtnTxr(null);
				}

			} else if (mtp == TouchPhase.Ended || mtp == TouchPhase.Canceled) {
				// actBtnTxr is not cleared here. Handlers that stay in the scene reset the
				// highlight themselves with UpdActBtnTxr(null) where they need to.
				DoTaskForActBtnTxr();
			}

			/* For training gl. */
			if (isTrainingGl) {

				// Check displaying now traing popup.
				if (currPopupType == GlPopupType.none) {

					// Triggers are checked only while no tutorial popup is showing. Several may
					// fire in the same frame, but the Train methods serialise them through
					// IsTraingPopupOpenable.
					if (currTraingPopupType == TraingPopupType.none) {
						
						// The first step is scheduled right after the scene starts and is not tied
						// to any play state.
						if (!trainHowWorkInved) {
							trainHowWorkInved = true;
							Invoke("TrainHowWork", 0.1f);
						}

						// Calibration help waits 3 s after the play state becomes start.
						if (!trainCalbCyclInpInved && env.playState == PlayState.start) {
							trainCalbCyclInpInved = true;
							Invoke("TrainCalbCyclInp", 3);
						}

						if (!trainCollInpInved && env.playState == PlayState.fly) {
							trainCollInpInved = true;
							Invoke("TrainCollInp", 1);
						}
						
						// Fires once the upward offset passes 10% of its maximum. For example,
						// with AwayFromPbUpMax 20 an offset of 2.5 gives 0.125, which triggers it.
						if (!trainCyclInpInved && playerHeli.AwayFromPbUp / playerHeli.AwayFromPbUpMax > 0.1f) {
							trainCyclInpInved = true;
							Invoke("TrainCyclInp", 0.1f);
						}

						// Same upward ratio, but the vertical-indicator step waits for 70% of the
						// maximum.
						if (!trainVertIndInved && playerHeli.AwayFromPbUp / playerHeli.AwayFromPbUpMax > 0.7f) {
							trainVertIndInved = true;
							Invoke("TrainVertInd", 0.1f);
						}

						if (!trainHoriIndInved) {
							// A positive offset is measured against the right maximum and a
							// negative one against the left maximum. For example, AwayFromPbRight
							// -15 with AwayFromPbLeftMax 20 gives 15/20 = 0.75, which exceeds 0.7
							// and triggers the step.
							if (
								playerHeli.AwayFromPbRight >= 0 && playerHeli.AwayFromPbRight / playerHeli.AwayFromPbRightMax > 0.7f
								|| playerHeli.AwayFromPbRight < 0 && -playerHeli.AwayFromPbRight / playerHeli.AwayFromPbLeftMax > 0.7f
								) {
								trainHoriIndInved = true;
								Invoke("TrainHoriInd", 0.1f);
							}
						}
					}

					// Dismiss checks run every frame for whichever tutorial popup is open. Each
					// one calls Resume with traing_popup, which clears that pause flag and hides
					// the popup.
					if (currTraingPopupType == TraingPopupType.how_work && mtp == TouchPhase.Began) {
						if (mt.IsMouseTouchOnTexr(traingPpIKnowBtnTxr)) {
							Resume(GlPauseCallerType.traing_popup);
						} else if (mt.IsMouseTouchOnTexr(traingPpOkBtnTxr)) {
							// Opens an external help page and leaves the tutorial popup open; only
							// the IKnow button dismisses this step.
							Application.OpenURL("http://help.example/how-helicopters-work/");
						}
					}

					if (currTraingPopupType == TraingPopupType.calb_cycl_inp && mtp == TouchPhase.Began) {
						// This step has no OK button. Tapping inside the cyclic input area both
						// dismisses it and serves as the calibration tap it asks for.
						if (mt.IsMouseTouchInRect(glInp.CyclicInpRect)) {
							Resume(GlPauseCallerType.traing_popup);
						}
					}

					// Dismissed as soon as collective input exceeds 0.1, with no tap needed.
					if (currTraingPopupType == TraingPopupType.coll_inp && playerHeli.inpCollective > 0.1f) {
						Resume(GlPauseCallerType.traing_popup);
					}

					if (currTraingPopupType == TraingPopupType.cycl_inp) {
						// Dismissed when either cyclic axis exceeds 0.4 in magnitude. The pedal
						// step is scheduled only from here, 5 s later, so it never appears unless
						// this step was completed.
						if (Mathf.Abs(playerHeli.inpCyclicFord) > 0.4f || Mathf.Abs(playerHeli.inpCyclicRigt) > 0.4f) {
							Resume(GlPauseCallerType.traing_popup);
							if (!trainPedlInpInved) {
								trainPedlInpInved = true;
								Invoke("TrainPedlInp", 5);
							}
						}
					}

					if (currTraingPopupType == TraingPopupType.pedl_inp) {
						// Either the OK button or any pedal input above 0.1 in magnitude dismisses
						// the pedal step.
						if (
							(mtp == TouchPhase.Began && mt.IsMouseTouchOnTexr(traingPpOkBtnTxr))
							|| Mathf.Abs(playerHeli.inpPedal) > 0.1f
							) {
							Resume(GlPauseCallerType.traing_popup);
						}
					}

					// The two indicator steps close only through their OK button.
					if (currTraingPopupType == TraingPopupType.vert_ind && mtp == TouchPhase.Began) {
						if (mt.IsMouseTouchOnTexr(traingPpOkBtnTxr)) {
							Resume(GlPauseCallerType.traing_popup);
						}
					}

					if (currTraingPopupType == TraingPopupType.hori_ind && mtp == TouchPhase.Began) {
						if (mt.IsMouseTouchOnTexr(traingPpOkBtnTxr)) {
							Resume(GlPauseCallerType.traing_popup);
						}
					}

				}
			}
		}
	}

	#endregion
	
	#region Core Methods

	/// <summary>
	/// Opens the popup.
	/// </summary>
	/// <param name="type">Type.</param>
	public void OpenPopup(GlPopupType type) {

		// Update popup buttons if need.
		if (type == GlPopupType.pause || type == GlPopupType.disqualify 
			|| type == GlPopupType.explode || type == GlPopupType.race_finish) {

			// numBtn counts layout slots, not buttons. The slots are text1, text2 or btn1, btn2,
			// btn3, and btn4 or text3, because each pair shares one slot and only one member of
			// the pair is shown. The fifth slot is kept only when a next level exists.
			int numBtn = 4;
			bool playNext = false;
			GLevelConf nextGlConf = null;

			// Check existing next race.
			if (type == GlPopupType.race_finish) {
				nextGlConf = h.GetNextGl(env.GlConf);
				if (nextGlConf != null) {
					numBtn = 5;
					playNext = true;
				}
			}

			// Set popup info.
			float popupYOffset = 0f;
			// The popup height is numBtn slot heights plus (numBtn - 1) gaps. In grid units that
			// is 4·40 + 3·7 = 181 for four slots and 5·40 + 4·7 = 228 for five, before conversion.
			Vector2 btnSize = new Vector2(h.gridToPixel(170), h.gridToPixel(40));
			Vector2 btnGap = new Vector2(0, h.gridToPixel(7));
			Vector2 popupSize = new Vector2(
				h.gridToPixel(210), 
				numBtn * btnSize.y + (numBtn - 1) * btnGap.y
				);
			// The background adds 15 units of padding on every side of the slot stack.
			Vector2 itemSize = new Vector2(
				popupSize.x + 2 * h.gridToPixel(15), 
				popupSize.y + 2 * h.gridToPixel(15));
			float btnXPos = (Screen.width - btnSize.x) / 2;
			// Starts at the bottom edge of the top slot of a vertically centred stack. From here
			// each row is placed lower by subtracting from btnYPos.
			float btnYPos = (Screen.height + popupSize.y) / 2 - btnSize.y + popupYOffset;
			// x and y are half a slot, used as the offset that centres a label inside its slot;
			// the height doubles as the font size for every popup label.
			Rect textIniRect = new Rect(btnSize.x / 2, btnSize.y / 2, btnSize.x, h.gridToPixel(18));

			// Reset popup base.
			popupTxr.pixelInset = new Rect(
				(Screen.width - itemSize.x) / 2, 
				(Screen.height - itemSize.y) / 2 + popupYOffset,
				itemSize.x, 
				itemSize.y);

			// Set text1 and change btnYpos.
			popupText1Txt.pixelOffset = new Vector2(
				Screen.width / 2f,
				btnYPos + textIniRect.y);
			popupText1Txt.fontSize = Mathf.RoundToInt(textIniRect.height);
			// Moves down one full slot with no gap, so text2 lands just above btn1. The gap
			// subtraction that follows puts btn1 in the same slot position text2 uses.
			btnYPos -= btnSize.y;

			// Set text2 and change btnYpos.
			popupText2Txt.pixelOffset = new Vector2(
				Screen.width / 2f,
				btnYPos + textIniRect.y
				);
			popupText2Txt.fontSize = Mathf.RoundToInt(textIniRect.height);
			// After this, btn1 occupies text2's slot; the branch at the type check below decides
			// which of the two stays on screen.
			btnYPos -= btnGap.y;

			// Set all button base. Update ypos.
			popupBtn1Txr.pixelInset = new Rect(btnXPos, btnYPos, btnSize.x, btnSize.y);
			btnYPos -= btnSize.y + btnGap.y;
			popupBtn2Txr.pixelInset = new Rect(btnXPos, btnYPos, btnSize.x, btnSize.y);
			btnYPos -= btnSize.y + btnGap.y;
			popupBtn3Txr.pixelInset = new Rect(btnXPos, btnYPos, btnSize.x, btnSize.y);
			btnYPos -= btnSize.y + btnGap.y;
			popupBtn4Txr.pixelInset = new Rect(btnXPos, btnYPos, btnSize.x, btnSize.y);
			
			// Set text3.
			popupText3Txt.pixelOffset = new Vector2(
				Screen.width / 2f,
				btnYPos + textIniRect.y
				);
			popupText3Txt.fontSize = Mathf.RoundToInt(textIniRect.height);
			
			// Set all button Text.
			popupBtn1Txt.pixelOffset = new Vector2(
				popupBtn1Txr.pixelInset.x + textIniRect.x,
				popupBtn1Txr.pixelInset.y + textIniRect.y
				);
			popupBtn1Txt.fontSize = Mathf.RoundToInt(textIniRect.height);
			popupBtn2Txt.pixelOffset = new Vector2(
				popupBtn2Txr.pixelInset.x + textIniRect.x,
				popupBtn2Txr.pixelInset.y + textIniRect.y
				);
			popupBtn2Txt.fontSize = Mathf.RoundToInt(textIniRect.height);
			popupBtn3Txt.pixelOffset = new Vector2(
				popupBtn3Txr.pixelInset.x + textIniRect.x,
				popupBtn3Txr.pixelInset.y + textIniRect.y
				);
			popupBtn3Txt.fontSize = Mathf.RoundToInt(textIniRect.height);
			popupBtn4Txt.pixelOffset = new Vector2(
				popupBtn4Txr.pixelInset.x + textIniRect.x,
				popupBtn4Txr.pixelInset.y + textIniRect.y
				);
			popupBtn4Txt.fontSize = Mathf.RoundToInt(textIniRect.height);

			// Set text.
			if (type == GlPopupType.pause) {
				popupText1Txt.text = "Paused";
				popupBtn1Txt.text = "Resume";
			} else if (type == GlPopupType.disqualify) {
				popupText1Txt.text = "Helicopter out of Range";
				popupBtn1Txt.text = "Continue (R$99)";
			} else if (type == GlPopupType.explode) {
				popupText1Txt.text = "Helicopter Destroyed";
				popupBtn1Txt.text = "Continue (R$99)";
			} else if (type == GlPopupType.race_finish) {
				// Set later.
			}
			popupBtn3Txt.text = "Quit Race";
			
			// Non-finish popups show btn1 (Resume or Continue) and hide text2. The race-finish
			// popup hides btn1 and shows text2, whose reward text FinishRace set before calling
			// here.
			if (type != GlPopupType.race_finish) {
				popupText2Txt.pixelOffset = new Vector2(-100000f, -100000f);
				popupBtn2Txt.text = "Restart";
			} else {
				popupBtn1Txr.pixelInset = new Rect(-100000f, -100000f, btnSize.x, btnSize.y);
				popupBtn1Txt.pixelOffset = new Vector2(-100000f, -100000f);
				popupBtn2Txt.text = "Play Again";
			}

			// With a next level available, IsPlayableGl decides between showing the Play Next
			// button and showing the unlock hint in the same slot.
			if (playNext) {
				if (h.IsPlayableGl(nextGlConf) == true) {
					popupText3Txt.pixelOffset = new Vector2(-100000f, -100000f);
					popupBtn4Txt.text = "Play Next";
				} else {
					popupBtn4Txr.pixelInset = new Rect(-100000f, -100000f, btnSize.x, btnSize.y);
					popupBtn4Txt.pixelOffset = new Vector2(-100000f, -100000f);
					popupText3Txt.text = "Place below 6th \nto unlock next route";
				}
			} else {
				// No next level: btn4 and text3 both leave the screen, matching the four-slot
				// height computed above.
				popupBtn4Txr.pixelInset = new Rect(-100000f, -100000f, btnSize.x, btnSize.y);
				popupBtn4Txt.pixelOffset = new Vector2(-100000f, -100000f);
				popupText3Txt.pixelOffset = new Vector2(-100000f, -100000f);
			}

			// Show interstitial ad later than pop up.
			adManager.ShowInterstitial(1f);
		}
		// A button pressed before the popup does nothing.
		UpdActBtnTxr(null);
		// Show popup.
		popup.SetActive(true);

		// Change flag.
		currPopupType = type;
	}
	
	/// <summary>
	/// Closes the popup.
	/// </summary>
	void ClosePopup() {
		// Resetting the type returns CalcNewActBtnTxr to the pause and add-boost buttons, and a
		// fresh interstitial is cached for the next popup.
		popup.SetActive(false);
		currPopupType = GlPopupType.none;
		adManager.CacheInterstitial();
	}

	/// <summary>
	/// Opens the traing popup.
	/// </summary>
	void OpenTraingPopup(TraingPopupType type) {

		// OK button size shared by every tutorial step that lays out an OK button.
		Vector2 traingPopupBtnSize = new Vector2(h.gridToPixel(43), h.gridToPixel(30));

		// The IKnow button belongs only to the how_work step; the how_work branch enables it again
		// below.
		if (type != TraingPopupType.how_work) {
			traingPpIKnowBtnTxr.enabled = false;
		}

		/* Set popup text and position. */
		if (type == TraingPopupType.how_work) {

			Vector2 traingPopupIndSize = new Vector2(h.gridToPixel(50), h.gridToPixel(25));
			Vector2 traingPopupBgSize = new Vector2(h.gridToPixel(280), h.gridToPixel(140));
			Vector2 traingPopupIKnowBtnSize = new Vector2(h.gridToPixel(75), h.gridToPixel(30));

			// how_work has no arrow, so the indicator is parked entirely off-screen at minus one
			// screen size.
			traingPopupIndTxr.pixelInset = new Rect(-Screen.width, -Screen.height, traingPopupIndSize.x, traingPopupIndSize.y);
			traingPopupBgTxr.pixelInset = new Rect(
				(Screen.width - traingPopupBgSize.x) / 2 - h.gridToPixel(15), 
				(Screen.height - traingPopupBgSize.y) / 2, 
				traingPopupBgSize.x, 
				traingPopupBgSize.y);
			// OK sits left of the background's centre line and IKnow sits right of it, each 15
			// units from the centre, both 20 units above the background's bottom.
			traingPpOkBtnTxr.pixelInset = new Rect(
				traingPopupBgTxr.pixelInset.x + traingPopupBgTxr.pixelInset.width / 2 - h.gridToPixel(15) - traingPopupBtnSize.x, 
				traingPopupBgTxr.pixelInset.y + h.gridToPixel(20), 
				traingPopupBtnSize.x, 
				traingPopupBtnSize.y);
			traingPpIKnowBtnTxr.pixelInset = new Rect(
				traingPopupBgTxr.pixelInset.x + traingPopupBgTxr.pixelInset.width / 2 + h.gridToPixel(15), 
				traingPpOkBtnTxr.pixelInset.y, 
				traingPopupIKnowBtnSize.x, 
				traingPopupIKnowBtnSize.y);
			// The text is centred vertically between the background's top and the buttons' top.
			// For example, a background at y 100 with height 140 and OK at y 120 with height 30
			// give (240 + 150) / 2 = 195.
			traingPopupDescTxt.pixelOffset = new Vector2(
				traingPopupBgTxr.pixelInset.x + traingPopupBgTxr.pixelInset.width / 2,
				(traingPopupBgTxr.pixelInset.y + traingPopupBgTxr.pixelInset.height + traingPpOkBtnTxr.pixelInset.y + traingPpOkBtnTxr.pixelInset.height) / 2);  // Center.
			traingPopupDescTxt.text = "We strongly suggest to know\nthe basics of how helicopters work.";

			traingPpOkBtnTxr.enabled = true;
			traingPpIKnowBtnTxr.enabled = true;

		} else if (type == TraingPopupType.calb_cycl_inp) {

			Vector2 traingPopupIndSize = new Vector2(h.gridToPixel(50), h.gridToPixel(25));
			Vector2 traingPopupBgSize = new Vector2(h.gridToPixel(220), h.gridToPixel(130));

			// A right-pointing arrow sits 3 units left of the cyclic area and is vertically
			// centred on it. The background lies to the arrow's left, with its vertical middle at
			// the arrow's bottom edge.
			traingPopupIndTxr.texture = traingPopupIndTxr2dR;
			traingPopupIndTxr.pixelInset = new Rect(
				glInp.CyclicInpRect.x - h.gridToPixel(3) - traingPopupIndSize.x, 
				glInp.CyclicInpRect.y + (glInp.CyclicInpRect.height - traingPopupIndSize.y) / 2, 
				traingPopupIndSize.x, traingPopupIndSize.y);
			traingPopupBgTxr.pixelInset = new Rect(
				traingPopupIndTxr.pixelInset.x - traingPopupBgSize.x,
				traingPopupIndTxr.pixelInset.y - traingPopupBgSize.y / 2, 
				traingPopupBgSize.x, traingPopupBgSize.y);
			traingPopupDescTxt.pixelOffset = new Vector2(
				traingPopupBgTxr.pixelInset.x + traingPopupBgTxr.pixelInset.width / 2,
				traingPopupBgTxr.pixelInset.y + traingPopupBgTxr.pixelInset.height / 2);  // Center.
			traingPopupDescTxt.text = "Place your device\nto a comfortable position\nand tap this to calibrate\nthe cyclic input of\nyour helicopter.";

			traingPpOkBtnTxr.enabled = false;

		} else if (type == TraingPopupType.coll_inp) {

			Vector2 traingPopupIndSize = new Vector2(h.gridToPixel(50), h.gridToPixel(25));
			Vector2 traingPopupBgSize = new Vector2(h.gridToPixel(280), h.gridToPixel(210));

			// A left-pointing arrow sits 3 units right of the collective indicator, at height 5.
			// The background starts at the arrow's right end and shares its bottom edge.
			traingPopupIndTxr.texture = traingPopupIndTxr2dL;
			traingPopupIndTxr.pixelInset = new Rect(
				glInp.CollInpIndTexr.pixelInset.x + glInp.CollInpIndTexr.pixelInset.width + h.gridToPixel(3), 
				h.gridToPixel(5),
				traingPopupIndSize.x, traingPopupIndSize.y);
			traingPopupBgTxr.pixelInset = new Rect(
				traingPopupIndTxr.pixelInset.x + traingPopupIndSize.x,
				traingPopupIndTxr.pixelInset.y, 
				traingPopupBgSize.x, traingPopupBgSize.y);
			traingPopupDescTxt.pixelOffset = new Vector2(
				traingPopupBgTxr.pixelInset.x + traingPopupBgTxr.pixelInset.width / 2,
				traingPopupBgTxr.pixelInset.y + traingPopupBgTxr.pixelInset.height / 2);  // Center.
			traingPopupDescTxt.text = 
				"Slide this up to give collective input\nto your helicopter. Or double tap this\nto learn.\n" + 
					"\n" + 
					"Collective input provides force to\nmove your helicopter to up or\nany other direction depending on\nhow your helicopter's main rotor\nis oriented.";

			traingPpOkBtnTxr.enabled = false;
			
		} else if (type == TraingPopupType.cycl_inp) {

			Vector2 traingPopupIndSize = new Vector2(h.gridToPixel(50), h.gridToPixel(25));
			Vector2 traingPopupBgSize = new Vector2(h.gridToPixel(280), h.gridToPixel(160));

			// No arrow for this step. The background sits 30 units left of the cyclic area with
			// its top aligned to that area's top.
			traingPopupIndTxr.pixelInset = new Rect(-Screen.width, -Screen.height, traingPopupIndSize.x, traingPopupIndSize.y);
			traingPopupBgTxr.pixelInset = new Rect(
				glInp.CyclicInpRect.x - h.gridToPixel(30) - traingPopupBgSize.x, 
				glInp.CyclicInpRect.y + glInp.CyclicInpRect.height - traingPopupBgSize.y,
				traingPopupBgSize.x, traingPopupBgSize.y);
			traingPopupDescTxt.pixelOffset = new Vector2(
				traingPopupBgTxr.pixelInset.x + traingPopupBgTxr.pixelInset.width / 2,
				traingPopupBgTxr.pixelInset.y + traingPopupBgTxr.pixelInset.height / 2);  // Center.
			traingPopupDescTxt.text = "Tilt your device/joystick to give\ncyclic input to your helicopter.\n\n" + 
				"Cyclic input changes the direction\nof acting force on main rotor\nso that the helicopter can be\ntilted or moved forword.";

			traingPpOkBtnTxr.enabled = false;

		} else if (type == TraingPopupType.pedl_inp) {

			// A downward arrow, 25 by 50, is centred 2 units above the pedal scale. The background
			// sits above the arrow, and its right edge extends 20 units past the arrow's right
			// edge.
			Vector2 traingPopupIndSize = new Vector2(h.gridToPixel(25), h.gridToPixel(50));
			Vector2 traingPopupBgSize = new Vector2(h.gridToPixel(280), h.gridToPixel(180));

			traingPopupIndTxr.texture = traingPopupIndTxr2dD;
			traingPopupIndTxr.pixelInset = new Rect(
				glInp.PedlInpScaleTexr.pixelInset.x + (glInp.PedlInpScaleTexr.pixelInset.width - traingPopupIndSize.x) / 2, 
				glInp.PedlInpScaleTexr.pixelInset.y + glInp.PedlInpScaleTexr.pixelInset.height + h.gridToPixel(2),
				traingPopupIndSize.x, traingPopupIndSize.y);
			traingPopupBgTxr.pixelInset = new Rect(
				traingPopupIndTxr.pixelInset.x + traingPopupIndTxr.pixelInset.width - traingPopupBgSize.x + h.gridToPixel(20),
				traingPopupIndTxr.pixelInset.y + traingPopupIndTxr.pixelInset.height, 
				traingPopupBgSize.x, traingPopupBgSize.y);
			// The OK button is centred horizontally, 20 units above the background's bottom; the
			// text is then centred between its top and the background's top.
			traingPpOkBtnTxr.pixelInset = new Rect(
				traingPopupBgTxr.pixelInset.x + (traingPopupBgTxr.pixelInset.width - traingPopupBtnSize.x) / 2,
				traingPopupBgTxr.pixelInset.y + h.gridToPixel(20), 
				traingPopupBtnSize.x, 
				traingPopupBtnSize.y);
			traingPopupDescTxt.pixelOffset = new Vector2(
				traingPopupBgTxr.pixelInset.x + traingPopupBgTxr.pixelInset.width / 2,
				(traingPopupBgTxr.pixelInset.y + traingPopupBgTxr.pixelInset.height + traingPpOkBtnTxr.pixelInset.y + traingPpOkBtnTxr.pixelInset.height) / 2);
			traingPopupDescTxt.text = "You can slide this to give\npedal input to your helicopter.\n\n" + 
				"Pedal input can be used to turn\nhelicopter left or right.";

			traingPpOkBtnTxr.enabled = true;

		} else if (type == TraingPopupType.vert_ind) {
			
			Vector2 traingPopupIndSize = new Vector2(h.gridToPixel(50), h.gridToPixel(25));
			Vector2 traingPopupBgSize = new Vector2(h.gridToPixel(250), h.gridToPixel(170));

			// A left-pointing arrow sits just right of the vertical offset scale. The background
			// to its right has its vertical middle at the arrow's bottom edge.
			traingPopupIndTxr.texture = traingPopupIndTxr2dL;
			traingPopupIndTxr.pixelInset = new Rect(
				glInd.VertAwayScaleTexr.pixelInset.x + glInd.VertAwayScaleTexr.pixelInset.width + h.gridToPixel(3), 
				glInd.VertAwayScaleTexr.pixelInset.y + (glInd.VertAwayScaleTexr.pixelInset.height - traingPopupIndSize.y) / 2,
				traingPopupIndSize.x, traingPopupIndSize.y);
			traingPopupBgTxr.pixelInset = new Rect(
				traingPopupIndTxr.pixelInset.x + traingPopupIndTxr.pixelInset.width,
				traingPopupIndTxr.pixelInset.y - traingPopupBgSize.y / 2, 
				traingPopupBgSize.x, traingPopupBgSize.y);
			traingPpOkBtnTxr.pixelInset = new Rect(
				traingPopupBgTxr.pixelInset.x + (traingPopupBgTxr.pixelInset.width - traingPopupBtnSize.x) / 2,
				traingPopupBgTxr.pixelInset.y + h.gridToPixel(20), 
				traingPopupBtnSize.x, 
				traingPopupBtnSize.y);
			traingPopupDescTxt.pixelOffset = new Vector2(
				traingPopupBgTxr.pixelInset.x + traingPopupBgTxr.pixelInset.width / 2,
				(traingPopupBgTxr.pixelInset.y + traingPopupBgTxr.pixelInset.height + traingPpOkBtnTxr.pixelInset.y + traingPpOkBtnTxr.pixelInset.height) / 2);  // Center.
			traingPopupDescTxt.text = "This indicates how far\n" + 
				"vertical away you are from\n" + 
					"center position on the path.\n" + 
					"Keep helicopter on your way.";
			
			traingPpOkBtnTxr.enabled = true;

		} else if (type == TraingPopupType.hori_ind) {
			
			Vector2 traingPopupIndSize = new Vector2(h.gridToPixel(25), h.gridToPixel(50));
			Vector2 traingPopupBgSize = new Vector2(h.gridToPixel(250), h.gridToPixel(170));

			// An upward arrow hangs 3 units below the horizontal offset scale. The background
			// below it is centred horizontally on the arrow's left edge.
			traingPopupIndTxr.texture = traingPopupIndTxr2dU;
			traingPopupIndTxr.pixelInset = new Rect(
				glInd.HoriAwayScaleTexr.pixelInset.x + (glInd.HoriAwayScaleTexr.pixelInset.width - traingPopupIndSize.x) / 2, 
				glInd.HoriAwayScaleTexr.pixelInset.y - traingPopupIndSize.y - h.gridToPixel(3),
				traingPopupIndSize.x, traingPopupIndSize.y);
			traingPopupBgTxr.pixelInset = new Rect(
				traingPopupIndTxr.pixelInset.x - traingPopupBgSize.x / 2,
				traingPopupIndTxr.pixelInset.y - traingPopupBgSize.y, 
				traingPopupBgSize.x, traingPopupBgSize.y);
			traingPpOkBtnTxr.pixelInset = new Rect(
				traingPopupBgTxr.pixelInset.x + (traingPopupBgTxr.pixelInset.width - traingPopupBtnSize.x) / 2,
				traingPopupBgTxr.pixelInset.y + h.gridToPixel(20), 
				traingPopupBtnSize.x, 
				traingPopupBtnSize.y);
			traingPopupDescTxt.pixelOffset = new Vector2(
				traingPopupBgTxr.pixelInset.x + traingPopupBgTxr.pixelInset.width / 2,
				(traingPopupBgTxr.pixelInset.y + traingPopupBgTxr.pixelInset.height + traingPpOkBtnTxr.pixelInset.y + traingPpOkBtnTxr.pixelInset.height) / 2);  // Center.
			traingPopupDescTxt.text = "This indicates how far\n" + 
				"horizontal away you are from\n" + 
					"center position on the path.\n" + 
					"Keep helicopter on your way.";

			traingPpOkBtnTxr.enabled = true;

		} else {

			// Any other type, including none, still activates the popup, with empty text and no OK
			// button.
			traingPpOkBtnTxr.enabled = false;
			traingPopupDescTxt.text = string.Empty;
		}
		
		// Show popup.
		traingPopup.SetActive(true);

		// Change flag.
		currTraingPopupType = type;
	}

	/// <summary>
	/// Closes the traing popup.
	/// </summary>
	void CloseTraingPopup() {
		traingPopup.SetActive(false);
		currTraingPopupType = TraingPopupType.none;
	}

	/// <summary>
	/// Stores currently pressed action button texture.
	/// </summary>
	GUITexture CalcNewActBtnTxr() {

		// Hit testing follows priority order and returns null when nothing is hit, which leaves no
		// button highlighted. While a result popup is open, only its four slot buttons are
		// candidates.
		GUITexture newActBtnTxr = null;

		if (currPopupType == GlPopupType.none) {
			if (mt.IsMouseTouchOnTexr(pauseBtnTxr)) {
				newActBtnTxr = pauseBtnTxr;
			
			} else if(addBoostGObj.activeSelf && mt.IsMouseTouchOnTexr(addBoostBtnTxr)) {
				newActBtnTxr = addBoostBtnTxr;
			}

		} else {
			if (mt.IsMouseTouchOnTexr(popupBtn1Txr)) {
				newActBtnTxr = popupBtn1Txr;
			} else if (mt.IsMouseTouchOnTexr(popupBtn2Txr)) {
				newActBtnTxr = popupBtn2Txr;
			} else if (mt.IsMouseTouchOnTexr(popupBtn3Txr)) {
				newActBtnTxr = popupBtn3Txr;
			} else if (mt.IsMouseTouchOnTexr(popupBtn4Txr)) {
				newActBtnTxr = popupBtn4Txr;
			}
		}

		return newActBtnTxr;
	}

	/// <summary>
	/// Updates the texture of actBtnTxr.
	/// </summary>
	/// <param name="newActBtnTxr">New act button texture.</param>
	void UpdActBtnTxr(GUITexture newActBtnTxr) {

		// Check reassigning same actBtnTxr.
		if (actBtnTxr == newActBtnTxr) {
			// Reassigning the same button returns early, which keeps the active texture from being
			// reset and reapplied.
			return;
		}

		// Reset texture of current actBtnTxr
		if (actBtnTxr != null) {
			
			// Restores the previous button's normal texture before highlighting the new one.
			// Passing null therefore only clears the highlight.
			if (actBtnTxr == pauseBtnTxr) {
				actBtnTxr.texture = pauseBtnTxr2d;
				
			} else if (actBtnTxr == addBoostBtnTxr) {
				actBtnTxr.texture = addBoostBtnTxr2d;
				
			} else if (
				actBtnTxr == popupBtn1Txr 
				|| actBtnTxr == popupBtn2Txr 
				|| actBtnTxr == popupBtn3Txr 
				|| actBtnTxr == popupBtn4Txr) {
				actBtnTxr.texture = popupBtnBgTxr2d;
			}
		}

		// Assign new actBtnTxr.
		if (newActBtnTxr != null) {
			
			if (newActBtnTxr == pauseBtnTxr) {
				newActBtnTxr.texture = pauseBtnTxr2dAct;
			
			} else if (newActBtnTxr == addBoostBtnTxr) {
				newActBtnTxr.texture = addBoostBtnTxr2dAct;
			
			} else if (
				newActBtnTxr == popupBtn1Txr 
				|| newActBtnTxr == popupBtn2Txr 
				|| newActBtnTxr == popupBtn3Txr 
				|| newActBtnTxr == popupBtn4Txr) {
				newActBtnTxr.texture = popupBtnBgTxr2dAct;
			}
		}

		// Store actBtnTxr.
		actBtnTxr = newActBtnTxr;
	}

	/// <summary>
	/// Do task according to click.
	/// </summary>
	void DoTaskForActBtnTxr() {

		// A release with no selected button, for example after sliding off, does nothing.
		if (actBtnTxr == null) {
			return;
		}

		// Click corresponding button.
		if (actBtnTxr == pauseBtnTxr) {
			PressedPauseBtn();
			
		} else if (actBtnTxr == addBoostBtnTxr) {
			PressedAddBoostBtn();
			
		} else if (actBtnTxr == popupBtn1Txr) {
			PressedPopupBtn1();
			
		} else if (actBtnTxr == popupBtn2Txr) {
			PressedPopupBtn2();
			
		} else if (actBtnTxr == popupBtn3Txr) {
			PressedPopupBtn3();
			
		} else if (actBtnTxr == popupBtn4Txr) {
			PressedPopupBtn4();
		}
	}

	/// <summary>
	/// Pressed the pauses button.
	/// </summary>
	void PressedPauseBtn() {
		
		// Play sound
		btn1Snd.Play();
		
		// Do pause game.
		Pause(GlPauseCallerType.popup);
		// Pause is set before the popup opens. OpenPopup already clears the highlight, so the next
		// call has nothing left to reset.
		OpenPopup(GlPopupType.pause);
		
		// Update to normal texture.
		UpdActBtnTxr(null);
	}

	/// <summary>
	/// Pressed the add boost button.
	/// </summary>
	void PressedAddBoostBtn() {

		// Play sound
		btn1Snd.Play();

		// Switch to home scene.
		appSess.loadScene(SceneType.home, null);
	}

	/// <summary>
	/// Pressed the popup button1.
	/// </summary>
	void PressedPopupBtn1() {
		
		// Play sound
		btn1Snd.Play();
		
		// Do task based on popup type.
		if (currPopupType == GlPopupType.pause) {
			// On the pause popup, button 1 unpauses and closes it. On disqualify or explode it
			// tries to buy a continue; on race finish the button is off-screen and ignored.
			Resume(GlPauseCallerType.popup);
			UpdActBtnTxr(null);

		} else if (currPopupType == GlPopupType.disqualify || currPopupType == GlPopupType.explode) {
			ContinueRace();
			UpdActBtnTxr(null);
		}
	}

	/// <summary>
	/// Pressed the popup button2.
	/// </summary>
	void PressedPopupBtn2() {

		// Play sound
		btn1Snd.Play();

		// Do task based on popup type.
		if (currPopupType == GlPopupType.pause 
			|| currPopupType == GlPopupType.disqualify 
			|| currPopupType == GlPopupType.explode
			|| currPopupType == GlPopupType.race_finish) {
			// Button 2 reloads the current scene for every popup type it handles.
			Restart();
		}
	}

	/// <summary>
	/// Pressed the popup button3.
	/// </summary>
	void PressedPopupBtn3() {
		
		// Play sound
		btn1Snd.Play();
		
		// Do task based on popup type.
		if (currPopupType == GlPopupType.pause 
			|| currPopupType == GlPopupType.disqualify 
			|| currPopupType == GlPopupType.explode
			|| currPopupType == GlPopupType.race_finish) {
			// Button 3 leaves to the level list for every popup type it handles.
			QuitRace();
		}
	}

	/// <summary>
	/// Pressed the popup button4.
	/// </summary>
	void PressedPopupBtn4() {
		
		// Play sound
		btn1Snd.Play();
		
		// Do task based on popup type.
		if (currPopupType == GlPopupType.race_finish) {
			// Only the race-finish popup uses button 4, and there it shows only when the next
			// level exists and is playable.
			LoadNextRace();
		}
	}

	/// <summary>
	/// Pause specified caller popup or traing popup.
	/// </summary>
	void Pause(GlPauseCallerType caller) {
		// Sets only the flag for its caller and recomputes the paused state; opening the popup is
		// left to the caller.
		if (caller == GlPauseCallerType.popup) {
			pausedByPopup = true;
		} else if (caller == GlPauseCallerType.traing_popup) {
			pausedByTraingPopup = true;
		}

		UpdGamePaused();
	}

	/// <summary>
	/// Resume specified caller popup or traing popup.
	/// </summary>
	void Resume(GlPauseCallerType caller) {
		// Clears the caller's flag and hides that caller's popup, then recomputes. The other flag
		// may still keep the game paused.
		if (caller == GlPauseCallerType.popup) {
			pausedByPopup = false;
			ClosePopup();

		} else if (caller == GlPauseCallerType.traing_popup) {
			pausedByTraingPopup = false;
			CloseTraingPopup();
		}

		UpdGamePaused();
	}
	
	/// <summary>
	/// Updates the game paused.
	/// </summary>
	void UpdGamePaused() {
		// For example, with both flags true, resuming the tutorial popup still leaves GamePaused
		// true until the result popup is also closed.
		if (pausedByPopup || pausedByTraingPopup) {
			env.GamePaused = true;

		} else {
			env.GamePaused = false;
		}
	}

	/// <summary>
	/// Continues the race.
	/// </summary>
	void ContinueRace() {
		// When sm.SpendRD(99) returns true, the helicopter is rebuilt and the popup closes.
		// Otherwise the popup stays open and paused, the shop opens, and ShowRgi is cleared on
		// indicators and input until Update notices the shop closing.
		if (sm.SpendRD(99)) {
			playerHeli.Reconstruct();
			Resume(GlPauseCallerType.popup);
		} else {
			Pause(GlPauseCallerType.popup);
			shopGui.ShowShop(true);
			glInd.ShowRgi = false;
			glInp.ShowRgi = false;
		}
	}

	/// <summary>
	/// Restart this instance.
	/// </summary>
	void Restart() {

		// Reload scene.
		appSess.reloadScene();
	}

	/// <summary>
	/// Quit the race.
	/// </summary>
	void QuitRace() {
		
		// Prepare new sessionValues to pass it.
		Dictionary<string, object> sessionValues = new Dictionary<string, object>();
		// The current level config travels under "focusGl" in the values handed to the level-list
		// scene.
		sessionValues.Add("focusGl", env.GlConf);
		
		// Scene switch to glevel list.
		appSess.loadScene(SceneType.glevel_list, sessionValues);
	}

	/// <summary>
	/// Loads the next race.
	/// </summary>
	void LoadNextRace() {
		// Asks again for the next level instead of reusing OpenPopup's lookup.
		appSess.loadGlScene(h.GetNextGl(env.GlConf));
	}

	/// <summary>
	/// Updates the shop info.
	/// </summary>
	void UpdShopInfo() {
		// Called from Update when the shop view closes, undoing the hiding done in ContinueRace.
		glInd.ShowRgi = true;
		glInp.ShowRgi = true;
	}

	/// <summary>
	/// Handles finishing the race.
	/// </summary>
	public void FinishRace() {
		
		// Places 1 through 5 count as passing, both for the training percentage and for marking
		// the level passed.
		int lastPassingRacePos = 5;
		int playerRacePos = glInd.PlayerRacePos;

		// Set result text.
		string resultText = "You Placed " + playerRacePos;
		// Places 1, 2 and 3 get "st!", "nd!" and "rd!"; every other place gets "th" with no
		// exclamation mark.
		if (playerRacePos == 1) {
			resultText += "st!";
		} else if (playerRacePos == 2) {
			resultText += "nd!";
		} else if (playerRacePos == 3) {
			resultText += "rd!";
		} else {
			resultText += "th";
		}

		// Set reward.
	    int reward = (playerRacePos <= 3) ?  
            Mathf.FloorToInt(env.GlConf.Reward / 3.0f * (4 - playerRacePos)) : 0;

		if (conf.CurrPlatform == PlatformType.android && adManager.IsOffline) {
		}
		
		// The reward above is a third of env.GlConf.Reward for each place above 4th. With Reward
		// 300, 1st earns 300, 2nd 200, 3rd 100, and 4th or lower 0. Currency is earned only when
		// the reward is positive.
		string rewardText = "Reward R$" + reward;

		if (reward > 0) {
			rewardText += "!";
			sm.EarnRD(reward, EarnRdType.reward);
		}

		// Check training or blind running.
		GLevelConf glConf = env.GlConf;
		if (h.IsGlTraining(glConf)) {
			// Training levels record 100 for a passing place and 0 otherwise, and the stored value
			// is replaced only by a higher one, so it never drops.
			int percentToPass = playerRacePos <= lastPassingRacePos ? 100 : 0;
			if (ds.PercentToPassTraining < percentToPass) {
				ds.PercentToPassTraining = percentToPass;
			}
		} else {
			// Maps places linearly from 100 for 1st to 0 for 10th: for example, 5th gives
			// round(500 / 9) = 56. Like the training value, it is stored only when it beats the
			// saved one.
			int percentTo1st = Mathf.RoundToInt(100.0f * (10 - playerRacePos) / 9.0f);
			if (ds.GetPercentTo1stInGl(glConf) < percentTo1st) {
				ds.SetPercentTo1stInGl(glConf, percentTo1st);
			}
		}
		

		// The passed flag is only ever set here, never cleared, and is written just the first
		// time.
		if (playerRacePos <= lastPassingRacePos && ds.IsGlPassed(glConf) == false) {
			ds.SetGlPassed(glConf, true);
		}

		// Update texts.
		popupText1Txt.text = resultText;
		// Both result texts are written before OpenPopup, which leaves text1 and text2 untouched
		// for the race-finish type.
		popupText2Txt.text = rewardText;

		// Open popup.
		OpenPopup(GlPopupType.race_finish);
	}
	
	/// <summary>
	/// Updates the add boost container.
	/// </summary>
	void UpdAddBoostCont() {
		// The container shows when the level's GlgInd exceeds the stored power stage. For example,
		// GlgInd 3 with stage 2 shows it with the label "Add Boost3"; otherwise the container is
		// hidden.
		int playerHeliPowerStage = ds.PlayerHeliPowerStage;
		GLevelConf currGlevelConf = env.GlConf;
		if (currGlevelConf.GlgInd > playerHeliPowerStage) {
			addBoostBtnTxt.text = "Add Boost" + currGlevelConf.GlgInd;
			addBoostGObj.SetActive(true);
		} else {
			addBoostGObj.SetActive(false);
		}
	}

	/// <summary>
	/// Trains the how a helicopter works.
	/// </summary>
	void TrainHowWork() {
		// Every Train method follows this pattern: when IsTraingPopupOpenable holds, pause and
		// open the step; otherwise re-invoke itself after 0.3 s. A blocked step therefore waits
		// rather than being lost.
		if (IsTraingPopupOpenable()) {
			Pause(GlPauseCallerType.traing_popup);
			OpenTraingPopup(TraingPopupType.how_work);
		} else {
			Invoke("TrainHowWork", 0.3f);
		}
	}
	
	/// <summary>
	/// Trains the calb cycl inp.
	/// </summary>
	void TrainCalbCyclInp() {
		// Retries until the result popup, shop and any other tutorial popup are gone.
		if (IsTraingPopupOpenable()) {
			Pause(GlPauseCallerType.traing_popup);
			OpenTraingPopup(TraingPopupType.calb_cycl_inp);
		} else {
			Invoke("TrainCalbCyclInp", 0.3f);
		}
	}
	
	/// <summary>
	/// Trains the coll inp.
	/// </summary>
	void TrainCollInp() {
		// Same retry pattern for the collective step, scheduled once flight begins.
		if (IsTraingPopupOpenable()) {
			Pause(GlPauseCallerType.traing_popup);
			OpenTraingPopup(TraingPopupType.coll_inp);
		} else {
			Invoke("TrainCollInp", 0.3f);
		}
	}


	/// <summary>
	/// Trains the cycl inp.
	/// </summary>
	void TrainCyclInp() {
		// Same retry pattern for the cyclic step, whose completion in Update schedules the pedal
		// step.
		if (IsTraingPopupOpenable()) {
			Pause(GlPauseCallerType.traing_popup);
			OpenTraingPopup(TraingPopupType.cycl_inp);
		} else {
			Invoke("TrainCyclInp", 0.3f);
		}
	}

	/// <summary>
	/// Trains the pedl inp.
	/// </summary>
	void TrainPedlInp() {
		// Only ever scheduled from the cyclic step's dismiss check in Update.
		if (IsTraingPopupOpenable()) {
			Pause(GlPauseCallerType.traing_popup);
			OpenTraingPopup(TraingPopupType.pedl_inp);
		} else {
			Invoke("TrainPedlInp", 0.3f);
		}
	}

	/// <summary>
	/// Trains the vert ind.
	/// </summary>
	void TrainVertInd() {
		// Same retry pattern for the vertical indicator step.
		if (IsTraingPopupOpenable()) {
			Pause(GlPauseCallerType.traing_popup);
			OpenTraingPopup(TraingPopupType.vert_ind);
		} else {
			Invoke("TrainVertInd", 0.3f);
		}
	}

	/// <summary>
	/// Trains the hori ind.
	/// </summary>
	void TrainHoriInd() {
		// Same retry pattern for the horizontal indicator step.
		if (IsTraingPopupOpenable()) {
			Pause(GlPauseCallerType.traing_popup);
			OpenTraingPopup(TraingPopupType.hori_ind);
		} else {
			Invoke("TrainHoriInd", 0.3f);
		}
	}

	/// <summary>
	/// Determines whether this instance is traing popup openable.
	/// </summary>
	bool IsTraingPopupOpenable() {
		// Uses the shopGuiActive value cached by Update, so it reflects the shop's state as of the
		// latest frame's check.
		return !shopGuiActive && currPopupType == GlPopupType.none && currTraingPopupType == TraingPopupType.none;
	}

	#endregion
}
