/*
 * Character tab that builds one CharacterShopItem per character config the first time it is shown,
 * then lets the player step through them with next and previous buttons. PreSelectItem builds the
 * list and hides the buttons, OnItemSelected picks the first character or restores the buttons,
 * and SelecItem runs a coroutine that swaps the shown item. The enableSelection flag blocks
 * navigation until the swap animation has run for the item's animationTime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class CharacterShopContent : BaseShopContentElement {

    public GameObject charactersPanel;
    public CharacterShopItem characterShopItem;
    public Transform characterUIContainer;
    public Transform characterWorldContainer;
    public Button nextButton, prevButton;

    private List<CharacterShopItem> characterItems = new List<CharacterShopItem>();
    private CharacterShopItem selectedItem;
    private bool enableSelection = false;

    public void OnSelectNextItem()
    {
        ZalvovexUtils.Singleton<AudioManager>.Instance.PlaySound("click");
        // The click sound plays even when the input is ignored, during a swap or before any item
        // is chosen.
        if (!enableSelection || selectedItem == null) {return;}
        int selectedIdx = characterItems.IndexOf(selectedItem);
        // Stops at the last item, so with 5 items index 4 does nothing while index 2 moves to 3.
        if (selectedIdx < characterItems.Count - 1) {
            selectedIdx++;
            SelecItem(characterItems[selectedIdx], true);
        }
    }

    public void OnSelectPrevItem() 
    {
        ZalvovexUtils.Singleton<AudioManager>.Instance.PlaySound("click");
        if (!enableSelection || selectedItem == null) {return;}
        int selectedIdx = characterItems.IndexOf(selectedItem);
        if (selectedIdx >= 1) {
            selectedIdx--;
            SelecItem(characterItems[selectedIdx], false);
        }
    }
    

    protected override void PreSelectItem()
    {
        charactersPanel.SetActive(true);
        nextButton.gameObject.SetActive(false);
        prevButton.gameObject.SetActive(false);
        // Items are built only once; later selections reuse the list and keep the chosen
        // character.
        if (characterItems.Count == 0){
            List<CharacterConfiguration.CharacterConfig> characterConfigs = ZalvovexUtils.Singleton<CharacterConfiguration>.Instance.characterConfigs;
            foreach (CharacterConfiguration.CharacterConfig c in characterConfigs) {
                CharacterShopItem it = Instantiate(characterShopItem, characterUIContainer);
                it.transform.localPosition = Vector3.zero;
                it.Initialize(characterWorldContainer, c);
                // Items start hidden; StartSelection activates only the one being shown.
                it.gameObject.SetActive(false);
                characterItems.Add(it);
            }
        }
    }
    protected override void OnItemSelected()
    {
        enableSelection = true;
        if (selectedItem == null)
        {
            SelecItem(characterItems[0], false);
        }
        else
        {
            UpdateSelectButtons();
        }
    }

    protected override void OnItemPreDeselected()
    {
        charactersPanel.SetActive(false);
    }

    private void UpdateSelectButtons()
    {
        // The next button shows only when a later item exists, the previous button only past index
        // 0.
        nextButton.gameObject.SetActive(selectedItem != null && characterItems.IndexOf(selectedItem) < characterItems.Count - 1);
        prevButton.gameObject.SetActive(selectedItem != null && characterItems.IndexOf(selectedItem) > 0);
    }

    private void SelecItem (CharacterShopItem nextItem, bool nextItemSelected) 
    {
        enableSelection = false;
        StartCoroutine(StartSelection(nextItem, nextItemSelected));
    }

    private IEnumerator StartSelection(CharacterShopItem nextItem, bool nextItemSelected)
    {
        if (selectedItem != null) {
            // The outgoing item gets the same direction flag as the incoming one.
            selectedItem.DeSelectItem(nextItemSelected);
        }
        selectedItem = nextItem;
        selectedItem.gameObject.SetActive(true);
        selectedItem.SelectItem();
        UpdateSelectButtons();

        // A realtime wait, so the lock lifts after animationTime even when the time scale is zero.
        yield return new WaitForSecondsRealtime(selectedItem.animationTime);

        enableSelection = true;
    }


}
