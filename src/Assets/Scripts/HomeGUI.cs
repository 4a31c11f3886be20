/*
 * Runs the home screen: Awake lays out GUITexture buttons and GUIText labels, Update spins the
 * displayed helicopter and its pad, and mouse or touch phases become button presses. A press is
 * tracked in actBtnTxr from touch start to release. UpdActBtnTxr swaps each button between its
 * normal and pressed textures, and DoTaskForActBtnTxr calls one Pressed handler on release.
 * Handlers change the helicopter colour, load other scenes, open the shop, buy a power boost
 * through sm, or send an invitation code to a web service in the AcceptInvitn coroutine. While the
 * shop view is open, button input and the code field are suspended, and the RD balance label is
 * refreshed when the shop closes.
 */
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HomeGUI : MonoBehaviour {
  private Helper h;
  private DataStorage ds;
  private MouseTouch mt;
  private AppSession appSess;
  private GCenterManager gcm;
  private StoreManager sm;
  private Config conf;
  
  private GameObject addBoostGObj,
    invitnCodeGObj;
  private GUITexture raceBtnTxr,
    optionBtnTxr,
    gCenterBtnTxr,
    addRDBtnTxr,
    nextHeliBtnTxr, prevHeliBtnTxr,
    addBoostBtnTxr,
    icOkBtnTxr, dontHaveBtnTxr;
  private GUIText addRDBtnTxt,
    addBoostBtnTxt,
    addBoostDescText,
    invitnCodeDescTxt;
  private AudioSource btn1Snd, bg1Snd;
  
  /// <summary>
  /// Button currently held down, or null. It is the only button that can fire on release and the
  /// only one shown with its pressed texture.
  /// </summary>
  private GUITexture actBtnTxr;
  /// <summary>
  /// Normal and pressed texture per button, loaded from Resources in Awake. The Act member of each
  /// pair is shown while that button is held.
  /// </summary>
  private Texture2D raceBtnTxr2d, raceBtnTxr2dAct,
    optionBtnTxr2d, optionBtnTxr2dAct,
    gCenterBtnTxr2d, gCenterBtnTxr2dAct,
    addRDBtnTxr2d, addRDBtnTxr2dAct,
    nextHeliBtnTxr2d, nextHeliBtnTxr2dAct,
    prevHeliBtnTxr2d, prevHeliBtnTxr2dAct,
    addBoostBtnTxr2d, addBoostBtnTxr2dAct,
    icOkBtnTxr2d, icOkBtnTxr2dAct,
    dontHaveBtnTxr2d, dontHaveBtnTxr2dAct;
  
	private Transform heli, garagePad;
	private Helicopter heliScript;
	/// <summary>
	/// Rotation rate in degrees per second, applied to both the helicopter and the pad so they turn
	/// together.
	/// </summary>
	private float gargPadAngularVel;
	
	private ShopGUI shopGui;
	/// <summary>
	/// Shop view state seen in the previous frame, compared in Update to detect the shop opening or
	/// closing.
	/// </summary>
	private bool shopGuiActive;
	
	/// <summary>
	/// Current text of the invitation code field. OnGUI feeds it back into GUI.TextField on every
	/// pass, which is how typed characters persist; it starts empty.
	/// </summary>
	private string invtnCodeTxtFldVal;
  /// <summary>
  /// Rect in GUI coordinates, whose y axis runs down from the top of the screen, unlike GUITexture
  /// insets.
  /// </summary>
  private Rect invtnCodeTxtFldPos;
  /// <summary>
  /// Public, but Awake replaces it with a new style, so values set in the Inspector are not kept.
  /// </summary>
  public GUIStyle invtnCodeTxtFldStyle;

	void Awake() {
    h = Helper.Instance;
    ds = DataStorage.Instance;
    mt = MouseTouch.Instance;
    appSess = AppSession.Instance;
    gcm = GCenterManager.Instance;
    conf = Config.Instance;
    // Unlike the other dependencies, this one is found by object name, so a GameObject named
    // StoreManager must exist in the scene.
    sm = GameObject.Find("StoreManager").GetComponent<StoreManager>();
    
    addBoostGObj = transform.Find("AddBoost").gameObject;
    invitnCodeGObj = transform.Find("InvitnCode").gameObject;
    raceBtnTxr = transform.Find("RaceBtn").GetComponent<GUITexture>();
    optionBtnTxr = transform.Find("OptionBtn").GetComponent<GUITexture>();
    gCenterBtnTxr = transform.Find("GCenterBtn").GetComponent<GUITexture>();
    addRDBtnTxr = transform.Find("AddRDBtn/Bg").GetComponent<GUITexture>();
    nextHeliBtnTxr = transform.Find("NextHeliBtn").GetComponent<GUITexture>();
    prevHeliBtnTxr = transform.Find("PrevHeliBtn").GetComponent<GUITexture>();
    addBoostBtnTxr = addBoostGObj.transform.Find("Btn/Bg").GetComponent<GUITexture>();
    icOkBtnTxr = invitnCodeGObj.transform.Find("OkBtn/Bg").GetComponent<GUITexture>();
    dontHaveBtnTxr = invitnCodeGObj.transform.Find("DontHaveBtn/Bg").GetComponent<GUITexture>();
    addRDBtnTxt = transform.Find("AddRDBtn/Title").GetComponent<GUIText>();
    addBoostBtnTxt = addBoostGObj.transform.Find("Btn/Title").GetComponent<GUIText>();
    addBoostDescText = addBoostGObj.transform.Find("Desc").GetComponent<GUIText>();
    btn1Snd = GameObject.Find("UISounds/Btn_1").GetComponent<AudioSource>();
    bg1Snd = GameObject.Find("UISounds/Bg_1").GetComponent<AudioSource>();
    invitnCodeDescTxt = invitnCodeGObj.transform.Find("Desc").GetComponent<GUIText>();
    
    actBtnTxr = null;
    raceBtnTxr2d = Resources.Load("Buttons/race") as Texture2D;
    raceBtnTxr2dAct = Resources.Load("Buttons/race_act") as Texture2D;
    optionBtnTxr2d = Resources.Load("Buttons/option") as Texture2D;
    optionBtnTxr2dAct = Resources.Load("Buttons/option_act") as Texture2D;
    gCenterBtnTxr2d = Resources.Load("Buttons/g_center") as Texture2D;
    gCenterBtnTxr2dAct = Resources.Load("Buttons/g_center_act") as Texture2D;
    addRDBtnTxr2d = Resources.Load("Buttons/add_rd") as Texture2D;
    addRDBtnTxr2dAct = Resources.Load("Buttons/add_rd_act") as Texture2D;
    nextHeliBtnTxr2d = Resources.Load("Buttons/next_heli") as Texture2D;
    nextHeliBtnTxr2dAct = Resources.Load("Buttons/next_heli_act") as Texture2D;
    prevHeliBtnTxr2d = Resources.Load("Buttons/prev_heli") as Texture2D;
    prevHeliBtnTxr2dAct = Resources.Load("Buttons/prev_heli_act") as Texture2D;
    addBoostBtnTxr2d = Resources.Load("Buttons/add_boost") as Texture2D;
    addBoostBtnTxr2dAct = Resources.Load("Buttons/add_boost_act") as Texture2D;
    icOkBtnTxr2d = Resources.Load("Buttons/invn_code_ok") as Texture2D;
    icOkBtnTxr2dAct = Resources.Load("Buttons/invn_code_ok_act") as Texture2D;
    dontHaveBtnTxr2d = Resources.Load("Buttons/dont_have") as Texture2D;
    dontHaveBtnTxr2dAct = Resources.Load("Buttons/dont_have_act") as Texture2D;
    
    heli = GameObject.Find("Helicopter_0").transform;
    heliScript = heli.GetComponent<Helicopter>();
    garagePad = GameObject.Find("Garage/garage/pad").transform;
    gargPadAngularVel = 9f;
    
    shopGui = GameObject.Find("ShopGUI").GetComponent<ShopGUI>();
    shopGuiActive = false;
    
    // GUIText pixelOffset is measured from the bottom of the screen, so Screen.height minus a
    // margin puts the description near the top edge.
    invitnCodeDescTxt.fontSize = h.gridToPixel(17);
    invitnCodeDescTxt.pixelOffset = new Vector2(h.gridToPixel(5), Screen.height - h.gridToPixel(5));
    invitnCodeDescTxt.text = "Enter invitation code and earn R$250!";
    invtnCodeTxtFldVal = string.Empty;
    invtnCodeTxtFldPos = new Rect(h.gridToPixel(5), h.gridToPixel(30), h.gridToPixel(125), h.gridToPixel(30));
    invtnCodeTxtFldStyle = new GUIStyle();
    invtnCodeTxtFldStyle.fontSize = h.gridToPixel(16);
    invtnCodeTxtFldStyle.normal.textColor = new Color(1, 1, 1);
    invtnCodeTxtFldStyle.normal.background = Resources.Load("Textures/inputbox") as Texture2D;
    invtnCodeTxtFldStyle.padding = new RectOffset(h.gridToPixel(5), h.gridToPixel(5), h.gridToPixel(5), h.gridToPixel(5));
    invtnCodeTxtFldStyle.clipping = TextClipping.Clip;
    
    // Insets are measured from the bottom-left corner. x = GridSize.x - 5 - 84 places the right
    // edge of the 84-wide race button 5 grid units from the right.
    raceBtnTxr.pixelInset = new Rect(h.gridToPixel(h.GridSize.x - 5 - 84), h.gridToPixel(5), h.gridToPixel(84), h.gridToPixel(30));
    optionBtnTxr.pixelInset = new Rect(h.gridToPixel(5), h.gridToPixel(5), h.gridToPixel(30), h.gridToPixel(30));
    gCenterBtnTxr.pixelInset = new Rect(optionBtnTxr.pixelInset.x + optionBtnTxr.pixelInset.width + h.gridToPixel(15), h.gridToPixel(5), h.gridToPixel(32), h.gridToPixel(30));
    addRDBtnTxr.pixelInset = new Rect(h.gridToPixel(h.GridSize.x - 5 - 117), h.gridToPixel(h.GridSize.y - 5 - 30), h.gridToPixel(117), h.gridToPixel(30));
    // The arrows sit inside a 480-unit band centred on the screen, 15 units in from each side. The
    // next button spans center+195 to center+225 and the previous button spans center-225 to
    // center-195, each vertically centred on its 64-unit height.
    nextHeliBtnTxr.pixelInset = new Rect(h.gridToPixel(h.GridSize.x / 2 + 240 - 15 - 30), h.gridToPixel((h.GridSize.y - 64) / 2), h.gridToPixel(30), h.gridToPixel(64));
    prevHeliBtnTxr.pixelInset = new Rect(h.gridToPixel(h.GridSize.x / 2 - 240 + 15), h.gridToPixel((h.GridSize.y - 64) / 2), h.gridToPixel(30), h.gridToPixel(64));
    addBoostBtnTxr.pixelInset = new Rect(h.gridToPixel((h.GridSize.x - 150) / 2), h.gridToPixel(30), h.gridToPixel(150), h.gridToPixel(30));
    addBoostBtnTxr.texture = addBoostBtnTxr2d;
    // Converts the field's top-left GUI rect to a bottom-left inset. Screen.height - y - height is
    // the field's bottom edge, so the Ok button lines up with the field and sits 15 units to its
    // right.
    icOkBtnTxr.pixelInset = new Rect(
      invtnCodeTxtFldPos.x + invtnCodeTxtFldPos.width + h.gridToPixel(15),
      Screen.height - invtnCodeTxtFldPos.y - invtnCodeTxtFldPos.height,
      h.gridToPixel(40),
      h.gridToPixel(30)
    );
    // Derived from the Ok inset, so it must be computed after icOkBtnTxr.
    dontHaveBtnTxr.pixelInset = new Rect(
      icOkBtnTxr.pixelInset.x + icOkBtnTxr.pixelInset.width + h.gridToPixel(15),
      icOkBtnTxr.pixelInset.y,
      h.gridToPixel(90),
      h.gridToPixel(30)
    );
    
    addRDBtnTxt.fontSize = h.gridToPixel(13);
    addRDBtnTxt.pixelOffset = new Vector2(
      addRDBtnTxr.pixelInset.x + h.gridToPixel(47),
      addRDBtnTxr.pixelInset.y + (addRDBtnTxr.pixelInset.height / 2)
    );
    addBoostBtnTxt.fontSize = h.gridToPixel(14);
    addBoostBtnTxt.pixelOffset = new Vector2(
      addBoostBtnTxr.pixelInset.x + (addBoostBtnTxr.pixelInset.width / 2),
      addBoostBtnTxr.pixelInset.y + (addBoostBtnTxr.pixelInset.height / 2)
    );
    addBoostDescText.fontSize = h.gridToPixel(16);
    addBoostDescText.pixelOffset = new Vector2(Screen.width / 2f, addBoostBtnTxr.pixelInset.y + addBoostBtnTxr.pixelInset.height + h.gridToPixel(13));
    addBoostDescText.text = "We recommend to add power boost to your helicopter!";
    GUIText okTxt = invitnCodeGObj.transform.Find("OkBtn/Title").GetComponent<GUIText>();
    okTxt.fontSize = h.gridToPixel(14);
    okTxt.pixelOffset = new Vector2(
      icOkBtnTxr.pixelInset.x + (icOkBtnTxr.pixelInset.width / 2),
      icOkBtnTxr.pixelInset.y + (icOkBtnTxr.pixelInset.height / 2)
    );
    okTxt.text = "Ok";
    GUIText dontHaveTxt = invitnCodeGObj.transform.Find("DontHaveBtn/Title").GetComponent<GUIText>();
    dontHaveTxt.fontSize = h.gridToPixel(14);
    dontHaveTxt.pixelOffset = new Vector2(
      dontHaveBtnTxr.pixelInset.x + (dontHaveBtnTxr.pixelInset.width / 2),
      dontHaveBtnTxr.pixelInset.y + (dontHaveBtnTxr.pixelInset.height / 2)
    );
    dontHaveTxt.text = "Don't have";
    
    // Runs after the default description text is set, so the Android text replaces it.
    UpdViewForAndroid();
    if (!bg1Snd.isPlaying) bg1Snd.Play();
    // The invitation prompt stays visible until a code is accepted or declined; both paths set
    // ds.InvitnCodeDone.
    invitnCodeGObj.SetActive(!ds.InvitnCodeDone);
    UpdAddBoostCont();
    UpdShopInfo();
    h.MuteAllSound(ds.SoundMuted);
    // Keeps the screen from dimming while the home screen is open.
    Screen.sleepTimeout = SleepTimeout.NeverSleep;
    gcm.Process();
    GameObject.Find("AdManager").GetComponent<AdManager>().UpdPosForCurrScene();  // must be AFTER process!
  }
  
	void Update() {
		// Time.deltaTime makes the spin frame-rate independent; at 9 degrees per second a full
		// turn takes 40 seconds.
		float rot = (gargPadAngularVel * Time.deltaTime);
		heli.Rotate(new Vector3(0, rot, 0));
		garagePad.Rotate(new Vector3(0, 0, rot));
		
		bool shopGuiNewActive = shopGui.View.activeSelf;
		if (shopGuiActive != shopGuiNewActive) {
		  // Refreshes only on the open-to-closed transition, because the balance may have changed
		  // while the shop was open.
		  if (shopGuiActive && !shopGuiNewActive) UpdShopInfo();
		  shopGuiActive = shopGuiNewActive;
		}
		
		// Input is polled only while the shop is hidden, so touches on the shop do not also hit
		// home buttons underneath.
		if (!shopGuiActive) {
  		mt.updMouse();
  	  TouchPhase tp = mt.GetMouseTouchPhase();
  	  if (tp == TouchPhase.Began) {
  	    // Began picks the button under the pointer, or null, and shows its pressed texture.
  	    UpdActBtnTxr(CalcNewActBtnTxr());
  	  }
  	  
  	  else if (tp == TouchPhase.Moved) {
  	    // Dragging off the held button cancels the press. Dragging back does not reselect it,
  	    // because only Began calls CalcNewActBtnTxr.
  	    if (actBtnTxr != null && !mt.IsMouseTouchOnTexr(actBtnTxr)) {
  	      UpdActBtnTxr(null);
  	    }
  	  }
  	  
  	  else if (tp == TouchPhase.Ended || tp == TouchPhase.Canceled) {
  	    // Release fires the held button's action, if there is one. Scene-loading handlers leave
  	    // actBtnTxr set; the other handlers clear it themselves.
  	    DoTaskForActBtnTxr();
  	  }
		}
	}
	
	/// <summary>
	/// Tests buttons in a fixed order and returns the first one under the pointer, so overlapping
	/// buttons resolve to the earlier one. Buttons in hidden groups are skipped through activeSelf
	/// checks, and null is returned when nothing is hit.
	/// </summary>
	private GUITexture CalcNewActBtnTxr() {
    GUITexture newActBtnTxr = null;
	  
	  if (mt.IsMouseTouchOnTexr(nextHeliBtnTxr)) newActBtnTxr = nextHeliBtnTxr;
	  else if (mt.IsMouseTouchOnTexr(prevHeliBtnTxr)) newActBtnTxr = prevHeliBtnTxr;
	  else if (mt.IsMouseTouchOnTexr(raceBtnTxr)) newActBtnTxr = raceBtnTxr;
	  else if (mt.IsMouseTouchOnTexr(optionBtnTxr)) newActBtnTxr = optionBtnTxr;
	  else if (mt.IsMouseTouchOnTexr(gCenterBtnTxr)) newActBtnTxr = gCenterBtnTxr;
	  else if (mt.IsMouseTouchOnTexr(addRDBtnTxr)) newActBtnTxr = addRDBtnTxr;
	  else if (addBoostGObj.activeSelf && mt.IsMouseTouchOnTexr(addBoostBtnTxr)) newActBtnTxr = addBoostBtnTxr;
	  else if (invitnCodeGObj.activeSelf && mt.IsMouseTouchOnTexr(icOkBtnTxr)) newActBtnTxr = icOkBtnTxr;
	  else if (invitnCodeGObj.activeSelf && mt.IsMouseTouchOnTexr(dontHaveBtnTxr)) newActBtnTxr = dontHaveBtnTxr;
	  
	  return newActBtnTxr;
	}
	
	/// <summary>
	/// Returns early when the button has not changed. Otherwise it resets the previously held
	/// button to its normal texture, then gives the new one its pressed texture; passing null does
	/// only the reset.
	/// </summary>
	private void UpdActBtnTxr(GUITexture newActBtnTxr) {
	  if (actBtnTxr == newActBtnTxr) return;
	  
	  if (actBtnTxr != null) {
	    if (actBtnTxr == nextHeliBtnTxr) actBtnTxr.texture = nextHeliBtnTxr2d;
	    else if (actBtnTxr == prevHeliBtnTxr) actBtnTxr.texture = prevHeliBtnTxr2d;
	    else if (actBtnTxr == raceBtnTxr) actBtnTxr.texture = raceBtnTxr2d;
	    else if (actBtnTxr == optionBtnTxr) actBtnTxr.texture = optionBtnTxr2d;
	    else if (actBtnTxr == gCenterBtnTxr) actBtnTxr.texture = gCenterBtnTxr2d;
	    else if (actBtnTxr == addRDBtnTxr) actBtnTxr.texture = addRDBtnTxr2d;
	    else if (actBtnTxr == addBoostBtnTxr) actBtnTxr.texture = addBoostBtnTxr2d;
	    else if (actBtnTxr == icOkBtnTxr) actBtnTxr.texture = icOkBtnTxr2d;
	    else if (actBtnTxr == dontHaveBtnTxr) actBtnTxr.texture = dontHaveBtnTxr2d;
	  }
	  
	  if (newActBtnTxr != null) {
	    if (newActBtnTxr == nextHeliBtnTxr) newActBtnTxr.texture = nextHeliBtnTxr2dAct;
	    else if (newActBtnTxr == prevHeliBtnTxr) newActBtnTxr.texture = prevHeliBtnTxr2dAct;
	    else if (newActBtnTxr == raceBtnTxr) newActBtnTxr.texture = raceBtnTxr2dAct;
	    else if (newActBtnTxr == optionBtnTxr) newActBtnTxr.texture = optionBtnTxr2dAct;
	    else if (newActBtnTxr == gCenterBtnTxr) newActBtnTxr.texture = gCenterBtnTxr2dAct;
	    else if (newActBtnTxr == addRDBtnTxr) newActBtnTxr.texture = addRDBtnTxr2dAct;
	    else if (newActBtnTxr == addBoostBtnTxr) newActBtnTxr.texture = addBoostBtnTxr2dAct;
	    else if (newActBtnTxr == icOkBtnTxr) newActBtnTxr.texture = icOkBtnTxr2dAct;
	    else if (newActBtnTxr == dontHaveBtnTxr) newActBtnTxr.texture = dontHaveBtnTxr2dAct;
	  }
	  
	  actBtnTxr = newActBtnTxr;
	}
	
	/// <summary>
	/// Dispatches by reference equality against the button fields. A null held button means the
	/// touch started off every button or was dragged away.
	/// </summary>
	private void DoTaskForActBtnTxr() {
	  if (actBtnTxr == null) return;
	  
	  if (actBtnTxr == nextHeliBtnTxr) PressedNextHeliBtn();
	  else if (actBtnTxr == prevHeliBtnTxr) PressedPrevHeliBtn();
	  else if (actBtnTxr == raceBtnTxr) PressedRaceBtn();
	  else if (actBtnTxr == optionBtnTxr) PressedOptionBtn();
	  else if (actBtnTxr == gCenterBtnTxr) PressedGCenterBtn();
	  else if (actBtnTxr == addRDBtnTxr) PressedAddRDBtn();
	  else if (actBtnTxr == addBoostBtnTxr) PressedAddBoostBtn();
	  else if (actBtnTxr == icOkBtnTxr) PressedIcOkBtn();
	  else if (actBtnTxr == dontHaveBtnTxr) PressedDontHaveBtn();
	}
	
	/// <summary>
	/// Cycles forward through conf.TotHeliColor colours; with 4 colours, index 3 wraps to 0. The
	/// colour is applied to the model and then saved to ds.
	/// </summary>
	private void PressedNextHeliBtn() {
	  btn1Snd.Play();
	  int heliColorIndx = ds.PlayerHeliColorIndx;
		heliColorIndx += 1;
		if (heliColorIndx > conf.TotHeliColor-1) heliColorIndx = 0;
    heliScript.SetColor(heliColorIndx);
    ds.PlayerHeliColorIndx = heliColorIndx;
    UpdActBtnTxr(null);
	}
	
	/// <summary>
	/// Cycles backward; with 4 colours, index 0 wraps to 3.
	/// </summary>
	private void PressedPrevHeliBtn() {
	  btn1Snd.Play();
		int heliColorIndx = ds.PlayerHeliColorIndx;
		heliColorIndx -= 1;
		if (heliColorIndx < 0) heliColorIndx = conf.TotHeliColor-1;
    heliScript.SetColor(heliColorIndx);
    ds.PlayerHeliColorIndx = heliColorIndx;
    UpdActBtnTxr(null);
	}
	
	private void PressedRaceBtn() {
	  btn1Snd.Play();
	  appSess.loadScene(SceneType.glevel_list, null);
	}
	
	private void PressedOptionBtn() {
	  btn1Snd.Play();
	  appSess.loadScene(SceneType.option, null);
	}
	
	private void PressedGCenterBtn() {
	  btn1Snd.Play();
	  gcm.ShowGameCenter();
	  UpdActBtnTxr(null);
	}
	
	private void PressedAddRDBtn() {
	  btn1Snd.Play();
	  // Passes false to ShowShop, whereas a failed boost purchase passes true.
	  shopGui.ShowShop(false);
	  UpdActBtnTxr(null);
	}
	
	private void PressedAddBoostBtn() {
	  btn1Snd.Play();
	  AddPowerBoost();
	  UpdActBtnTxr(null);
	}
	
	private void PressedIcOkBtn() {
	  btn1Snd.Play();
	  // The request runs as a coroutine, so frames keep updating while it waits for the response.
	  StartCoroutine(AcceptInvitn());
	  UpdActBtnTxr(null);
	}
	
	private void PressedDontHaveBtn() {
	  btn1Snd.Play();
	  // Declining marks the prompt done in ds, so Awake hides it on later visits too.
	  ds.InvitnCodeDone = true;
    invitnCodeGObj.SetActive(false);
    UpdActBtnTxr(null);
	}
	
	public void UpdShopInfo() {
	  // C0 formats as currency with no decimals in the current culture. For example, 1500 becomes
	  // "$1,500" under en-US, so the label reads "R$1,500".
	  addRDBtnTxt.text = "R" + sm.GetBalanceRD().ToString("C0");
	}
	
	/// <summary>
	/// Shows the boost offer only when the highest playable level's GlgInd exceeds the helicopter's
	/// power stage. For example, stage 1 with GlgInd 3 gives "Add Boost2 (R$999)". A null level
	/// hides the offer.
	/// </summary>
	private void UpdAddBoostCont() {
	  GLevelConf maxPlayableGl = h.GetMaxPlayableGl();
	  int currHeliPowerStage = ds.PlayerHeliPowerStage;
	  if (maxPlayableGl != null && maxPlayableGl.GlgInd > currHeliPowerStage) {
	    addBoostBtnTxt.text = "Add Boost" + (currHeliPowerStage+1) + " (R$999)";
	    addBoostGObj.SetActive(true);
	  } else addBoostGObj.SetActive(false);
	}
	
	/// <summary>
	/// Charges 999 RD through sm. On success, the stage rises by one and the offer, helicopter
	/// power and balance label are refreshed; on failure, the shop opens instead. The matching
	/// PercentToPowerBoost value is set to 100 for stages 1 to 3 only.
	/// </summary>
	private void AddPowerBoost() {
	  if (sm.SpendRD(999)) {
	    int currHeliPowerStage = ds.PlayerHeliPowerStage;
	    currHeliPowerStage += 1;
	    ds.PlayerHeliPowerStage = currHeliPowerStage;
	    // Runs after the new stage is saved, so the label names the following stage or the offer
	    // hides.
	    UpdAddBoostCont();
	    heliScript.UpdPowerProp();
	    UpdShopInfo();
	    if (currHeliPowerStage == 1) ds.PercentToPowerBoost1 = 100;
      else if (currHeliPowerStage == 2) ds.PercentToPowerBoost2 = 100;
      else if (currHeliPowerStage == 3) ds.PercentToPowerBoost3 = 100;
	  } else shopGui.ShowShop(true);
	}
	
	void OnGUI() {
	  if (invitnCodeGObj.activeSelf && !shopGuiActive) {
	    // The IMGUI field is drawn only while the prompt is visible and the shop is hidden; 12 is
	    // the maximum character count.
	    invtnCodeTxtFldVal = GUI.TextField(invtnCodeTxtFldPos, invtnCodeTxtFldVal, 12, invtnCodeTxtFldStyle);
	  }
	}
	
  /// <summary>
  /// Does nothing when the field is empty. Otherwise it sends the device id and the trimmed code as
  /// query parameters, shows a processing message and waits for the response. A status of success
  /// marks the code done and credits the reward. Any other status shows the server's error value,
  /// and a transport error shows a connection message.
  /// </summary>
  IEnumerator AcceptInvitn() {
    if (invtnCodeTxtFldVal.Length > 0) {
      // Both values are URL-escaped, so characters such as & or spaces cannot split the query
      // string.
      string url = "http://play.games.example/helicopter-race/accept-invitn/?di=" + WWW.EscapeURL(h.CalcDeviceId()) + "&ic=" + WWW.EscapeURL(invtnCodeTxtFldVal.Trim());
      WWW www = new WWW(url);
      Debug.Log("AcceptInvitn: WWW call: " + url);
      invitnCodeDescTxt.text = "Processing . .";
      yield return www;
      if (string.IsNullOrEmpty(www.error)) {
        Debug.Log("AcceptInvitn: WWW Ok!: " + www.text);
        JSONNode respN = JSON.Parse(www.text);
        if (respN["status"].Value == "success") {
          ds.InvitnCodeDone = true;
          // The description is moved out of the invitation group before the group is hidden, so it
          // stays visible to show the reward message.
          invitnCodeDescTxt.transform.parent = invitnCodeGObj.transform.parent;
          invitnCodeGObj.SetActive(false);
          // The reward matches the amount in the prompt text: 800 on Android, 250 elsewhere.
          int invnEarn = conf.CurrPlatform == PlatformType.android ? 800 : 250;
          sm.EarnRD(invnEarn, EarnRdType.from_friend);
          UpdShopInfo();
          invitnCodeDescTxt.text = "You earned R$" + invnEarn + "!";
        } else {
          invitnCodeDescTxt.text = "Error: " + respN["error"].Value;
        }
      } else {
        invitnCodeDescTxt.text = "Error: Please check internet connection";
      }
    }
  }
  
  /// <summary>
  /// Only the prompt text differs on Android; other platforms keep the default text set in Awake.
  /// </summary>
  private void UpdViewForAndroid() {
    if (conf.CurrPlatform != PlatformType.android) return;
    invitnCodeDescTxt.text = "Enter invitation code and earn R$800!";
  }
}
