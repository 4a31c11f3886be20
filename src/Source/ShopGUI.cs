/*
 * Builds and runs a shop panel that slides in from the left. Awake converts grid units to pixels
 * to lay out the textures and texts, records each base position, then moves the panel off-screen
 * and deactivates it. While the panel is visible and no interstitial ad is showing, Update follows
 * one pressed button through the touch phases: Began picks it and highlights it, Moved drops it
 * once the pointer leaves, and Ended or Canceled runs its action. ShowShop and HideShop only set a
 * target offset, which AnimtScrollToTarget moves toward every frame. Purchases, free-currency
 * checks and the balance come from StoreManager, whose Processing flag blocks the item buttons.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopGUI : MonoBehaviour
{
    private Helper h;
    private MouseTouch mt;
    private Config conf;
    private StoreManager sm;
    private AdManager adm;

    private GameObject view;
    private GUITexture closeBtnTxr;
    private GUITexture d1BtnTxr;
    private GUITexture d2BtnTxr;
    private GUITexture d3BtnTxr;
    private GUITexture d5BtnTxr;
    private GUITexture inviteBtnTxr;
    private GUITexture checkBtnTxr;
    private GUIText currBalceTxt;
    private GUIText invtDescTxt;
    private GUIText inviteBtnTxt;
    private GUIText msgTxt;

    private AudioSource btn1Snd;
    
    private GUITexture actBtnTxr;
    private Texture2D closeBtnTxr2d;
    private Texture2D closeBtnTxr2dAct;
    private Texture2D shopBtnBg1Txr2d;
    private Texture2D shopBtnBg1Txr2dAct;
    private Texture2D shopBtnBg2Txr2d;
    private Texture2D shopBtnBg2Txr2dAct;

    /// <summary>
    /// guiTxrs and guiTxrRects are parallel lists, and so are guiTxts and guiTxtOffsets: entry i of
    /// each pair belongs to the same element. The stored rect or offset is the unscrolled base
    /// position that Scroll adds the horizontal offset to.
    /// </summary>
    private List<GUITexture> guiTxrs;
    private List<Rect> guiTxrRects;
    private List<GUIText> guiTxts;
    private List<Vector2> guiTxtOffsets;
    /// <summary>
    /// currScrollPos is the offset last applied. 0 means the panel sits at its laid-out place, and
    /// scrolTargPosToHide (negative) means it is pushed off to the left.
    /// </summary>
    private float currScrollPos;
    private float anmtScrolTargtPos;
    private bool animtingScroll;
    private float scrollAnimatnVel;
    private float scrolTargPosToHide;

    void Awake() {
        h = Helper.Instance;
        mt = MouseTouch.Instance;
        conf = Config.Instance;
        sm = GameObject.Find("StoreManager").GetComponent<StoreManager>();
        adm = GameObject.Find("AdManager").GetComponent<AdManager>();

        view = transform.Find("View").gameObject;
        closeBtnTxr = transform.Find("View/CloseBtn").GetComponent<GUITexture>();
        d1BtnTxr = transform.Find("View/D1Btn/Bg").GetComponent<GUITexture>();
        d2BtnTxr = transform.Find("View/D2Btn/Bg").GetComponent<GUITexture>();
        d3BtnTxr = transform.Find("View/D3Btn/Bg").GetComponent<GUITexture>();
        d5BtnTxr = transform.Find("View/D5Btn/Bg").GetComponent<GUITexture>();
        inviteBtnTxr = transform.Find("View/InviteBtn/Bg").GetComponent<GUITexture>();
        checkBtnTxr = transform.Find("View/CheckBtn/Bg").GetComponent<GUITexture>();
        currBalceTxt = transform.Find("View/CurrBalance").GetComponent<GUIText>();
        invtDescTxt = transform.Find("View/InviteDesc").GetComponent<GUIText>();
        inviteBtnTxt = transform.Find("View/InviteBtn/Title").GetComponent<GUIText>();
        msgTxt = transform.Find("View/Msg").GetComponent<GUIText>();

        btn1Snd = GameObject.Find("UISounds/Btn_1").GetComponent<AudioSource>();

        actBtnTxr = null;
        closeBtnTxr2d = Resources.Load("Buttons/back_close") as Texture2D;
        closeBtnTxr2dAct = Resources.Load("Buttons/back_close_act") as Texture2D;
        shopBtnBg1Txr2d = Resources.Load("Buttons/shop_item_1") as Texture2D;
        shopBtnBg1Txr2dAct = Resources.Load("Buttons/shop_item_1_act") as Texture2D;
        shopBtnBg2Txr2d = Resources.Load("Buttons/shop_item_2") as Texture2D;
        shopBtnBg2Txr2dAct = Resources.Load("Buttons/shop_item_2_act") as Texture2D;

        // inited the UI scroll animation
        guiTxrs = new List<GUITexture>();
        guiTxrRects = new List<Rect>();
        guiTxts = new List<GUIText>();
        guiTxtOffsets = new List<Vector2>();
        currScrollPos = 0f;
        anmtScrolTargtPos = 0f;
        animtingScroll = false;
        // The speed is in pixels per second: 480 grid units in 0.5 s. If gridToPixel(480) is 960,
        // the panel moves 1920 px per second.
        scrollAnimatnVel = h.gridToPixel(480) / 0.5f;
        // The background is 568 by 320 grid units, placed half its size left of and below the
        // grid's centre so that it is centred on the grid.
        InitRectOfGuiTxr(
            transform.Find("View/Background").GetComponent<GUITexture>(),
            new Rect(
                h.gridToPixel(h.GridSize.x / 2 - 284),
                h.gridToPixel(h.GridSize.y / 2 - 160),
                h.gridToPixel(568),
                h.gridToPixel(320)
            )
        );
        // The close button is 75 by 30 grid units, 5 units from the left. Its bottom sits at
        // GridSize.y - 35, which leaves a 5-unit margin above its 30-unit height.
        InitRectOfGuiTxr(
            closeBtnTxr,
            new Rect(
                h.gridToPixel(5),
                h.gridToPixel(h.GridSize.y - (30 + 5)),
                h.gridToPixel(75),
                h.gridToPixel(30)
            )
        );
        // The panel moves left by half the screen width plus half of 570 grid units. A
        // 568-unit-wide panel centred on screen ends up just past the left edge.
        scrolTargPosToHide = -(Screen.width + h.gridToPixel(570)) / 2f;

        Vector2 shopAreaSize = new Vector2(h.gridToPixel(420), h.gridToPixel(200));
        Vector2 shopItmSize = new Vector2(h.gridToPixel(162), h.gridToPixel(40));
        Vector2 wideShopItmSize = new Vector2(h.gridToPixel(210), h.gridToPixel(40));
        // The gaps are in grid units before scaling. The horizontal gap is 420 - 2×162 = 96. The
        // vertical gap is (200 - 4×40) / 3 ≈ 13.3 between the four rows that fill the 200-unit
        // area.
        Vector2 shopItmGap = new Vector2(
            shopAreaSize.x - 2f * shopItmSize.x,
            (shopAreaSize.y - 4f * shopItmSize.y) / 3f
        );
        // The left column starts where the 420-wide area is centred. The right column starts 162 +
        // 96 = 258 units further right, so its right edge meets the area's right edge.
        // shopItemYTop is the bottom y of the first row: the top of the centred area minus one
        // item height, because y grows upward.
        float shopItmXL = (Screen.width - shopAreaSize.x) / 2f;
        float shopItmXR = shopItmXL + shopItmSize.x + shopItmGap.x;
        float shopItemYTop = (Screen.height + shopAreaSize.y) / 2f - shopItmSize.y;
        // The x and y of the title rects are half of the button size, so a title's offset lands on
        // its button's centre. The 18-unit height is later used as the font size.
        Rect titleRect = new Rect(shopItmSize.x / 2f, shopItmSize.y / 2f, shopItmSize.x, h.gridToPixel(18));
        Rect wideTitleRect = new Rect(wideShopItmSize.x / 2f, wideShopItmSize.y / 2f, wideShopItmSize.x, h.gridToPixel(18));

        // Only iOS lays out the two rows of currency buttons. Each row moves y down by one item
        // height plus one gap. On other platforms these buttons are never added to the scroll
        // lists, so they do not slide with the panel.
        if (conf.CurrPlatform == PlatformType.ios) {
            InitRectOfGuiTxr(
                d1BtnTxr,
                new Rect(shopItmXL, shopItemYTop, shopItmSize.x, shopItmSize.y)
            );
            InitRectOfGuiTxr(
                d2BtnTxr,
                new Rect(shopItmXR, shopItemYTop, shopItmSize.x, shopItmSize.y)
            );
            shopItemYTop -= shopItmSize.y + shopItmGap.y;
            InitRectOfGuiTxr(
                d3BtnTxr,
                new Rect(shopItmXL, shopItemYTop, shopItmSize.x, shopItmSize.y)
            );
            InitRectOfGuiTxr(
                d5BtnTxr,
                new Rect(shopItmXR, shopItemYTop, shopItmSize.x, shopItmSize.y)
            );
            shopItemYTop -= shopItmSize.y + shopItmGap.y;
        }
        // The description takes the row after any currency rows, and the invite and check buttons
        // take the row below it. On iOS this fills all four rows.
        float invtDescY = shopItemYTop;
        shopItemYTop -= shopItmSize.y + shopItmGap.y;
        // The wide invite button is 210 units in the left column. The right column starts 258
        // units from the left, so 48 units still separate it from the check button.
        InitRectOfGuiTxr(
            inviteBtnTxr,
            new Rect(shopItmXL, shopItemYTop, wideShopItmSize.x, wideShopItmSize.y)
        );
        InitRectOfGuiTxr(
            checkBtnTxr,
            new Rect(shopItmXR, shopItemYTop, shopItmSize.x, shopItmSize.y)
        );

        // Each title gets a font size rounded from titleRect.height in pixels. Its offset is the
        // button's pixelInset plus half the button size, which puts the text at the button centre.
        GUIText guiTxt = transform.Find("View/D1Btn/Title").GetComponent<GUIText>();
        guiTxt.fontSize = Mathf.RoundToInt(titleRect.height);
        InitOffsetOfGuiTxt(
            guiTxt,
            new Vector2(
                d1BtnTxr.pixelInset.x + titleRect.x,
                d1BtnTxr.pixelInset.y + titleRect.y
            )
        );
        guiTxt = transform.Find("View/D2Btn/Title").GetComponent<GUIText>();
        guiTxt.fontSize = Mathf.RoundToInt(titleRect.height);
        InitOffsetOfGuiTxt(
            guiTxt,
            new Vector2(
                d2BtnTxr.pixelInset.x + titleRect.x,
                d2BtnTxr.pixelInset.y + titleRect.y
            )
        );
        guiTxt = transform.Find("View/D3Btn/Title").GetComponent<GUIText>();
        guiTxt.fontSize = Mathf.RoundToInt(titleRect.height);
        InitOffsetOfGuiTxt(
            guiTxt,
            new Vector2(
                d3BtnTxr.pixelInset.x + titleRect.x,
                d3BtnTxr.pixelInset.y + titleRect.y
            )
        );
        guiTxt = transform.Find("View/D5Btn/Title").GetComponent<GUIText>();
        guiTxt.fontSize = Mathf.RoundToInt(titleRect.height);
        InitOffsetOfGuiTxt(
            guiTxt,
            new Vector2(
                d5BtnTxr.pixelInset.x + titleRect.x,
                d5BtnTxr.pixelInset.y + titleRect.y
            )
        );
        guiTxt = inviteBtnTxt;
        guiTxt.fontSize = Mathf.RoundToInt(titleRect.height);
        InitOffsetOfGuiTxt(
            guiTxt,
            new Vector2(
                inviteBtnTxr.pixelInset.x + wideTitleRect.x,
                inviteBtnTxr.pixelInset.y + wideTitleRect.y
            )
        );
        guiTxt = transform.Find("View/CheckBtn/Title").GetComponent<GUIText>();
        guiTxt.fontSize = Mathf.RoundToInt(titleRect.height);
        InitOffsetOfGuiTxt(
            guiTxt,
            new Vector2(
                checkBtnTxr.pixelInset.x + titleRect.x,
                checkBtnTxr.pixelInset.y + titleRect.y
            )
        );

        // The invite description is centred horizontally at the middle height of the row stored in
        // invtDescY.
        guiTxt = invtDescTxt;
        guiTxt.fontSize = Mathf.RoundToInt(titleRect.height);
        InitOffsetOfGuiTxt(
            guiTxt,
            new Vector2(
                Screen.width / 2f,
                invtDescY + titleRect.y
            )
        );
        // The balance text is anchored 5 grid units in from the right edge and 5 from the top
        // edge.
        guiTxt = currBalceTxt;
        guiTxt.fontSize = Mathf.RoundToInt(titleRect.height);
        InitOffsetOfGuiTxt(
            guiTxt,
            new Vector2(
                Screen.width - h.gridToPixel(5),
                Screen.height - h.gridToPixel(5f)
            )
        );
        // The message sits halfway between the screen top and the top of the shop area. With a 640
        // px screen and a 400 px area: (640 + (640 + 400) / 2) / 2 = 580.
        guiTxt = msgTxt;
        guiTxt.fontSize = Mathf.RoundToInt(titleRect.height);
        InitOffsetOfGuiTxt(
            guiTxt,
            new Vector2(
                Screen.width / 2f,
                (Screen.height + (Screen.height + shopAreaSize.y) / 2f) / 2f
            )
        );

        // Scroll must run after every element is registered so that the hide offset reaches all of
        // them. It also sets currScrollPos, so the first ShowShop animates the panel in from the
        // left.
        UpdViewForAndroid();
        Scroll(scrolTargPosToHide);
        view.SetActive(false);
    }

    void Update() {
        //for UI response
        if (view.activeSelf && !adm.IsInterstitialVisible()) {
            mt.updMouse();
            TouchPhase touchPhase = mt.GetMouseTouchPhase();
            if (touchPhase == TouchPhase.Began) {
                UpdActBtnTxr(CalcNewActBtnTxr());
            } else if (touchPhase == TouchPhase.Moved) {
                // Moving only cancels the selection. Sliding onto another button does not select
                // that button.
                if (actBtnTxr != null && !mt.IsMouseTouchOnTexr(actBtnTxr)) {
                    UpdActBtnTxr(null);
                }
            } else if (touchPhase == TouchPhase.Ended
                       || touchPhase == TouchPhase.Canceled
            ) {
                // Canceled also triggers the action of the button that is still active. Each
                // action handler clears the selection afterwards.
                DoTaskForActBtnTxr();
            }
        }
        AnimtScrollToTarget();
    }

    private GUITexture CalcNewActBtnTxr() {

        GUITexture result = null;

        // The close button is checked first and works even while the store is processing. The
        // other buttons cannot be picked until Processing is false.
        if (mt.IsMouseTouchOnTexr(closeBtnTxr)) {
            result = closeBtnTxr;
        } else if (!sm.Processing) {
            if (mt.IsMouseTouchOnTexr(d1BtnTxr)) {
                result = d1BtnTxr;
            } else if (mt.IsMouseTouchOnTexr(d2BtnTxr)) {
                result = d2BtnTxr;
            } else if (mt.IsMouseTouchOnTexr(d3BtnTxr)) {
                result = d3BtnTxr;
            } else if (mt.IsMouseTouchOnTexr(d5BtnTxr)) {
                result = d5BtnTxr;
            } else if (mt.IsMouseTouchOnTexr(inviteBtnTxr)) {
                result = inviteBtnTxr;
            } else if (mt.IsMouseTouchOnTexr(checkBtnTxr)) {
                result = checkBtnTxr;
            }
        }

        return result;
    }

    /// <summary>
    /// Setting the same button again does nothing. Otherwise the old button gets back its normal
    /// texture before the new one gets the highlighted version. The wide invite button uses the
    /// second background pair, and the other shop buttons use the first.
    /// </summary>
    private void UpdActBtnTxr(GUITexture newActBtnTxr) {
        if (actBtnTxr == newActBtnTxr) {
            return;
        }

        if (actBtnTxr != null) {
            if (actBtnTxr == closeBtnTxr) {
                actBtnTxr.texture = closeBtnTxr2d;
            } else if (actBtnTxr == inviteBtnTxr) {
                actBtnTxr.texture = shopBtnBg2Txr2d;
            } else if (actBtnTxr == d1BtnTxr
                       || actBtnTxr == d2BtnTxr
                       || actBtnTxr == d3BtnTxr
                       || actBtnTxr == d5BtnTxr
                       || actBtnTxr == checkBtnTxr
            ) {
                actBtnTxr.texture = shopBtnBg1Txr2d;
            }
        }
        if (newActBtnTxr != null) {
            if (newActBtnTxr == closeBtnTxr) {
                newActBtnTxr.texture = closeBtnTxr2dAct;
            } else if (newActBtnTxr == inviteBtnTxr) {
                newActBtnTxr.texture = shopBtnBg2Txr2dAct;
            } else if (newActBtnTxr == d1BtnTxr
                       || newActBtnTxr == d2BtnTxr
                       || newActBtnTxr == d3BtnTxr
                       || newActBtnTxr == d5BtnTxr
                       || newActBtnTxr == checkBtnTxr
            ) {
                newActBtnTxr.texture = shopBtnBg1Txr2dAct;
            }
        }
        actBtnTxr = newActBtnTxr;
    }

    private void DoTaskForActBtnTxr() {
        // actBtnTxr is null when the touch began off every button or left the one it started on.
        if (actBtnTxr == null) {
            return;
        }
        if (actBtnTxr == closeBtnTxr) {
            PressedCloseBtn();
        } else if (actBtnTxr == inviteBtnTxr) {
            PressedInviteBtn();
        } else if (actBtnTxr == d1BtnTxr) {
            PressedD1Btn();
        } else if (actBtnTxr == d2BtnTxr) {
            PressedD2Btn();
        } else if (actBtnTxr == d3BtnTxr) {
            PressedD3Btn();
        } else if (actBtnTxr == d5BtnTxr) {
            PressedD5Btn();
        } else if (actBtnTxr == checkBtnTxr) {
            PressedCheckBtn();
        }
    }
    
    /// <summary>
    /// The element is placed at its base rect now, and the rect is stored for Scroll. An element
    /// positioned any other way will not move with the panel.
    /// </summary>
    private void InitRectOfGuiTxr(GUITexture guiTxr, Rect guiTxrRect) {
        guiTxr.pixelInset = guiTxrRect;
        guiTxrs.Add(guiTxr);
        guiTxrRects.Add(guiTxrRect);
    }

    private void InitOffsetOfGuiTxt(GUIText guiTxt, Vector2 guiTxtOffset) {
        guiTxt.pixelOffset = guiTxtOffset;
        guiTxts.Add(guiTxt);
        guiTxtOffsets.Add(guiTxtOffset);
    }

    // for UI scroll
    private void Scroll(float x) {
        Rect pRect;
        Vector2 pVector2;
        for (int i = 0; i < guiTxrs.Count; i++) {
            pRect = guiTxrRects[i];
            guiTxrs[i].pixelInset = new Rect(pRect.x + x, pRect.y, pRect.width, pRect.height);
        }
        for (int i = 0; i < guiTxts.Count; i++) {
            pVector2 = guiTxtOffsets[i];
            guiTxts[i].pixelOffset = new Vector2(pVector2.x + x, pVector2.y);
        }
        currScrollPos = x;
    }

    // methods for public
    public void ShowShop(bool showNotEnoughRDMsg = false) {
        if (sm.Processing) {
            msgTxt.text = sm.ProcStatus;
        } else if (showNotEnoughRDMsg) {
            msgTxt.text = "You don't have enough R$!\nPlease add some first";
        } else {
            msgTxt.text = string.Empty;
        }
        view.SetActive(true);
        UpdCurrBalceTxt();
        anmtScrolTargtPos = 0f;
        animtingScroll = true;
    }

    private void ShowShopDone() {
    }

    /// <summary>
    /// Hiding only sets the target. The view is deactivated in HideShopDone once the animation
    /// reaches the off-screen offset.
    /// </summary>
    private void HideShop() {
        anmtScrolTargtPos = scrolTargPosToHide;
        animtingScroll = true;
    }

    private void HideShopDone() {
        view.SetActive(false);
    }

    /// <summary>
    /// Each frame moves the panel by speed × deltaTime toward the target, clamped so it cannot
    /// overshoot. The clamp assigns the target exactly, so the equality test below succeeds.
    /// Example: current -800, target 0, speed 1920, dt 0.02 gives -761.6.
    /// </summary>
    private void AnimtScrollToTarget() {
        if (!animtingScroll) {
            return;
        }

        float newScrollPos;
        if (anmtScrolTargtPos > currScrollPos) {
            newScrollPos = currScrollPos + scrollAnimatnVel * Time.deltaTime;
            if (newScrollPos > anmtScrolTargtPos) {
                newScrollPos = anmtScrolTargtPos;
            }
        } else {
            newScrollPos = currScrollPos - scrollAnimatnVel * Time.deltaTime;
            if (newScrollPos < anmtScrolTargtPos) {
                newScrollPos = anmtScrolTargtPos;
            }
        }
        Scroll(newScrollPos);

        if (newScrollPos == anmtScrolTargtPos) {
            animtingScroll = false;
            if (anmtScrolTargtPos == 0f) {
                ShowShopDone();
            } else if (anmtScrolTargtPos == scrolTargPosToHide) {
                HideShopDone();
            }
        }
    }

    /// <summary>
    /// Gives other components the panel root, for example to check activeSelf.
    /// </summary>
    public GameObject View {
        get {
            return this.view;
        }
    }

    public GUIText MsgTxt {
        get {
            return this.msgTxt;
        }
        set {
            this.msgTxt = value;
        }
    }

    /// <summary>
    /// The highlight is cleared so the close button shows its normal texture again the next time
    /// the panel opens.
    /// </summary>
    private void PressedCloseBtn() {
        btn1Snd.Play();
        HideShop();
        UpdActBtnTxr(null);
    }

    /// <summary>
    /// Opens an external page with the device id appended as a query parameter. Unlike the other
    /// buttons, it plays no sound.
    /// </summary>
    private void PressedInviteBtn() {
        Application.OpenURL("http://invite.example/helicopter-race/invite/?di=" + h.CalcDeviceId());
        UpdActBtnTxr(null);
    }

    /// <summary>
    /// D1, D2, D3 and D5 start the StoreManager purchases of 1000, 2250, 4000 and 10000 R$. The
    /// results come back through StoreManager, not through this method.
    /// </summary>
    private void PressedD1Btn() {
        btn1Snd.Play();
        sm.PurchaseRD1000();
        UpdActBtnTxr(null);
    }

    private void PressedD2Btn() {
        btn1Snd.Play();
        sm.PurchaseRD2250();
        UpdActBtnTxr(null);
    }

    private void PressedD3Btn() {
        btn1Snd.Play();
        sm.PurchaseRD4000();
        UpdActBtnTxr(null);
    }

    private void PressedD5Btn() {
        btn1Snd.Play();
        sm.PurchaseRD10000();
        UpdActBtnTxr(null);
    }

    /// <summary>
    /// Asks StoreManager to check for free R$. While that runs, Processing blocks the item buttons.
    /// </summary>
    private void PressedCheckBtn() {
        btn1Snd.Play();
        sm.CheckFreeRD();
        UpdActBtnTxr(null);
    }

    /// <summary>
    /// The text is "R$" joined directly to whatever GetBalanceRD returns, with no number
    /// formatting.
    /// </summary>
    public void UpdCurrBalceTxt() {
        currBalceTxt.text = "R$" + sm.GetBalanceRD();
    }

    /// <summary>
    /// On Android the four currency buttons are switched off both at the texture and at their
    /// parent object, which also hides their titles. The invite texts are replaced with the
    /// per-accept reward wording.
    /// </summary>
    private void UpdViewForAndroid() {
        if (conf.CurrPlatform != PlatformType.android) {
            return;
        }
        d1BtnTxr.enabled = false;
        d2BtnTxr.enabled = false;
        d3BtnTxr.enabled = false;
        d5BtnTxr.enabled = false;
        d1BtnTxr.transform.parent.gameObject.SetActive(false);
        d2BtnTxr.transform.parent.gameObject.SetActive(false);
        d3BtnTxr.transform.parent.gameObject.SetActive(false);
        d5BtnTxr.transform.parent.gameObject.SetActive(false);
        invtDescTxt.text = "Won't you like to get free R$?\nInvite your friends and earn R$800/accept !";
        inviteBtnTxt.text = "R$800/accept (Invite)";
    }
}
