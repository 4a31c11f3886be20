// Plain stand-in for the Soomla store: the store's items, balances kept in PlayerPrefs, and a billing market that pays only when told to.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Soomla {
	public interface IStoreAssets {
		int GetVersion();
		VirtualCurrency[] GetCurrencies();
		VirtualGood[] GetGoods();
		VirtualCurrencyPack[] GetCurrencyPacks();
		VirtualCategory[] GetCategories();
		NonConsumableItem[] GetNonConsumableItems();
	}

	public abstract class VirtualItem {
		public string Name { get; private set; }
		public string Description { get; private set; }
		public string ItemId { get; private set; }

		protected VirtualItem(string name, string description, string itemId) {
			Name = name;
			Description = description;
			ItemId = itemId;
		}
	}

	public class VirtualCurrency : VirtualItem {
		public VirtualCurrency(string name, string description, string itemId) : base(name, description, itemId) { }
	}

	public abstract class PurchasableVirtualItem : VirtualItem {
		public PurchaseType PurchaseType { get; private set; }

		protected PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId) {
			PurchaseType = purchaseType;
		}
	}

	public class VirtualCurrencyPack : PurchasableVirtualItem {
		public int CurrencyAmount { get; private set; }
		public string CurrencyItemId { get; private set; }

		public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount, string currencyItemId, PurchaseType purchaseType)
			: base(name, description, itemId, purchaseType) {
			CurrencyAmount = currencyAmount;
			CurrencyItemId = currencyItemId;
		}
	}

	public abstract class VirtualGood : PurchasableVirtualItem {
		protected VirtualGood(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType) { }
	}

	public class SingleUseVG : VirtualGood {
		public SingleUseVG(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType) { }
	}

	public class NonConsumableItem : PurchasableVirtualItem {
		public NonConsumableItem(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType) { }
	}

	public class VirtualCategory {
		public string Name { get; private set; }
		public List<string> GoodItemIds { get; private set; }

		public VirtualCategory(string name, List<string> goodItemIds) {
			Name = name;
			GoodItemIds = goodItemIds;
		}
	}

	public abstract class PurchaseType { }

	public class PurchaseWithMarket : PurchaseType {
		public MarketItem MarketItem { get; private set; }

		public PurchaseWithMarket(string productId, double price) : this(new MarketItem(productId, MarketItem.Consumable.CONSUMABLE, price)) { }

		public PurchaseWithMarket(MarketItem marketItem) {
			MarketItem = marketItem;
		}
	}

	public class PurchaseWithVirtualItem : PurchaseType {
		public string TargetItemId { get; private set; }
		public int Amount { get; private set; }

		public PurchaseWithVirtualItem(string targetItemId, int amount) {
			TargetItemId = targetItemId;
			Amount = amount;
		}
	}

	public class MarketItem {
		public enum Consumable { NONCONSUMABLE, CONSUMABLE }

		public string ProductId { get; private set; }
		public Consumable ConsumableType { get; private set; }
		public double Price { get; private set; }

		public MarketItem(string productId, Consumable consumableType, double price) {
			ProductId = productId;
			ConsumableType = consumableType;
			Price = price;
		}
	}

	public static class StoreController {
		public static bool Initialized;
		internal static Dictionary<string, VirtualItem> Items = new Dictionary<string, VirtualItem>();

		/// <summary>
		/// Only the id-to-item map is filled here; the version and the categories are never read,
		/// while Soomla also registers the categories.
		/// </summary>
		public static void Initialize(IStoreAssets assets) {
			Items.Clear();
			foreach (VirtualItem item in assets.GetCurrencies()) Items[item.ItemId] = item;
			foreach (VirtualItem item in assets.GetGoods()) Items[item.ItemId] = item;
			foreach (VirtualItem item in assets.GetCurrencyPacks()) Items[item.ItemId] = item;
			foreach (VirtualItem item in assets.GetNonConsumableItems()) Items[item.ItemId] = item;
			Initialized = true;
		}
	}

	public static class StoreInventory {
		private static string Key(string itemId) {
			return "soomla.balance." + itemId;
		}

		/// <summary>
		/// Balances are kept under a plain PlayerPrefs key in this stub, while Soomla keeps them in
		/// its own storage.
		/// </summary>
		public static int GetItemBalance(string itemId) {
			return PlayerPrefs.GetInt(Key(itemId), 0);
		}

		public static void GiveItem(string itemId, int amount) {
			PlayerPrefs.SetInt(Key(itemId), GetItemBalance(itemId) + amount);
			PlayerPrefs.Save();
		}

		// A balance never goes below zero.
		public static void TakeItem(string itemId, int amount) {
			PlayerPrefs.SetInt(Key(itemId), Math.Max(0, GetItemBalance(itemId) - amount));
			PlayerPrefs.Save();
		}

		// Only items bought through the market are sold here; the market answers on a later frame.
		public static void BuyItem(string itemId) {
			VirtualItem item;
			if (!StoreController.Items.TryGetValue(itemId, out item) || !(item is PurchasableVirtualItem pvi) || !(pvi.PurchaseType is PurchaseWithMarket)) {
				StoreEvents.UnexpectedError("No market item " + itemId);
				return;
			}
			new GameObject("MarketAnswer").AddComponent<MarketAnswer>().Item = pvi;
		}
	}

	public static class StoreEvents {
		public static event Action<PurchasableVirtualItem, string> OnMarketPurchase;
		public static event Action<PurchasableVirtualItem> OnMarketPurchaseCancelled;
		public static event Action<string> OnUnexpectedErrorInStore;

		internal static void Purchased(PurchasableVirtualItem pvi) {
			if (OnMarketPurchase != null) OnMarketPurchase(pvi, string.Empty);
		}

		internal static void Cancelled(PurchasableVirtualItem pvi) {
			if (OnMarketPurchaseCancelled != null) OnMarketPurchaseCancelled(pvi);
		}

		internal static void UnexpectedError(string message) {
			if (OnUnexpectedErrorInStore != null) OnUnexpectedErrorInStore(message);
		}
	}

	// The billing stand-in: unpaid (the purchase is cancelled) unless set to pay.
	public static class Market {
		public static bool Pays;
	}

	// Answers one market purchase in the first frame after it was asked.
	internal class MarketAnswer : MonoBehaviour {
		public PurchasableVirtualItem Item;
		private float askedAt = Time.time;

		/// <summary>
		/// No billing screen is shown: Market.Pays alone decides the outcome, where under Soomla
		/// the platform market's purchase flow decides it.
		/// </summary>
		void Update() {
			if (Time.time <= askedAt) return;
			Destroy(gameObject);
			if (!Market.Pays) {
				Debug.Log("Market: purchase of " + Item.ItemId + " cancelled");
				StoreEvents.Cancelled(Item);
				return;
			}
			VirtualCurrencyPack pack = Item as VirtualCurrencyPack;
			if (pack != null) StoreInventory.GiveItem(pack.CurrencyItemId, pack.CurrencyAmount);
			Debug.Log("Market: purchase of " + Item.ItemId + " paid");
			StoreEvents.Purchased(Item);
		}
	}
}
