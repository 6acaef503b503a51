/*
 * Shows one upgrade or power-up in the shop with its price, progress bar and chance text, and buys
 * its next level with coins. For power-ups the level read from the profile is the owned count; for
 * other items it is the upgrade level. Every method rereads that level rather than caching it.
 * Init lays out the item and slides it in, and a successful buy refreshes the layout and tweens
 * the bar to the new level.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeShopItem : MonoBehaviour
{
    private ICatalogItemDescriptor itemDescriptor;
    // Where a show still running leaves the item, so a show started meanwhile does not take the
    // offset spot as home.
    private Vector3? showTarget;

    public Text itemName;
    public Text itemPrice;
    public Text chanceText;
    public Image progressFill;
    public Image itemIcon;
    public CanvasGroup canvasGroup;
    public Button buyButton;

    public float animationDelay = 0.1f;
	[Header("Animation")]
	public float animationTime;
	public AnimationCurve animationCurve;

	public void Init(ICatalogItemDescriptor itemDescriptor, int index)
    {
        this.itemDescriptor = itemDescriptor;

        // The bar fill is level over MaxLevel, so level 3 of 5 fills 0.6.
        int fillValue = itemDescriptor.CatalogType == CatalogItemModel.CatalogItemTypes.powerup ? BackendManager.Instance.playerProfile.GetPowerupCount(itemDescriptor.ItemId) : BackendManager.Instance.playerProfile.GetUpgradeItemLevel(itemDescriptor.ItemId);

        UpdateLayout();
        itemName.text = itemDescriptor.ItemName;
        itemIcon.sprite = itemDescriptor.IconSprite;
        progressFill.fillAmount = (float)fillValue / itemDescriptor.MaxLevel;
        ShowItem(animationDelay * index);
    }

    public void ShowItem(float delay = 0)
    {
        StartCoroutine(StartShowAnimation(delay));
    }

    public void HideItem()
    {
        canvasGroup.alpha = 0;
    }

    private IEnumerator StartShowAnimation(float delay)
    {
        LeanTween.cancel(gameObject);
        canvasGroup.alpha = 0;

		yield return null;
        yield return new WaitForSecondsRealtime(delay);

        Vector3 originalPosition = showTarget ?? transform.position;
        showTarget = originalPosition;
        transform.position = originalPosition + Vector3.right * 50;
        LeanTween.move(gameObject, originalPosition, animationTime).setEase(animationCurve).setIgnoreTimeScale(true).setOnComplete(() => showTarget = null);
        LeanTween.value(gameObject, 0, 1, animationTime).setEase(LeanTweenType.easeInCubic).
            setOnUpdate(val =>
            {
                canvasGroup.alpha = val;
            });
    }

    private void UpdateLayout()
    {
        int currentLevel = itemDescriptor.CatalogType == CatalogItemModel.CatalogItemTypes.powerup ? BackendManager.Instance.playerProfile.GetPowerupCount(itemDescriptor.ItemId) : BackendManager.Instance.playerProfile.GetUpgradeItemLevel(itemDescriptor.ItemId);
        // At exactly MaxLevel the price reads MAX and the buy button is disabled; below that, the
        // price shown is for the next level.
        if (currentLevel == itemDescriptor.MaxLevel)
        {
            itemPrice.text = "MAX";
            buyButton.interactable = false;
        }
        else
        {
            itemPrice.text = itemDescriptor.GetItemPriceByLevel(currentLevel + 1).ToString();
        }

        if (chanceText != null)
        {
            int updateChance = 5;
            // Shown as 5 plus the current level's chance in whole percent, truncated: a chance of
            // 0.234 shows 28%.
            int result = updateChance + (int)(itemDescriptor.GetItemChanceLevel(currentLevel) * 100);
            chanceText.text = result + "%";
        }
    }

    private void UpdateItemAnimation()
    {
        UpdateLayout();

        // Stops a bar tween still running from an earlier buy, so the new tween starts from the
        // fill now shown.
        LeanTween.cancel(progressFill.gameObject);

        int fillValue = itemDescriptor.CatalogType == CatalogItemModel.CatalogItemTypes.powerup ? BackendManager.Instance.playerProfile.GetPowerupCount(itemDescriptor.ItemId) : BackendManager.Instance.playerProfile.GetUpgradeItemLevel(itemDescriptor.ItemId);

        // Tweens over 0.5 s from the current fill to the new level's ratio.
        LeanTween.value(progressFill.gameObject, progressFill.fillAmount, (float)fillValue / itemDescriptor.MaxLevel, 0.5f).setEase(LeanTweenType.easeInCubic).
            setOnUpdate(val =>
            {
                progressFill.fillAmount = val;
            });
    }

    public void OnInfoButtonClicked()
    {
        AudioManager.Instance.PlaySound("click");
        string result = string.Empty;

        int itemLevel = itemDescriptor.CatalogType == CatalogItemModel.CatalogItemTypes.powerup ? BackendManager.Instance.playerProfile.GetPowerupCount(itemDescriptor.ItemId) : BackendManager.Instance.playerProfile.GetUpgradeItemLevel(itemDescriptor.ItemId);
        if (itemLevel == itemDescriptor.MaxLevel)
        {
            // At max level the text gives the current chance. Below it, the item's Description is
            // used as a format string with the next level's chance as {0}.
            result = $"Upgrade chance is {(int)(itemDescriptor.GetItemChanceLevel(itemLevel) * 100)}%";
        }
        else
        {
            int chance = (int)(itemDescriptor.GetItemChanceLevel(itemLevel + 1) * 100);
            result = string.Format(itemDescriptor.Description, chance);
        }

        MainMenuPopupControl.Instance.ShowInfoPopup("Info", result, "OK", string.Empty, () => { });
    }

    public void OnUpgradeButtonClicked()
    {
        AudioManager.Instance.PlaySound("click");
        int itemLevel = itemDescriptor.CatalogType == CatalogItemModel.CatalogItemTypes.powerup ? BackendManager.Instance.playerProfile.GetPowerupCount(itemDescriptor.ItemId) : BackendManager.Instance.playerProfile.GetUpgradeItemLevel(itemDescriptor.ItemId);
		// Checks coins against the next level's price before buying. A false result from the buy
		// leaves the item unchanged and shows no message.
		if (BackendManager.Instance.playerProfile.HasEnoughCurrency(BackendManager.eCurrencyTypes.Coin, itemDescriptor.GetItemPriceByLevel(itemLevel + 1)))
		{
			if (itemDescriptor.CatalogType == CatalogItemModel.CatalogItemTypes.powerup)
			{
				if (BackendManager.Instance.playerProfile.BuyPowerup(itemDescriptor.ItemId))
				{
					UpdateItemAnimation();
				}
			}
			else if (BackendManager.Instance.playerProfile.UpgradeItemLevel(itemDescriptor.ItemId))
			{
				UpdateItemAnimation();
			}
		}
		else
		{
			MainMenuPopupControl.Instance.ShowInfoPopup("SHOP", "Insufficient funds!", "OK", string.Empty, () => { });
		}
	}
}
