/*
 * Takes part in Google billing in a fixed order of events. Start calls init, the billing-supported
 * event asks for the inventory of the seven product ids, and the inventory result stores the
 * shop's SKUs. The handlers are attached to GoogleIABManager's static events only while the
 * component is enabled. A successful purchase is matched by product id, credited to the settings,
 * ShopScript, CheckBonusScript or the arena panel, and then consumed.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Google billing's listener, the counterpart of AmazonInAppScript: at start it asks the store for
/// the shop's products and keeps them, with their prices, in skus_save; a successful purchase is
/// credited by ShopScript's mapping and consumed.
/// </summary>
public class GoogleIABEventListener : MonoBehaviour
{
    /// <summary>
    /// This stays null until an inventory query succeeds, and each later result replaces the whole
    /// list.
    /// </summary>
    public List<GoogleSkuInfo> skus_save;

    public ShopScript shopScript;
    public PanelArenaScript panelArena;

    private GameSettingsScript settings;
    /// <summary>
    /// This is left null when the scene has no object named CheckBonus.
    /// </summary>
    private CheckBonusScript bonusScript;

    /// <summary>
    /// These ids are the ones purchaseSucceededEvent credits, so a product added here also needs a
    /// branch there.
    /// </summary>
    private static readonly string[] products = { "chest_2", "chest_7", "chest_15", "chest_40", "bonus_7", "bonus_30", "arena" };

    void Awake()
    {
        settings = GameObject.Find("GameSettings").GetComponent<GameSettingsScript>();
        if (GameObject.Find("CheckBonus"))
        {
            bonusScript = GameObject.Find("CheckBonus").GetComponent<CheckBonusScript>();
        }
    }

    /// <summary>
    /// Attaching in OnEnable and detaching in OnDisable keeps a re-enabled component from receiving
    /// each event twice.
    /// </summary>
    void OnEnable()
    {
        GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
        GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
    }

    void OnDisable()
    {
        GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
        GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
    }

    void Start()
    {
        GoogleIAB.init("YOUR_GOOGLE_PLAY_PUBLIC_KEY");
    }

    void billingSupportedEvent()
    {
        // The inventory is only queried once billing reports itself supported, and the answer
        // arrives in queryInventorySucceededEvent.
        GoogleIAB.queryInventory(products);
    }

    void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        // The purchase list is not read here, so owned but unconsumed products are not credited at
        // this point.
        skus_save = skus;
    }

    void purchaseSucceededEvent(GooglePurchase purchase)
    {
        // The chest amounts differ from the numbers in the ids: chest_2 gives 5 new chests,
        // chest_7 gives 12, chest_15 gives 25 and chest_40 gives 65.
        if (purchase.productId == "chest_2")
        {
            settings.myNewChest += 5;
            shopScript.Valid_item(ShopScript.items.chest_2);
        }
        if (purchase.productId == "chest_7")
        {
            settings.myNewChest += 12;
            shopScript.Valid_item(ShopScript.items.chest_7);
        }
        if (purchase.productId == "chest_15")
        {
            settings.myNewChest += 25;
            shopScript.Valid_item(ShopScript.items.chest_15);
        }
        if (purchase.productId == "chest_40")
        {
            settings.myNewChest += 65;
            shopScript.Valid_item(ShopScript.items.chest_40);
        }
        if (purchase.productId == "bonus_7")
        {
            bonusScript.Active_bonus("7", "bonus_7");
        }
        if (purchase.productId == "bonus_30")
        {
            bonusScript.Active_bonus("30", "bonus_30");
        }
        if (purchase.productId == "arena")
        {
            panelArena.Valid_arena();
        }
        // Every id is consumed after crediting, the arena and the bonuses too, so each product can
        // be bought again.
        GoogleIAB.consumeProduct(purchase.productId);
    }

    void purchaseFailedEvent(string error, int response)
    {
        // A failed purchase is only logged, and nothing is credited.
        Debug.Log("purchase failed: " + error);
    }
}
