using System.Collections.Generic;
using static ZalvovexUtils;
using UnityEngine;
using UnityEngine.Purchasing;

public class PurchaseManager : ZalvovexUtils.Singleton<PurchaseManager>, IStoreListener
{
    public delegate void OnPurchaseFinishedHandler(PurchaseEventArgs result);
    public event OnPurchaseFinishedHandler PurchaseFinished;

    public delegate void OnPurchaseFailedHandler(string productId, PurchaseFailureReason failureReason);
    public event OnPurchaseFailedHandler PurchaseFailed;

    private static IStoreController storeController;
    private static IExtensionProvider storeExtensionProvider;

    //Unity IAP Initializer
    public void InitializePurchasing(List<CatalogItemModel> catalogItemModel)
    {
        if (IsInitialized())
        {
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.Configure<IGooglePlayConfiguration>().SetPublicKey(Singleton<BackendManager>.Instance.AndroidPublicKey);
        foreach (var item in catalogItemModel)
        {
            Debug.Log("Init with product: " + item.googlePlayProductId);
            builder.AddProduct(item.googlePlayProductId, ProductType.Consumable);
        }

        UnityPurchasing.Initialize(this, builder);
    }



    private bool IsInitialized()
    {
        return storeController != null && storeExtensionProvider != null;
    }

    public void BuyProduct(string itemId)
    {
        CatalogItemModel itemModel = Singleton<BackendManager>.Instance.catalogManager.GetItemsById(itemId);
        if (itemModel == null)
        {
            Debug.LogError("Invalid product id: " + itemId);
            return;
        }

        string productId = string.Empty;
#if UNITY_ANDROID
        productId = itemModel.googlePlayProductId;
#elif UNITY_IOS
        productId = itemModel.itunesItemId;
#endif
        BuyProductID(productId);
    }

	public Product GetProductById(string productId)
	{
		return storeController.products.WithID(productId);
	}

    void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            Product product = storeController.products.WithID(productId);

            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                storeController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }


    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");
            IAppleExtensions apple = storeExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((result) => {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");
        storeController = controller;
        storeExtensionProvider = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
        Debug.Log("ProcessPurchase receipt: " + args.purchasedProduct.receipt);
        FirePurchaseFinishedEvent(args);
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        FirePurchaseFailedEvent(product.definition.id, failureReason);
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }

    public void ValidateRecipt(string receipt, out string purchaseData, out string signiture)
    {
        var jsonData = MiniJson.JsonDecode(receipt);
        if (jsonData == null)
        {
            purchaseData = string.Empty;
            signiture = string.Empty;
            return;
        }
        string store = (string)((Dictionary<string, object>)jsonData)["Store"];
        string payload = (string)((Dictionary<string, object>)jsonData)["Payload"];

        Dictionary<string, object> recieptData = (Dictionary<string, object>)MiniJson.JsonDecode(payload);

        purchaseData = recieptData.ContainsKey("json") ? (string)recieptData["json"] : string.Empty;
        signiture = recieptData.ContainsKey("signature") ? (string)recieptData["signature"] : string.Empty;
    }

    private void FirePurchaseFinishedEvent(PurchaseEventArgs result)
    {
        if (PurchaseFinished != null)
        {
            PurchaseFinished(result);
        }
    }

    private void FirePurchaseFailedEvent(string productId, PurchaseFailureReason failureReason)
    {
        if (PurchaseFailed != null)
        {
            PurchaseFailed(productId, failureReason);
        }
    }
}
