/*
 * Drives one character page in the shop. It spawns a frozen preview of the character, shows the
 * name, price, lock panel and buttons from the player profile, and runs the buy, unlock and select
 * actions. SelectItem and DeSelectItem slide the preview and fade the panels on unscaled time, so
 * they also play while the game is paused. Initialize must run before any other method, since each
 * one reads the stored config or preview.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CharacterShopItem : MonoBehaviour
{
    private CharacterConfiguration.CharacterConfig characterConfig;
    private CharacterControl characterControl;

    public Text characterName;
    public CanvasGroup buttonPanel;
    public CanvasGroup lockedPanel;
    public Text characterPrice;
    public Text unlockLevelText;
    public Button characterBuyButton;
    public Button characterSelectButton;

	[Header("Animation")]
    public float animationTime = 0.4f;
	public AnimationCurve animationCurve;

	public void Initialize(Transform characterWorldContainer, CharacterConfiguration.CharacterConfig characterConfig)
    {
        this.characterConfig = characterConfig;
        GameObject character = Instantiate(characterConfig.characterPrefab, characterWorldContainer);
        character.transform.localPosition = Vector3.zero;
		// The preview starts 5 units along the camera's right from the container's origin, and
		// StartAnimation later slides it back to zero.
		character.transform.localPosition += Camera.main.transform.right * 5;
		characterControl = character.GetComponent<CharacterControl>();
        characterControl.ChangeCharacterMass(50);
        characterControl.enableMovement = false;
        characterControl.FreezeCharacter();
	}

	private void UpdateLayout()
    {
        characterName.text = characterConfig.characterName;
        characterPrice.text = characterConfig.coinPrice.ToString();
        // The button panel shows only for a character that is unlocked but is not the one selected
        // now.
        buttonPanel.gameObject.SetActive(!BackendManager.Instance.playerProfile.selectedCharacterId.Equals(characterConfig.characterId) && BackendManager.Instance.playerProfile.unlockedCharacters.Contains(characterConfig.characterId));
        // The price stays visible until the character is owned, in step with the buy button below.
        characterPrice.gameObject.SetActive(!BackendManager.Instance.playerProfile.ownedCharacters.Contains(characterConfig.characterId));

        if (!BackendManager.Instance.playerProfile.unlockedCharacters.Contains(characterConfig.characterId))
        {
            // The required level is looked up among the level configuration's character rewards.
            int requiredLevel = LevelConfiguration.Instance.GetLevelByRewardId(LevelConfiguration.LevelupRewardTypes.Character, characterConfig.characterId);
            unlockLevelText.text = $"available from level {requiredLevel}!";
            lockedPanel.gameObject.SetActive(true);
        }
        else
        {
            lockedPanel.gameObject.SetActive(false);
        }

        // The select and buy buttons are exclusive: an owned character shows select, and one not
        // owned shows buy.
        characterSelectButton.gameObject.SetActive(BackendManager.Instance.playerProfile.ownedCharacters.Contains(characterConfig.characterId));
        characterBuyButton.gameObject.SetActive(!BackendManager.Instance.playerProfile.ownedCharacters.Contains(characterConfig.characterId));
	}

    public void OnUnlockButtonPressed()
    {
        AudioManager.Instance.PlaySound("click");
        // Unlocking costs one gem. The balance is checked first and the spend result again in the
        // callback, and both failures show the same popup.
        if (BackendManager.Instance.playerProfile.HasEnoughCurrency(BackendManager.eCurrencyTypes.Gem, 1))
        {
            BackendManager.Instance.playerProfile.UseGem(1, false, result => {
                if (result == true)
                {
                    BackendManager.Instance.playerProfile.UnlockCharacter(characterConfig.characterId);
                    // The profile is saved right after the unlock, and the layout then reads the
                    // updated lists.
                    BackendManager.Instance.SaveProfile();
                    UpdateLayout();
                }
                else
                {
                    MainMenuPopupControl.Instance.ShowInfoPopup("SHOP", "Insufficient funds!", "OK", string.Empty, () => { });
                }
            });
        }
        else
        {
            MainMenuPopupControl.Instance.ShowInfoPopup("SHOP", "Insufficient funds!", "OK", string.Empty, () => { });
        }
    }

    public void OnCharacterSelectButtonClick()
    {
        AudioManager.Instance.PlaySound("click");
        // A false result from ChangeCharacter leaves the layout as it is and shows no message.
        if (BackendManager.Instance.playerProfile.ChangeCharacter(characterConfig.characterId))
        {
            UpdateLayout();
        }
    }

    public void OnCharacterBuyButtonClick()
    {
        AudioManager.Instance.PlaySound("click");
        if (BackendManager.Instance.playerProfile.BuyCharacter(characterConfig.characterId))
        {
            UpdateLayout();
        }
        else
        {
            // Any false result from BuyCharacter shows the funds message, whatever caused it.
            MainMenuPopupControl.Instance.ShowInfoPopup("SHOP", "Insufficient funds!", "OK", string.Empty, () => { });
        }
    }

    public void SelectItem()
    {
        // The layout is refreshed first, so the panels fade in showing the current profile state.
        UpdateLayout();

        StartCoroutine(StartAnimation());
    }

    private IEnumerator StartAnimation()
    {
        // The steps are 0.2 s apart in real time: the preview slides home, then the name comes in,
        // then the panels, and only after that is the character unfrozen.
        LeanTween.moveLocal(characterControl.gameObject, Vector3.zero, animationTime).setEase(animationCurve).setIgnoreTimeScale(true);
        yield return new WaitForSecondsRealtime(0.2f);

        Vector3 originalPos = characterName.transform.position;
        // The name starts 25 world units to the right and slides back to where it was while its
        // alpha rises from 0 to 1.
        characterName.transform.position += Vector3.right * 25;
        LeanTween.move(characterName.gameObject, originalPos, animationTime).setEase(animationCurve).setIgnoreTimeScale(true);
        LeanTween.value(characterName.gameObject, 0, 1, animationTime).setEase(LeanTweenType.easeInCubic).setIgnoreTimeScale(true).
            setOnUpdate(val =>
            {
                characterName.color = new Color(characterName.color.r, characterName.color.g, characterName.color.b, val);
            });
        yield return new WaitForSecondsRealtime(0.2f);

        Vector3 originalPanelPos = buttonPanel.transform.position;
        buttonPanel.transform.position += Vector3.right * 25;
        LeanTween.move(buttonPanel.gameObject, originalPanelPos, animationTime).setEase(animationCurve).setIgnoreTimeScale(true);
        LeanTween.value(buttonPanel.gameObject, 0, 1, animationTime).setEase(LeanTweenType.easeInCubic).setIgnoreTimeScale(true).
            setOnUpdate(val =>
            {
                buttonPanel.alpha = val;
            });

        // The locked panel fades in with the button panel but does not slide.
        LeanTween.value(lockedPanel.gameObject, 0, 1, animationTime).setEase(LeanTweenType.easeInCubic).setIgnoreTimeScale(true).
            setOnUpdate(val =>
            {
                lockedPanel.alpha = val;
            });

        yield return new WaitForSecondsRealtime(0.2f);

        characterControl.UnFreezCharacter();
    }

    public void DeSelectItem(bool leftDirection)
    {
        // The character is frozen before it slides away.
        characterControl.FreezeCharacter();

		StartCoroutine(StartDeselectItem(leftDirection));
	}

    private IEnumerator StartDeselectItem(bool leftDirection)
    {
        // Moves 5 units along the camera's right from the preview's current spot, to the left when
        // leftDirection is true, mirroring the spawn offset.
        Vector3 targetPos = leftDirection ? characterControl.transform.localPosition - Camera.main.transform.right * 5 : characterControl.transform.localPosition + Camera.main.transform.right * 5;
        LeanTween.moveLocal(characterControl.gameObject, targetPos, animationTime).setEase(animationCurve).setIgnoreTimeScale(true);
        yield return new WaitForSecondsRealtime(0.2f);

        LeanTween.value(characterName.gameObject, 1, 0, animationTime).setEase(LeanTweenType.easeInCubic).setIgnoreTimeScale(true).
            setOnUpdate(val =>
            {
                characterName.color = new Color(characterName.color.r, characterName.color.g, characterName.color.b, val);
            });

        LeanTween.value(buttonPanel.gameObject, 1, 0, animationTime).setEase(LeanTweenType.easeInCubic).setIgnoreTimeScale(true).
            setOnUpdate(val =>
            {
                buttonPanel.alpha = val;
            });

        LeanTween.value(lockedPanel.gameObject, 1, 0, animationTime).setEase(LeanTweenType.easeInCubic).setIgnoreTimeScale(true).
            setOnUpdate(val =>
            {
                lockedPanel.alpha = val;
            });

        // Waits the full animationTime so the fades finish before the height is reset.
        yield return new WaitForSecondsRealtime(animationTime);

        Vector3 localPosition = characterControl.transform.localPosition;
        // Only y is set to 0; x and z keep the slid-out position.
        localPosition.y = 0;
        characterControl.transform.localPosition = localPosition;
    }
}
