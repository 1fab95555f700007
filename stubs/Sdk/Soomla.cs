// Stand-in for the Soomla.Store Android billing SDK: no store; every purchase answers unpaid unless a test pays the next one.
using System;
using System.Collections.Generic;

namespace Soomla.Store
{
    public interface IStoreAssets
    {
        int GetVersion();
        VirtualCurrency[] GetCurrencies();
        VirtualGood[] GetGoods();
        VirtualCurrencyPack[] GetCurrencyPacks();
        VirtualCategory[] GetCategories();
    }

    public class VirtualCurrency
    {
        public string Name;
        public string ItemId;

        /// <summary>
        /// The description is dropped here, whereas Soomla's virtual items keep it as their
        /// Description.
        /// </summary>
        public VirtualCurrency(string name, string description, string itemId)
        {
            Name = name;
            ItemId = itemId;
        }
    }

    public abstract class PurchasableVirtualItem
    {
        public string Name;
        public string ItemId;
        public PurchaseType PurchaseType;

        protected PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType)
        {
            Name = name;
            ItemId = itemId;
            PurchaseType = purchaseType;
        }
    }

    public class VirtualCurrencyPack : PurchasableVirtualItem
    {
        public int CurrencyAmount;
        public string CurrencyItemId;

        public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount, string currencyItemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType)
        {
            CurrencyAmount = currencyAmount;
            CurrencyItemId = currencyItemId;
        }
    }

    public abstract class VirtualGood : PurchasableVirtualItem
    {
        protected VirtualGood(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType)
        {
        }
    }

    public class VirtualCategory
    {
    }

    public abstract class PurchaseType
    {
    }

    public class PurchaseWithMarket : PurchaseType
    {
        public string ProductId;
        public double Price;

        public PurchaseWithMarket(string productId, double price)
        {
            ProductId = productId;
            Price = price;
        }
    }

    public static class StoreEvents
    {
        public static event Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase;
        public static event Action<PurchasableVirtualItem> OnMarketPurchaseCancelled;

        internal static void MarketPurchase(PurchasableVirtualItem item, string payload, Dictionary<string, string> extra)
        {
            if (OnMarketPurchase != null)
                OnMarketPurchase(item, payload, extra);
        }

        internal static void MarketPurchaseCancelled(PurchasableVirtualItem item)
        {
            if (OnMarketPurchaseCancelled != null)
                OnMarketPurchaseCancelled(item);
        }
    }

    public static class SoomlaStore
    {
        private static IStoreAssets assets;
        private static bool payNext;

        public static void Initialize(IStoreAssets storeAssets)
        {
            assets = storeAssets;
            UnityEngine.Debug.Log("SoomlaStore: initialized with " + assets.GetCurrencyPacks().Length + " currency packs");
        }

        // For tests: the next purchase is paid.
        public static void PayNextPurchase()
        {
            payNext = true;
        }

        public static void BuyMarketItem(string productId, string payload)
        {
            VirtualCurrencyPack pack = null;
            if (assets != null)
            {
                foreach (VirtualCurrencyPack p in assets.GetCurrencyPacks())
                {
                    PurchaseWithMarket market = p.PurchaseType as PurchaseWithMarket;
                    if (market != null && market.ProductId == productId)
                        pack = p;
                }
            }
            if (pack == null)
            {
                UnityEngine.Debug.Log("SoomlaStore: unknown product " + productId);
                return;
            }

            // Unlike Soomla, which opens the Google Play purchase flow and answers later, this
            // stub answers before returning. The purchase is paid only after PayNextPurchase, and
            // even then OnMarketPurchase fires without adding the pack's currency to any balance,
            // which Soomla's store inventory does on a market purchase.
            bool paid = payNext;
            payNext = false;
            if (paid)
            {
                UnityEngine.Debug.Log("SoomlaStore: " + productId + " paid");
                StoreEvents.MarketPurchase(pack, payload, new Dictionary<string, string> { { "purchaseToken", Guid.NewGuid().ToString() } });
            }
            else
            {
                UnityEngine.Debug.Log("SoomlaStore: " + productId + " not paid");
                StoreEvents.MarketPurchaseCancelled(pack);
            }
        }
    }
}
