/*
 * Handles in-app coin purchases through two paths, Soomla store events and U3DXT IAPXT events.
 * Awake builds the Soomla asset description from the product id array. Start publishes the
 * singleton, subscribes the handlers and initializes Soomla with those assets. BuyCoins starts a
 * purchase by array index, and each completion handler maps the product id back to that index to
 * credit Bank and report the order, so coins and Bank.bankItems share their ordering.
 */
using System;
using System.Collections.Generic;
using Soomla.Store;
using U3DXT.Core;
using U3DXT.iOS.IAP;
using UnityEngine;

public class Payments : MonoBehaviour
{
    public static Payments Instance;
    AndroidPurchase androidPurch;
    /// <summary>
    /// Product ids of the coin packs; a pack's position is the index used by BuyCoins and Bank.
    /// </summary>
    public string[] coins = new string[8]{
        "com.juicymixup.cons.pack_29",
        "com.juicymixup.cons.pack_50",
        "com.juicymixup.cons.pack_100",
        "com.juicymixup.cons.pack_150",
        "com.juicymixup.cons.pack_180",
        "com.juicymixup.cons.pack_250",
        "com.juicymixup.cons.pack_500",
        "com.juicymixup.cons.pack_1000"
    };

    void Awake()
    {
        // Created in Awake so it exists before Start passes it to SoomlaStore.Initialize.
        androidPurch = new AndroidPurchase(this.coins);
    }
    void Start()
    {
        Instance = this;

        //soomla
        StoreEvents.OnMarketPurchase += FinishBuy;
        StoreEvents.OnMarketPurchaseCancelled += CanselPurchase;

        //ios
        IAPXT.InitializationCompleted += OnInitializationCompleted;
        IAPXT.InitializationFailed += OnInitializationFailed;
        IAPXT.TransactionCompleted += OnTransactionCompleted;
        IAPXT.TransactionFailed += OnTransactionFailed;
        IAPXT.DownloadUpdated += OnDownloadUpdated;
        IAPXT.RestorationCompleted += OnRestorationCompleted;
        IAPXT.RestorationFailed += OnRestorationFailed;

        SoomlaStore.Initialize(this.androidPurch);
    }
    void OnDestroy()
    {

    }

    public void BuyCoins(int id)
    {
        // A purchase starts only when the Facebook controller reports a working server connection;
        // otherwise the no-internet alert is shown.
        if (FacebookInterface.Instance.facebookController.IsConnectionToServerOk())
        {
            // id indexes coins, so it must be 0 to 7.
            SoomlaStore.BuyMarketItem(coins[id], "access");
        }
        else
        {
            Alert.Instance.ShowMessage(Localization.t("no_internet"), "", null);
        }
    }

    void OnInitializationCompleted(object sender, InitializationEventArgs e)
    {
        Debug.Log("InitializationCompleted");
    }
    void OnInitializationFailed(object sender, InitializationEventArgs e)
    {
        Debug.Log("InitializationFailed: " + U3DXT.Utils.Json.Serialize(e.invalidIDs));
        // After a failed initialization, IAPXT is initialized again with the same product ids.
        IAPXT.Init(coins);
    }
    void OnTransactionCompleted(object sender, TransactionEventArgs e)
    {
        Debug.Log("TransactionCompleted: " + e.productID + ", " + e.quantity);
        Debug.Log("Transaction Receipt: " + e.transaction.transactionReceipt.Uuid);

        // Array.IndexOf turns the product id back into its pack index; Bank gets the receipt id,
        // and tracking gets the base64 receipt bytes with the pack's tier.
        Bank.Instance.BuyItemFinish(Array.IndexOf(coins, e.productID), e.transaction.transactionReceipt.Uuid);
        RenatusTrackingController.SendOrder(Convert.ToBase64String(e.transaction.transactionReceipt.ToByteArray()), Bank.Instance.bankItems[Array.IndexOf(coins, e.productID)].tier);
    }
    void OnTransactionFailed(object sender, TransactionEventArgs e)
    {

    }
    void OnDownloadUpdated(object sender, DownloadEventArgs e)
    {
        // Only the first entry of the downloads list is logged.
        Debug.Log("DownloadUpdated: " + e.downloads[0].downloadState + ", " + e.downloads[0].progress);
    }
    void OnRestorationCompleted(object sender, EventArgs e)
    {
        Debug.Log("RestorationCompleted");
    }
    void OnRestorationFailed(object sender, U3DXTErrorEventArgs e)
    {
        Debug.Log("RestorationFailed: " + e.domain + ", " + e.code + ", " + e.description);
    }
    #region Android

    private void FinishBuy(PurchasableVirtualItem pvi, string payload, Dictionary<string, string> extra)
    {
        // Braces are doubled to escape them in string.Format; the result is only logged.
        string receiptObj = string.Format("{{\"productID\":\"{0}\", \"receipt\":\"{1}\"}}", pvi.Name, extra["purchaseToken"]);
        Debug.LogError(receiptObj);
        // A product name not in coins is only logged; a known one credits Bank with the purchase
        // token as receipt and reports it with the pack tier.
        if (Array.IndexOf(coins, pvi.Name) < 0)
        {
            Debug.Log("error buy");
        }
        else
        {
            Bank.Instance.BuyItemFinish(Array.IndexOf(coins, pvi.Name), extra["purchaseToken"]);
            RenatusTrackingController.SendOrder(extra["purchaseToken"], Bank.Instance.bankItems[Array.IndexOf(coins, pvi.Name)].tier);
        }
    }

    private void CanselPurchase(PurchasableVirtualItem pvi)
    {
        string receiptObj = string.Format("{{\"productID\":\"{0}\", \"receipt\":\"{1}\"}}", pvi.Name, "stub handler");
    }
    #endregion
}

#region android
/// <summary>
/// Soomla asset description with one Coins currency and one currency pack per product id, and no
/// goods or categories.
/// </summary>
public class AndroidPurchase : IStoreAssets
{
    Soomla.Store.VirtualCurrency key;
    List<Soomla.Store.VirtualCurrencyPack> keyPacks;

    public AndroidPurchase(string[] data)
    {
        key = new Soomla.Store.VirtualCurrency("Coins", "", "com.juicymixup");
        keyPacks = new List<VirtualCurrencyPack>();

        for (int i = 0; i < data.Length; i++)
        {
            // Each pack uses the lowercased product id as name, item id and market product id,
            // gives 1 unit of the currency whose item id matches the one above, and carries a
            // market price of 20.
            VirtualCurrencyPack c = new VirtualCurrencyPack(data[i].ToLower(), "Test", data[i].ToLower(), 1, "com.juicymixup", new PurchaseWithMarket(data[i].ToLower(), 20));
            keyPacks.Add(c);
        }
    }
    public int GetVersion()
    {
        return 1;
    }

    public Soomla.Store.VirtualCurrency[] GetCurrencies()
    {
        return new Soomla.Store.VirtualCurrency[] { 
            key
        };
    }

    public Soomla.Store.VirtualGood[] GetGoods()
    {       
        return new Soomla.Store.VirtualGood[] 
        { 

        };
    }

    public Soomla.Store.VirtualCurrencyPack[] GetCurrencyPacks()
    {
        return (keyPacks).ToArray();
    }

    public Soomla.Store.VirtualCategory[] GetCategories()
    {
        return new Soomla.Store.VirtualCategory[] { 
        
        };
    }
}
#endregion
