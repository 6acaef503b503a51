/*
 * Drives the shop's tab bar. Each tab button passes its content type as an int, and the tab
 * colours change only when ShopContentControl accepts the switch. A static field lets other code
 * ask for a tab before the shop opens, and Awake applies that request once.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopControl : MonoBehaviour
{
    public ShopContentControl shopControl;

    public Color selectedColor;
    public Image upgradeButtonImg;
    public Image upgradeButtonIcon;
    public Image currencyButtonImg;
    public Image currencyButtonIcon;
    public Image characterButtonImg;
    public Image characterButtonIcon;

    /// <summary>
    /// Static, so it outlives this object and is read by the next shop's Awake.
    /// </summary>
    private static BaseShopContentElement.ShopContentTypes? instantSelectedItemType;

    private void Awake()
    {
        if (instantSelectedItemType != null)
        {
            // Goes through the normal click path. The started coroutine sets the selection at
            // once, so ShopContentControl.Start then skips its default first tab. The field is
            // cleared afterwards so the request applies only once.
            OnSelectButtonClick((int)instantSelectedItemType);
            instantSelectedItemType = null;
        }
    }

    public static void SelectInstantItem(BaseShopContentElement.ShopContentTypes itemType)
    {
        instantSelectedItemType = itemType;
    }

    public void OnBackButtonClicked()
    {
        AudioManager.Instance.PlaySound("click");
        MenuControl.Instance.LoadMenuItem(SceneManager.Scenes.MainMenu);
    }

    public void OnSelectButtonClick(int itemType)
    {
        AudioManager.Instance.PlaySound("click");
        // The int from the button must match a ShopContentTypes value.
        BaseShopContentElement.ShopContentTypes type = (BaseShopContentElement.ShopContentTypes)itemType;
        if(shopControl.OnContentItemSelected(type))
        {
            UpdateButtonStates(type);
        }
    }

    /// <summary>
    /// The active tab gets selectedColor as its background with a white icon, and the other tabs
    /// get the reverse. Any other type leaves the colours unchanged.
    /// </summary>
    private void UpdateButtonStates(BaseShopContentElement.ShopContentTypes type)
    {
        switch (type)
        {
            case BaseShopContentElement.ShopContentTypes.CharacterShop:
                upgradeButtonImg.color = Color.white;
                upgradeButtonIcon.color = selectedColor;
                currencyButtonImg.color = Color.white;
                currencyButtonIcon.color = selectedColor;
                characterButtonImg.color = selectedColor;
                characterButtonIcon.color = Color.white;
                break;
            case BaseShopContentElement.ShopContentTypes.UpgradeShop:
                currencyButtonImg.color = Color.white;
                currencyButtonIcon.color = selectedColor;
                characterButtonImg.color = Color.white;
                characterButtonIcon.color = selectedColor;
                upgradeButtonImg.color = selectedColor;
                upgradeButtonIcon.color = Color.white;
                break;
            case BaseShopContentElement.ShopContentTypes.CurrencyShop:
                upgradeButtonImg.color = Color.white;
                upgradeButtonIcon.color = selectedColor;
                characterButtonImg.color = Color.white;
                characterButtonIcon.color = selectedColor;
                currencyButtonImg.color = selectedColor;
                currencyButtonIcon.color = Color.white;
                break;
            default:
                break;
        }
    }
}
