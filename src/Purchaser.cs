/*
 * Connects Unity IAP and PlayFab's receipt check in a fixed order. Initialize needs
 * PlayfabDataStore.catalogItems already filled, and Unity IAP answers through OnInitialized or
 * OnInitializeFailed. Only OnInitialized stores the controller that BuyProductID needs. A bought
 * product comes back through ProcessPurchase, which unpacks Unity's receipt and passes it to
 * PlayfabApiCalls.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The shop's store. Initialize sets Unity IAP up with the products of the PlayFab catalogue. A paid
/// purchase's Google receipt is validated by PlayFab, which then calls PurchaseSuccessful.
/// </summary>
public class Purchaser : MonoBehaviour, IStoreListener
{
    public static Purchaser instance;

    /// <summary>
    /// Stays null before Initialize and after a failed one; BuyProductID then only logs.
    /// </summary>
    private IStoreController storeController;

    void Awake()
    {
        instance = this;
    }

    public void Initialize()
    {
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (var item in PlayfabDataStore.catalogItems)
        {
            // Each product ID is the PlayFab ItemId, registered as non-consumable.
            builder.AddProduct(item.ItemId, ProductType.NonConsumable);
        }
        UnityPurchasing.Initialize(this, builder);
    }

    public void BuyProductID(string productId)
    {
        if (storeController == null)
        {
            Debug.Log(">PURCHASER: BuyProductID FAIL - Not initialized");
            return;
        }

        Debug.Log(">PURCHASER: Purchasing product: " + productId);
        storeController.InitiatePurchase(productId);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log(">PURCHASER: OnInitialized PASS");
        storeController = controller;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log(">PURCHASER: OnInitializeFailed: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        Debug.Log(">PURCHASER: ProcessPurchase: " + args.purchasedProduct.definition.id);
        GooglePurchase googleReceipt = GooglePurchase.FromJson(args.purchasedProduct.receipt);
        PlayfabApiCalls.instance.PlayFabValidateGooglePlayPurchase(args, googleReceipt);
        // Unity IAP is told the purchase is done at once; the reward itself waits for
        // PurchaseSuccessful.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(">PURCHASER: OnPurchaseFailed: " + product.definition.id + ", " + failureReason);
    }

    public void PurchaseSuccessful(string productId)
    {
        Debug.Log(">PURCHASER: Purchase successful: " + productId);

        // Only this product has an effect here; any other ID is just logged.
        if (productId == "remove_ads")
        {
            AppodealAdsController.instance.RemoveAds();
        }
    }

    /// <summary>Unity's receipt for a Google Play purchase: its Payload holds Google's json and signature.</summary>
    [Serializable]
    public class GooglePurchase
    {
        public string Store;
        public string TransactionID;
        public string Payload;
        public PayloadData PayloadData;

        public static GooglePurchase FromJson(string json)
        {
            var purchase = JsonUtility.FromJson<GooglePurchase>(json);
            // Payload is a JSON string inside the JSON, so it is parsed a second time into json
            // and signature.
            purchase.PayloadData = JsonUtility.FromJson<PayloadData>(purchase.Payload);
            return purchase;
        }
    }

    [Serializable]
    public class PayloadData
    {
        public string json;
        public string signature;
    }
}
