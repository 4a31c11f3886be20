/*
 * Keeps the player's R$ balance in the store inventory and reports every step to the shop screen.
 * Awake sets up the store once and subscribes to its purchase events. A pack purchase marks the
 * manager busy, writes a status to ShopGUI's message text and asks the store to buy. Whichever
 * event answers then clears the busy state and shows the outcome with the new balance. Free R$
 * come from a web check keyed by the device id and are credited per accepted invitation. Every
 * message goes to the object named ShopGUI, so that object must be in the scene.
 */
using System.Collections;
using SimpleJSON;
using Soomla;
using UnityEngine;

// R$ balance, purchases of R$ packs through the market, and free R$ for accepted invitations.
public class StoreManager : MonoBehaviour {

    /// <summary>
    /// True from purchase until one of the three store events calls endPurchase; procStatus holds
    /// the status text for that same span.
    /// </summary>
    bool processing;
    string procStatus;

    void Awake() {
        // Initialized is static, so the store is set up only by the first manager; each later
        // scene that builds a StoreManager reuses it.
        if (!StoreController.Initialized) {
            StoreController.Initialize(new GameStoreAssets());
        }
        processing = false;
        procStatus = string.Empty;
        // The events are static, so they are removed again in OnDestroy; otherwise a destroyed
        // scene's manager would still be called on a later purchase.
        StoreEvents.OnMarketPurchase += onMarketPurchase;
        StoreEvents.OnMarketPurchaseCancelled += onMarketPurchaseCancelled;
        StoreEvents.OnUnexpectedErrorInStore += onUnexpectedErrorInStore;
    }

    void OnDestroy() {
        StoreEvents.OnMarketPurchase -= onMarketPurchase;
        StoreEvents.OnMarketPurchaseCancelled -= onMarketPurchaseCancelled;
        StoreEvents.OnUnexpectedErrorInStore -= onUnexpectedErrorInStore;
    }

    public bool Processing {
        get { return processing; }
    }

    public string ProcStatus {
        get { return procStatus; }
    }

    public int GetBalanceRD() {
        return StoreInventory.GetItemBalance(GameStoreAssets.RD_CURRENCY_ITEM_ID);
    }

    public void EarnRD(int amount, EarnRdType type) {
        StoreInventory.GiveItem(GameStoreAssets.RD_CURRENCY_ITEM_ID, amount);
    }

    // False, and nothing taken, when the balance is short.
    public bool SpendRD(int amount) {
        // An amount equal to the balance is allowed: with a balance of 500, SpendRD(500) returns
        // true and leaves 0.
        if (GetBalanceRD() < amount) {
            return false;
        }
        StoreInventory.TakeItem(GameStoreAssets.RD_CURRENCY_ITEM_ID, amount);
        return true;
    }

    public void PurchaseRD1000() {
        purchase(GameStoreAssets.RD_1000_PACK);
    }

    public void PurchaseRD2250() {
        purchase(GameStoreAssets.RD_2250_PACK);
    }

    public void PurchaseRD4000() {
        purchase(GameStoreAssets.RD_4000_PACK);
    }

    public void PurchaseRD10000() {
        purchase(GameStoreAssets.RD_10000_PACK);
    }

    public void CheckFreeRD() {
        StartCoroutine(checkFreeRD());
    }

    void purchase(VirtualCurrencyPack pack) {
        processing = true;
        procStatus = "Processing purchase of " + pack.Name + " . .";
        // shopGui looks up ShopGUI by name on every call, so a scene without it fails here.
        shopGui().MsgTxt.text = procStatus;
        // The result comes back later through one of the subscribed events, which end in
        // endPurchase.
        StoreInventory.BuyItem(pack.ItemId);
    }

    void onMarketPurchase(PurchasableVirtualItem item, string payload) {
        endPurchase("You bought " + item.Name + "!");
    }

    void onMarketPurchaseCancelled(PurchasableVirtualItem item) {
        endPurchase("Purchase of " + item.Name + " cancelled");
    }

    void onUnexpectedErrorInStore(string message) {
        endPurchase("Error: " + message);
    }

    /// <summary>
    /// Bought, cancelled and failed purchases all end here: the busy state is cleared and the shown
    /// balance is refreshed.
    /// </summary>
    void endPurchase(string msg) {
        processing = false;
        procStatus = string.Empty;
        ShopGUI shop = shopGui();
        shop.MsgTxt.text = msg;
        shop.UpdCurrBalceTxt();
    }

    IEnumerator checkFreeRD() {
        ShopGUI shop = shopGui();
        string url = "http://play.games.example/helicopter-race/check-free-rd/?di=" + WWW.EscapeURL(Helper.Instance.CalcDeviceId());
        WWW www = new WWW(url);
        shop.MsgTxt.text = "Processing . .";
        // Waits until the request is done before reading error or text.
        yield return www;
        if (string.IsNullOrEmpty(www.error)) {
            JSONNode respN = JSON.Parse(www.text);
            if (respN["status"].Value == "success") {
                int accepts = int.Parse(respN["accepts"].Value);
                // Each accept is worth 800 on Android and 250 elsewhere, so 3 accepts on Android
                // give 2400.
                int earn = accepts * (Config.Instance.CurrPlatform == PlatformType.android ? 800 : 250);
                // Zero accepts since the last check give no credit, only a message.
                if (earn > 0) {
                    EarnRD(earn, EarnRdType.from_friend);
                    shop.UpdCurrBalceTxt();
                    shop.MsgTxt.text = "You earned R$" + earn + "!";
                } else {
                    shop.MsgTxt.text = "No new accepted invitations yet";
                }
            } else {
                shop.MsgTxt.text = "Error: " + respN["error"].Value;
            }
        } else {
            shop.MsgTxt.text = "Error: Please check internet connection";
        }
    }

    ShopGUI shopGui() {
        return GameObject.Find("ShopGUI").GetComponent<ShopGUI>();
    }
}
