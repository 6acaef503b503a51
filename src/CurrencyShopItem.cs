/*
 * Shows one currency pack in the shop and runs its purchase. Init fills the texts and icon from
 * the catalog model, may start a delayed slide-in, and for store-priced items subscribes to the
 * purchase manager's events. OnDestroy removes those handlers under the same condition. Purchases
 * go through the backend's BuyProduct with this item's success and failure methods, which show a
 * popup and then call the optional callbacks given to Init.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class CurrencyShopItem : MonoBehaviour
{
    private CatalogItemModel itemModel;
    private Action<CatalogItemModel> purchaseSuccess;
    private Action<CatalogItemModel> purchaseFailed;
    // Where a show still running leaves the item, so a show started meanwhile does not take the
    // offset spot as home.
    private Vector3? showTarget;

    public Text itemName;
    public Text itemPrice;
    public Text rewardText;
    public Image itemIcon;
    public CanvasGroup canvasGroup;
    public Button buyButton;
    public GameObject gemRewardImage;
    public GameObject coinRewardImage;

    public float animationDelay = 0.1f;
    [Header("Animation")]
    public float animationTime;
    public AnimationCurve animationCurve;

    public void Init(CatalogItemModel itemModel, int index, bool autoShoItem = true, Action<CatalogItemModel> purchaseSuccess = null, Action<CatalogItemModel> purchaseFailed = null)
    {
        this.itemModel = itemModel;
        this.purchaseSuccess = purchaseSuccess;
        this.purchaseFailed = purchaseFailed;

        // The icon is set only when a descriptor exists for the item id; otherwise the prefab's
        // sprite stays.
        ICatalogItemDescriptor catalogItemDescriptor = CatalogItemConfiguration.Instance.GetCatalogItemDescriptor(this.itemModel.itemId);
        if (catalogItemDescriptor != null)
        {
            itemIcon.sprite = catalogItemDescriptor.IconSprite;
        }
        itemName.text = itemModel.itemName;
        // Store and remove-ad items show the platform price with its currency; every other type
        // shows its gem price, such as "100 gems".
        itemPrice.text = itemModel.itemType == CatalogItemModel.CatalogItemTypes.platform || itemModel.itemType == CatalogItemModel.CatalogItemTypes.removead ? itemModel.GetPlatformPriceWithCurrency() : itemModel.gemPrice.ToString() + " gems";

        // A coin pack shows its coin amount as the reward; every other type shows its gem amount.
        if (itemModel.itemType == CatalogItemModel.CatalogItemTypes.coinpack)
        {
            gemRewardImage.SetActive(false);
            coinRewardImage.SetActive(true);
            rewardText.text = itemModel.coinPrice.ToString() + " coins";
        }
        else
        {
            gemRewardImage.SetActive(true);
            coinRewardImage.SetActive(false);
            rewardText.text = itemModel.gemPrice.ToString() + " gems";
        }

        if (autoShoItem)
        {
            // Items are staggered by index: with the 0.1 default delay, item 3 starts after 0.3 s.
            ShowItem(animationDelay * index);
        }

        if (itemModel.itemType == CatalogItemModel.CatalogItemTypes.platform || itemModel.itemType == CatalogItemModel.CatalogItemTypes.removead)
        {
            if (PurchaseManager.Instance != null)
            {
                // Only store-priced items listen here, and OnDestroy must keep the same type test
                // so that every handler added is removed.
                PurchaseManager.Instance.PurchaseFinished += OnPurchaseFinishedHandler;
                PurchaseManager.Instance.PurchaseFailed += OnPurchaseFailedHandler;
            }
        }
    }

    private void OnDestroy()
    {
        if (itemModel.itemType == CatalogItemModel.CatalogItemTypes.platform || itemModel.itemType == CatalogItemModel.CatalogItemTypes.removead)
        {
            if (PurchaseManager.Instance != null)
            {
                PurchaseManager.Instance.PurchaseFinished -= OnPurchaseFinishedHandler;
                PurchaseManager.Instance.PurchaseFailed -= OnPurchaseFailedHandler;
            }
        }
    }

    public void ShowItem(float delay = 0)
    {
        // Unity cannot start a coroutine on an inactive object, so an inactive item is left as it
        // is.
        if (gameObject.activeSelf)
        {
            StartCoroutine(StartShowAnimation(delay));
        }
    }

    public void HideItem()
    {
        canvasGroup.alpha = 0;
    }

    private IEnumerator StartShowAnimation(float delay)
    {
        // Stops any earlier slide or fade on this object, and the item stays hidden through the
        // wait.
        LeanTween.cancel(gameObject);
        canvasGroup.alpha = 0;

        // Waits one frame and then the stagger delay in real time before reading the position.
        yield return null;
        yield return new WaitForSecondsRealtime(delay);

        Vector3 originalPosition = showTarget ?? transform.position;
        showTarget = originalPosition;
        transform.position = originalPosition + Vector3.right * 50;
        // Clearing showTarget on completion lets the next show read the settled position. A
        // cancelled move never completes, so the target it set is kept.
        LeanTween.move(gameObject, originalPosition, animationTime).setEase(animationCurve).setIgnoreTimeScale(true).setOnComplete(() => showTarget = null);
        LeanTween.value(gameObject, 0, 1, animationTime).setEase(LeanTweenType.easeInCubic).
            setOnUpdate(val =>
            {
                canvasGroup.alpha = val;
            }).setIgnoreTimeScale(true);
    }

    private void OnPuchaseSuccess()
    {
        if (MainMenuPopupControl.Instance != null)
        {
            MainMenuPopupControl.Instance.ShowInfoPopup("SHOP", $"Congratulations, you successfully purchased {itemModel.itemName}.\nSpend it wisely!", "OK", string.Empty, () =>
            {
                // The header values are refreshed from the popup's callback.
                HeaderControl.Instance.UpdateHeaderValues();
            });
        }

        if (purchaseSuccess != null)
        {
            purchaseSuccess(itemModel);
        }
    }

    private void OnPuchaseFailed(string error)
    {
        if (MainMenuPopupControl.Instance != null)
        {
            MainMenuPopupControl.Instance.ShowInfoPopup("SHOP", $"Something went wrong, please try again later!", "OK", string.Empty, () =>
            {
                HeaderControl.Instance.UpdateHeaderValues();
            });
        }

        if (purchaseFailed != null)
        {
            purchaseFailed(itemModel);
        }

        // The error is logged after the popup and the callback have run.
        Debug.LogError($"OnPuchaseFailed: {error}");
    }

    /// <summary>
    /// Every item hears each finished purchase; only the item whose product was bought handles it.
    /// </summary>
    private void OnPurchaseFinishedHandler(PurchaseEventArgs result)
    {
        if (result.purchasedProduct.definition.id == itemModel.GetItemPlatformId())
        {
            OnPuchaseSuccess();
        }
    }

    private void OnPurchaseFailedHandler(string productId, PurchaseFailureReason failureReason)
    {
        if (productId == itemModel.GetItemPlatformId())
        {
            OnPuchaseFailed(failureReason.ToString());
        }
    }

    public void OnBuyButtonClicked()
    {
        AudioManager.Instance.PlaySound("click");
        if (itemModel.itemType == CatalogItemModel.CatalogItemTypes.coinpack)
        {
            // Only coin packs are checked for gems here; other types go straight to BuyProduct.
            if (!BackendManager.Instance.playerProfile.HasEnoughCurrency(BackendManager.eCurrencyTypes.Gem, (int)this.itemModel.gemPrice))
            {
                MainMenuPopupControl.Instance.ShowInfoPopup("SHOP", "Insufficient funds!", "OK", string.Empty, () => { });
                return;
            }
        }

        BackendManager.Instance.BuyProduct(itemModel, OnPuchaseSuccess, OnPuchaseFailed);
    }
}
