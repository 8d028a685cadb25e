// Stand-in for Google Play billing (the GoogleIAB plug-in and its GoogleIABManager events). It
// answers unpaid: a purchase ends in purchaseFailedEvent on a later frame, unless a test's own call
// of PayNextPurchase made the next one succeed. Its product list with prices is the Catalogue that
// the host or a test gives it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GoogleSkuInfo
{
    public string productId, price;
}

public class GooglePurchase
{
    public string productId;
}

public static class GoogleIABManager
{
    public static event Action billingSupportedEvent;
    public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
    public static event Action<GooglePurchase> purchaseSucceededEvent;
    public static event Action<string, int> purchaseFailedEvent;

    internal static void Reset()
    {
        billingSupportedEvent = null;
        queryInventorySucceededEvent = null;
        purchaseSucceededEvent = null;
        purchaseFailedEvent = null;
        GoogleIAB.Catalogue = new List<GoogleSkuInfo>();
        GoogleIAB.paidNext = false;
    }

    internal static void BillingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }

    internal static void Inventory(List<GoogleSkuInfo> skus)
    {
        if (queryInventorySucceededEvent != null)
            queryInventorySucceededEvent(new List<GooglePurchase>(), skus);
    }

    internal static void Purchased(GooglePurchase p) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(p); }
    internal static void PurchaseFailed(string error, int response) { if (purchaseFailedEvent != null) purchaseFailedEvent(error, response); }
}

public static class GoogleIAB
{
    /// <summary>The store's products with their prices.</summary>
    public static List<GoogleSkuInfo> Catalogue = new List<GoogleSkuInfo>();

    internal static bool paidNext;

    /// <summary>For a test's own call only: the next purchase is paid.</summary>
    public static void PayNextPurchase() { paidNext = true; }

    public static void init(string publicKey) { Engine.later.Add(GoogleIABManager.BillingSupported); }

    public static void queryInventory(string[] skus)
    {
        List<GoogleSkuInfo> found = Catalogue.Where(s => skus.Contains(s.productId)).ToList();
        Engine.later.Add(() => GoogleIABManager.Inventory(found));
    }

    public static void purchaseProduct(string sku)
    {
        Debug.Log("GoogleIAB: purchase of " + sku + " asked");
        bool paid = paidNext;
        paidNext = false;
        if (paid)
            Engine.later.Add(() => GoogleIABManager.Purchased(new GooglePurchase { productId = sku }));
        else
            Engine.later.Add(() => GoogleIABManager.PurchaseFailed("The purchase of " + sku + " was not paid", 1));
    }

    public static void consumeProduct(string sku)
    {
        Debug.Log("GoogleIAB: " + sku + " consumed");
    }
}
