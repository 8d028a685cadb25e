// Stand-in for Amazon in-app purchasing (com.amazon.device.iap.cpt). It answers unpaid: a purchase
// reaches the purchase listeners on a later frame with the status FAILED, unless a test's own call
// of PayNextPurchase made the next one SUCCESSFUL.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace com.amazon.device.iap.cpt
{
    public delegate void PurchaseResponseDelegate(PurchaseResponse args);

    public class RequestOutput { public string RequestId; }

    public class SkuInput { public string Sku; }

    public class NotifyFulfillmentInput { public string ReceiptId, FulfillmentResult; }

    public class AmazonUserData { public string UserId, Marketplace; }

    public class PurchaseReceipt
    {
        public string ReceiptId, Sku, ProductType;
        public long CancelDate, PurchaseDate;
    }

    public class PurchaseResponse
    {
        public string RequestId, Status;
        public AmazonUserData AmazonUserData;
        public PurchaseReceipt PurchaseReceipt;
    }

    public interface IAmazonIapV2
    {
        RequestOutput GetUserData();
        RequestOutput Purchase(SkuInput skuInput);
        void NotifyFulfillment(NotifyFulfillmentInput input);
        void AddPurchaseResponseListener(PurchaseResponseDelegate responseDelegate);
        void RemovePurchaseResponseListener(PurchaseResponseDelegate responseDelegate);
    }

    public class AmazonIapV2Impl : IAmazonIapV2
    {
        static int requests;
        readonly List<PurchaseResponseDelegate> listeners = new List<PurchaseResponseDelegate>();
        bool paidNext;

        public static IAmazonIapV2 Instance { get; private set; }

        internal static void Reset() { Instance = new AmazonIapV2Impl(); }

        /// <summary>For a test's own call only: the next purchase is paid.</summary>
        public static void PayNextPurchase() { ((AmazonIapV2Impl)Instance).paidNext = true; }

        /// <summary>
        /// This stub only hands back a new request id. The Amazon SDK's GetUserData also answers
        /// through a user-data response listener, which this stub never calls.
        /// </summary>
        public RequestOutput GetUserData() { return new RequestOutput { RequestId = "request_" + ++requests }; }

        public RequestOutput Purchase(SkuInput skuInput)
        {
            Debug.Log("Amazon IAP: purchase of " + skuInput.Sku + " asked");
            RequestOutput output = GetUserData();
            PurchaseResponse response = new PurchaseResponse
            {
                RequestId = output.RequestId,
                Status = paidNext ? "SUCCESSFUL" : "FAILED",
                AmazonUserData = new AmazonUserData { UserId = string.Empty, Marketplace = string.Empty },
                PurchaseReceipt = new PurchaseReceipt { ReceiptId = paidNext ? "receipt_" + requests : string.Empty, Sku = skuInput.Sku, ProductType = "CONSUMABLE" }
            };
            paidNext = false;
            Engine.later.Add(() => { foreach (PurchaseResponseDelegate d in listeners.ToList()) d(response); });
            return output;
        }

        /// <summary>
        /// This stub only logs. The Amazon SDK reports the fulfillment of the receipt to Amazon.
        /// </summary>
        public void NotifyFulfillment(NotifyFulfillmentInput input) { Debug.Log("Amazon IAP: " + input.ReceiptId + " " + input.FulfillmentResult); }

        public void AddPurchaseResponseListener(PurchaseResponseDelegate responseDelegate) { listeners.Add(responseDelegate); }

        public void RemovePurchaseResponseListener(PurchaseResponseDelegate responseDelegate) { listeners.Remove(responseDelegate); }
    }
}
