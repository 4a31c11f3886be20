using UnityEngine;

using Soomla;

/// <summary>
/// Item catalogue handed to Soomla through IStoreAssets. Every entry is a static object built once,
/// when the class is first used. The getters below return a new array on each call, but the items
/// inside are always the same objects. The item ids inside the constructors are written as
/// literals, not as the *_ITEM_ID constants, so renaming an id means changing both places.
/// </summary>
public class GameStoreAssets : IStoreAssets {
	/// <summary>
	/// Market product ids, passed to PurchaseWithMarket below. The pack ids are given to
	/// PurchaseWithMarket directly. The NONCONS ids go through a MarketItem marked NONCONSUMABLE.
	/// </summary>
	public const string RD_1000_PACK_PRODUCT_ID = "hr_rd_1000";
	public const string RD_2250_PACK_PRODUCT_ID = "hr_rd_2250";
	public const string RD_4000_PACK_PRODUCT_ID = "hr_rd_4000";
	public const string RD_10000_PACK_PRODUCT_ID = "hr_rd_10000";
	public const string EXT1_PACK_PRODUCT_ID = "hr_ext_1";
	public const string EXT2_PACK_PRODUCT_ID = "hr_ext_2";
	public const string EXT3_PACK_PRODUCT_ID = "hr_ext_3";
	public const string NO_ADDS_NONCONS_PRODUCT_ID = "hr_no_ads";
	public const string EXT1_NONCONS_PRODUCT_ID = "hr_ncext_1";
	public const string EXT2_NONCONS_PRODUCT_ID = "hr_ncext_2";
	public const string EXT3_NONCONS_PRODUCT_ID = "hr_ncext_3";
	
	/** Virtual Currencies **/
	public const string RD_CURRENCY_ITEM_ID = "rd_currency";
	
	/** Virtual Goods **/
	public const string POWER_GOOD_ITEM_ID = "power_good";
	public const string EXT1_GOOD_ITEM_ID = "ext1_good";
	public const string EXT2_GOOD_ITEM_ID = "ext2_good";
	public const string EXT3_GOOD_ITEM_ID = "ext3_good";

	/** Virtual Currency Packs **/
	public const string RD_1000_PACK_ITEM_ID = "rd_1000_pack";
	public const string RD_2250_PACK_ITEM_ID = "rd_2250_pack";
	public const string RD_4000_PACK_ITEM_ID = "rd_4000_pack";
	public const string RD_10000_PACK_ITEM_ID = "rd_10000_pack";
	public const string EXT1_PACK_ITEM_ID = "ext1_pack";
	public const string EXT2_PACK_ITEM_ID = "ext2_pack";
	public const string EXT3_PACK_ITEM_ID = "ext3_pack";
	
	/** Non-Consumable Items **/
	public const string NO_ADDS_NONCONS_ITEM_ID = "no_ads_noncons";
	public const string EXT1_NONCONS_ITEM_ID = "ext1_noncons";
	public const string EXT2_NONCONS_ITEM_ID = "ext2_noncons";
	public const string EXT3_NONCONS_ITEM_ID = "ext3_noncons";
	
    /** Virtual Currencies **/

    public static VirtualCurrency RD_CURRENCY = new VirtualCurrency(
        "R$",																			// Name
        string.Empty,																	// Description
        "rd_currency"																	// Item id
    );
	
	/** Virtual Currency Packs **/

	public static VirtualCurrencyPack RD_1000_PACK = new VirtualCurrencyPack(
		 "R$1,000",												  						// Name
        "Get R$1,000 which you can use to buy products/services in the game.",  		// Description
        "rd_1000_pack",													        		// Item id
        1000,																			// Number of currencies in the pack
        "rd_currency",																	// The currency associated with this pack
		new PurchaseWithMarket(
			RD_1000_PACK_PRODUCT_ID, 
			0.99
		)
    );

	/// <summary>
	/// Larger packs give more R$ per unit of price: 1000/0.99 ≈ 1010, 2250/1.99 ≈ 1131, 4000/2.99 ≈
	/// 1338 and 10000/4.99 ≈ 2004.
	/// </summary>
	public static VirtualCurrencyPack RD_2250_PACK = new VirtualCurrencyPack(
		 "R$2,250",												  						// Name
        "Get R$2,250 which you can use to buy products/services in the game.",  		// Description
        "rd_2250_pack",													        		// Item id
        2250,																			// Number of currencies in the pack
        "rd_currency",																	// The currency associated with this pack
		new PurchaseWithMarket(
			RD_2250_PACK_PRODUCT_ID, 
			1.99
		)
    );

	public static VirtualCurrencyPack RD_4000_PACK = new VirtualCurrencyPack(
		 "R$4,000",												  						// Name
        "Get R$4,000 which you can use to buy products/services in the game.",  		// Description
        "rd_4000_pack",													        		// Item id
        4000,																			// Number of currencies in the pack
        "rd_currency",																	// The currency associated with this pack
		new PurchaseWithMarket(
			RD_4000_PACK_PRODUCT_ID, 
			2.99
		)
    );

	public static VirtualCurrencyPack RD_10000_PACK = new VirtualCurrencyPack(
		 "R$10,000",												  						// Name
        "Get R$10,000 which you can use to buy products/services in the game.",  		// Description
        "rd_10000_pack",													        	// Item id
        10000,																			// Number of currencies in the pack
        "rd_currency",																	// The currency associated with this pack
		new PurchaseWithMarket(
			RD_10000_PACK_PRODUCT_ID, 
			4.99
		)
    );
	
	/// <summary>
	/// The EXT packs have an empty name and description and credit 1 rd_currency each. They differ
	/// from one another only in item id and product id; all three cost 0.99.
	/// </summary>
	public static VirtualCurrencyPack EXT1_PACK = new VirtualCurrencyPack(
		 string.Empty,												  					// Name
        string.Empty,  																	// Description
        "ext1_pack",													        		// Item id
        1,																				// Number of currencies in the pack (dummy)
        "rd_currency",																	// The currency associated with this pack (dummy)
		new PurchaseWithMarket(
			EXT1_PACK_PRODUCT_ID, 
			0.99
		)
    );
	
	public static VirtualCurrencyPack EXT2_PACK = new VirtualCurrencyPack(
		 string.Empty,												  					// Name
        string.Empty,  																	// Description
        "ext2_pack",													        		// Item id
        1,																				// Number of currencies in the pack (dummy)
        "rd_currency",																	// The currency associated with this pack (dummy)
		new PurchaseWithMarket(
			EXT2_PACK_PRODUCT_ID, 
			0.99
		)
    );
	
	public static VirtualCurrencyPack EXT3_PACK = new VirtualCurrencyPack(
		 string.Empty,												  					// Name
        string.Empty,  																	// Description
        "ext3_pack",													        		// Item id
        1,																				// Number of currencies in the pack (dummy)
        "rd_currency",																	// The currency associated with this pack (dummy)
		new PurchaseWithMarket(
			EXT3_PACK_PRODUCT_ID, 
			0.99
		)
    );
	
	/** Virtual Goods **/
	
    public static VirtualGood POWER_GOOD = new SingleUseVG(
        "Power",																		// Name
        "Gives helicopter power",														// Description
        "power_good",																	// Item id
        new PurchaseWithVirtualItem(
			"rd_currency",																// The associated currency
			1000																		// Amount of money needed
		)
    );
	
    /// <summary>
    /// POWER_GOOD costs 1000 rd_currency, which is exactly what RD_1000_PACK grants. The EXT goods
    /// cost 1 each and have no name or description.
    /// </summary>
    public static VirtualGood EXT1_GOOD = new SingleUseVG(
        string.Empty,																	// Name
        string.Empty,																	// Description
        "ext1_good",																	// Item id
        new PurchaseWithVirtualItem(
			"rd_currency",																// The associated currency
			1																			// Amount money equired (dummy)
		)
    );
	 
    public static VirtualGood EXT2_GOOD = new SingleUseVG(
        string.Empty,																	// Name
        string.Empty,																	// Description
        "ext2_good",																	// Item id
        new PurchaseWithVirtualItem(
			"rd_currency",																// The associated currency
			1																			// Amount money equired (dummy)
		)
    );
	 
    /// <summary>
    /// The goods must stay declared above GENERAL_CATEGORY. Static initializers run in textual
    /// order and the category reads their ItemId, so a good declared below it would still be null
    /// there and throw.
    /// </summary>
    public static VirtualGood EXT3_GOOD = new SingleUseVG(
        string.Empty,																	// Name
        string.Empty,																	// Description
        "ext3_good",																	// Item id
        new PurchaseWithVirtualItem(
			"rd_currency",																// The associated currency
			1																			// Amount money equired (dummy)
		)
    );

		
	/** Virtual Categories **/
    public static VirtualCategory GENERAL_CATEGORY = new VirtualCategory(
        "General", new System.Collections.Generic.List<string>() { 						// Name
          POWER_GOOD.ItemId, EXT1_GOOD.ItemId, EXT2_GOOD.ItemId, EXT3_GOOD.ItemId		// Goods
        }
    );

	
	/** Non-Consumable Items **/
	public static NonConsumableItem NO_ADDS_NONCONS = new NonConsumableItem (
		"No Ads",																        // Name
		"Removes ads",  												  				// Description																
		"no_ads_noncons",																// Item id
		new PurchaseWithMarket(															// Purchase type (using the market)
			new MarketItem(																// setter for initialization with market item
				NO_ADDS_NONCONS_PRODUCT_ID,      										// Product ID
				MarketItem.Consumable.NONCONSUMABLE,									// Type is NON-CONSUMABLE
				1.99																	// Price
        	)
		)
	);
	
	/// <summary>
	/// Same market price and type as No Ads (1.99, NONCONSUMABLE), with an empty name and
	/// description.
	/// </summary>
	public static NonConsumableItem EXT1_NONCONS = new NonConsumableItem (
		string.Empty,																	// Name
		string.Empty,  																	// Description																
		"ext1_noncons",																	// Item id
		new PurchaseWithMarket(															// Purchase type (using the market)
			new MarketItem(																// setter for initialization with market item
				EXT1_NONCONS_PRODUCT_ID,      											// Product ID
				MarketItem.Consumable.NONCONSUMABLE,									// Type is NON-CONSUMABLE
				1.99																	// Price
        	)
		)
	);

	public static NonConsumableItem EXT2_NONCONS = new NonConsumableItem (
		string.Empty,																	// Name
		string.Empty,  																	// Description																
		"ext2_noncons",																	// Item id
		new PurchaseWithMarket(															// Purchase type (using the market)
			new MarketItem(																// setter for initialization with market item
				EXT2_NONCONS_PRODUCT_ID,      											// Product ID
				MarketItem.Consumable.NONCONSUMABLE,									// Type is NON-CONSUMABLE
				1.99																	// Price
        	)
		)
	);

	public static NonConsumableItem EXT3_NONCONS = new NonConsumableItem (
		string.Empty,																	// Name
		string.Empty,  																	// Description																
		"ext3_noncons",																	// Item id
		new PurchaseWithMarket(															// Purchase type (using the market)
			new MarketItem(																// setter for initialization with market item
				EXT3_NONCONS_PRODUCT_ID,      											// Product ID
				MarketItem.Consumable.NONCONSUMABLE,									// Type is NON-CONSUMABLE
				1.99																	// Price
        	)
		)
	);

    /// <summary>
    /// Always 0; nothing here changes it when the items above change.
    /// </summary>
    public int GetVersion() {
        return 0;
    }

    public VirtualCurrency[] GetCurrencies() {
        return new VirtualCurrency[]{RD_CURRENCY};
    }

    /// <summary>
    /// The same four goods, in the same order, that GENERAL_CATEGORY lists by item id. A good added
    /// to one list and not the other leaves the two out of step.
    /// </summary>
    public VirtualGood[] GetGoods() {
        return new VirtualGood[] {POWER_GOOD, EXT1_GOOD, EXT2_GOOD, EXT3_GOOD};
    }

    /// <summary>
    /// All seven packs, including the three EXT packs that grant 1 unit each.
    /// </summary>
    public VirtualCurrencyPack[] GetCurrencyPacks() {
        return new VirtualCurrencyPack[] {RD_1000_PACK, RD_2250_PACK, RD_4000_PACK, RD_10000_PACK, 
		EXT1_PACK, EXT2_PACK, EXT3_PACK};
    }
 
    public VirtualCategory[] GetCategories() {
        return new VirtualCategory[]{GENERAL_CATEGORY};
    }
	
	/// <summary>
	/// All four non-consumables: No Ads and the three EXT items.
	/// </summary>
	public NonConsumableItem[] GetNonConsumableItems() {
		return new NonConsumableItem[] {NO_ADDS_NONCONS, 
			EXT1_NONCONS, EXT2_NONCONS, EXT3_NONCONS};
	}
}
