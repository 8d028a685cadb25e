/*
 * Handles Amazon in-app purchases for an object kept across scene loads. Purchase sends a request
 * for a SKU and registers EventHandler for the response. On a SUCCESSFUL status the handler grants
 * chests in the shared game settings or activates a bonus, unregisters itself and reports the
 * receipt as fulfilled. A user-data request is also sent once at Start.
 */
using UnityEngine;
using System;

public class AmazonInAppScript : MonoBehaviour
{
	private   com.amazon.device.iap.cpt.IAmazonIapV2 iapService;

    private GameSettingsScript settings;
    public  static  bool exist = false;
    public CheckBonusScript bonusScript;
    
       // Use this for initialization
   void Awake ()
   {
        if (!exist)
        {
            exist = true;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
		iapService = com.amazon.device.iap.cpt.AmazonIapV2Impl.Instance;
        settings = GameObject.Find("GameSettings").GetComponent<GameSettingsScript>();
        // The bonus script is only looked up when an object named CheckBonus exists at Awake;
        // otherwise bonusScript keeps any value assigned in the Inspector.
        if (GameObject.Find("CheckBonus"))
        {
            bonusScript = GameObject.Find("CheckBonus").GetComponent<CheckBonusScript>();
        }
   }
    // Use this for initialization
   void Start()
   {
       UserData();
   }

   void Update()
   {
   }
	public void UserData()
	{
		com.amazon.device.iap.cpt.IAmazonIapV2 iapService = com.amazon.device.iap.cpt.AmazonIapV2Impl.Instance;
		com.amazon.device.iap.cpt.RequestOutput getUserDataResponse = iapService.GetUserData();
		string getUserDataRequestId = getUserDataResponse.RequestId;
	}

	public void Purchase(string sku)
	{
		com.amazon.device.iap.cpt.SkuInput skuInput = new com.amazon.device.iap.cpt.SkuInput();
		// Concatenating with string.Empty turns a null sku into an empty string instead of passing
		// null.
		skuInput.Sku = string.Empty + sku;
		com.amazon.device.iap.cpt.RequestOutput response = iapService.Purchase(skuInput);
		string requestId = response.RequestId;
		// Removing first means a second Purchase call does not register EventHandler twice,
		// provided the service matches delegates by equality; in C#, delegates over the same
		// method and target compare equal.
		iapService.RemovePurchaseResponseListener(new com.amazon.device.iap.cpt.PurchaseResponseDelegate(EventHandler));
		iapService.AddPurchaseResponseListener(new com.amazon.device.iap.cpt.PurchaseResponseDelegate(EventHandler));
	}
	private void  EventHandler(com.amazon.device.iap.cpt.PurchaseResponse args)
	{
		
		string getPurchaseRequestId = args.RequestId;
		string UserId = args.AmazonUserData.UserId;
		string Marketplace = args.AmazonUserData.Marketplace;
		string PurchaseReceitId = args.PurchaseReceipt.ReceiptId;
		long   CancelDate = args.PurchaseReceipt.CancelDate;
		long   PurchaseDate = args.PurchaseReceipt.PurchaseDate;
		string Sku = args.PurchaseReceipt.Sku;
		string ProductType = args.PurchaseReceipt.ProductType;
		string Status = args.Status;
		// Any other status grants nothing, leaves the listener registered and sends no
		// fulfillment.
		if(Status == "SUCCESSFUL")
        {
            // Each chests_N SKU adds N to the chest count, e.g. chests_12 raises 3 to 15; the
            // bonus SKUs pass "7" or "30" and the SKU name to the bonus script.
            if (Sku == "chests_5")
            {
                settings.myNewChest += 5;
            }
            if (Sku == "chests_12")
            {
                settings.myNewChest += 12;
            }
            if (Sku == "chests_25")
            {
                settings.myNewChest += 25;
            }
            if (Sku == "chests_65")
            {
                settings.myNewChest += 65;
            }
            if (Sku == "bonus_7")
            {
                bonusScript.Active_bonus("7", "bonus_7");
            }
            if (Sku == "bonus_30")
            {
                bonusScript.Active_bonus("30", "bonus_30");
            }
            iapService.RemovePurchaseResponseListener(new com.amazon.device.iap.cpt.PurchaseResponseDelegate(EventHandler));
            ValidPayment(PurchaseReceitId);
        }

	}

	/// <summary>
	/// Reports the receipt ID to the IAP service with result FULFILLED, after the reward has been
	/// granted.
	/// </summary>
	private void ValidPayment(string receiptID)
	{
		com.amazon.device.iap.cpt.IAmazonIapV2 iapService = com.amazon.device.iap.cpt.AmazonIapV2Impl.Instance;
		com.amazon.device.iap.cpt.NotifyFulfillmentInput NotifyFulfillment = new com.amazon.device.iap.cpt.NotifyFulfillmentInput();
		NotifyFulfillment.ReceiptId = string.Empty + receiptID;
		NotifyFulfillment.FulfillmentResult = "FULFILLED";
		iapService.NotifyFulfillment(NotifyFulfillment);
	}

}
