/*
 * Switches the shop between its content sections, showing one at a time. SelectItem starts a
 * switch, and currentAnimation acts as a lock until SelectAnimation finishes, so requests that
 * arrive in the meantime are refused.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShopContentControl : MonoBehaviour
{
    private Coroutine currentAnimation;

    public Text titleText;

    [Header("ContentElements")]
    public List<BaseShopContentElement> contentElements;

    [Header("Animation")]
    public float selectAnimationTime;
    public AnimationCurve selectAnimationCurve;

    public BaseShopContentElement selectedItem { get; private set; }

    void Start()
    {
        if (selectedItem == null)
        {
            // Needs at least one element. This is skipped when a selection was already started
            // before Start, such as one from ShopControl.Awake.
            this.SelectItem(contentElements[0].contentType);
        }
    }

    public bool OnContentItemSelected(BaseShopContentElement.ShopContentTypes itemType)
    {
        return SelectItem(itemType);
    }

    private bool SelectItem(BaseShopContentElement.ShopContentTypes itemType)
    {
        BaseShopContentElement item = contentElements.FirstOrDefault(m => m.contentType == itemType);
        if (item == null)
        {
            Debug.Log($"Missing shop content tiem: {itemType}");
            return false;
        }

        // The switch is refused when the type is already shown, the element reports it cannot be
        // selected, or a switch is still running.
        if (item == selectedItem || !item.IsSelectable() || currentAnimation != null) return false;
        currentAnimation = StartCoroutine(SelectAnimation(item));
        return true;
    }

    private IEnumerator SelectAnimation(BaseShopContentElement item)
    {
        if(selectedItem != null)
        {
            selectedItem.DeselectItem();
        }

        selectedItem = item;
        selectedItem.gameObject.SetActive(true);

        titleText.text = selectedItem.title;

        selectedItem.SelectItem();

        // The old section stays active while its deselect plays. After the new section's time,
        // every element except the selected one is turned off.
        yield return new WaitForSecondsRealtime(selectedItem.selectAnimationTime);

        foreach (BaseShopContentElement element in contentElements)
        {
            element.gameObject.SetActive(element == selectedItem);
        }

        currentAnimation = null;
    }
}
