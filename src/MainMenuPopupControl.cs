/*
 * Singleton that shows one modal popup at a time over a shared backdrop canvas group. Each Show
 * method fills its panel, rewires its buttons through AddPopupButtonListener and calls
 * ShowPopupPanel, which fades the backdrop in and scales the panel up from zero. ClosePopup fades
 * the backdrop out, hides and resets the current panel, clears currentPopup and only then runs the
 * caller's callback, so a callback may open the next popup. currentPopup is the state every method
 * shares.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasFader))]
public class MainMenuPopupControl : ZalvovexUtils.Singleton<MainMenuPopupControl> {

    public float popupAnimationTime = 0.6f;
    [Header("PopupBase")]
    public AnimationCurve popupAnimationCurve;

    /// <summary>
    /// Taken from the same object in Awake; RequireComponent ensures one exists.
    /// </summary>
    private CanvasFader canvasFader;

    public CanvasGroup popupPanel;

    /// <summary>
    /// Panel currently shown, or null; ClosePopup runs its callback at once when this is null.
    /// </summary>
    private GameObject currentPopup;
#region Info Popup
    [Header("InfoPopup")]
    public GameObject infoPopupPanel;
    public Button infoOkButton;
    public Text infoOkButtonText;
    public Button infoCancelButton;
    public Text infoCancelButtonText;
    public Text infoTitle;
    public Text infoContent;

#endregion
#region LevelUp Popup
    [Header("InfoPopup")]
    public GameObject levelupPanel;
    public Button levelupOkButton;
    public LevelUpResultItem levelupRewardItem;
    public Transform levelupRewardContent;
    public Text levelupLevelText;
#endregion
#region Name Change Popup
    [Header("InfoPopup")]
    public GameObject nameChangePanel;
    public Button nameChangeOkButton, nameChangeCancelButton;
    public InputField nameChangeInput;
#endregion
#region Rate Us Popup
[Header("RatePopup")]
    public GameObject ratePanel;
    public Button rateOkButton, rateCancelButton;
#endregion
#region Logging In Popup
    [Header("LoggingIn")]
    public GameObject loggingInPanel;
#endregion

#region Go To Catalaog Shop Popup
    [Header("GoToShop")]
    public GameObject goToShopPanel;
    public Toggle dontShowShop;
    public Button goButton, cancelButton;
#endregion


    private void Awake() {
        canvasFader = GetComponent<CanvasFader>();
    }

    #region Platform
    public void ShowPlatformLoginPopup () {
        ShowPopupPanel(loggingInPanel);
    }

    /// <summary>
    /// Closes whatever popup is current, not only the login panel.
    /// </summary>
    public void HidePlatformLoginPopup (System.Action callback = null) {
        ClosePopup(callback);
    }
    #endregion
#region Info Popup
    public void ShowInfoPopup (string title, string content, string infoOkText, string infoCancelText, System.Action okButtonCallback, System.Action cancelButtonCallback = null) {
        infoTitle.text = title;
        infoContent.text = content;
        // A null callback hides the button and its label, so passing null for both leaves no
        // button at all.
        if (okButtonCallback == null)
        {
            infoOkButton.gameObject.SetActive(false);
            infoOkButtonText.gameObject.SetActive(false);
        }
        else
        {
            infoOkButton.gameObject.SetActive(true);
            infoOkButtonText.gameObject.SetActive(true);
            infoOkButtonText.text = infoOkText;
            AddPopupButtonListener(infoOkButton, () => {
                ClosePopup(okButtonCallback);
            });
        }


        if (cancelButtonCallback == null)
        {
            infoCancelButton.gameObject.SetActive(false);
            infoCancelButtonText.gameObject.SetActive(false);
        }
        else
        {
            infoCancelButton.gameObject.SetActive(true);
            infoCancelButtonText.gameObject.SetActive(true);
            infoCancelButtonText.text = infoCancelText;
            AddPopupButtonListener(infoCancelButton, () => {
                ClosePopup(cancelButtonCallback);
            });
        }

        ShowPopupPanel(infoPopupPanel);

    }
#endregion
#region Rate Us Popup
    public void ShowRateUsPopup(System.Action okButtonCallback = null)
    {
        AddPopupButtonListener(rateOkButton, () => {
            ClosePopup(() => {
                okButtonCallback?.Invoke();
            });
            return;
        });

        // The empty action still closes the popup, since AddPopupButtonListener closes before
        // running it.
        AddPopupButtonListener(rateCancelButton, () => {
            return;
        });

        ShowPopupPanel(ratePanel);
    }
#endregion
#region Catalog Shop Popup
    public void ShowShopPopup(System.Action<bool> okButtonCallback = null, System.Action<bool> cancelButtonCallback = null)
    {
        AddPopupButtonListener(goButton, () => {
            ClosePopup(() => {
                // Reads the toggle after the fade out, passing whether the player ticked it.
                okButtonCallback?.Invoke(dontShowShop.isOn);
            });
            return;
        });

        AddPopupButtonListener(cancelButton, () => {
            ClosePopup(() => {
                cancelButtonCallback?.Invoke(dontShowShop.isOn);
            });            
            return;
        });
        ShowPopupPanel(goToShopPanel);
    }
    #endregion
#region LevelUp Popup
    public void ShowLevelupPopup(System.Action okButtonCallback = null)
    {
        // Clears rewards left from an earlier level-up before adding this level's.
        ClearRewardPanel();
        ZalvovexUtils.Singleton<AudioManager>.Instance.PlaySound("promotions");

        levelupLevelText.text = ZalvovexUtils.Singleton<BackendManager>.Instance.playerProfile.playerLevel.ToString();
        // With no reward config for this level, the panel shows only the level number.
        LevelConfiguration.LevelupRewardConfig rewardConfig = ZalvovexUtils.Singleton<LevelConfiguration>.Instance.GetRewardConfigByLevel(ZalvovexUtils.Singleton<BackendManager>.Instance.playerProfile.playerLevel);
        if (rewardConfig != null)
        {
           foreach (LevelConfiguration.LevelupRewardItem rewardItem in rewardConfig.rewards)
            {
                LevelUpResultItem it = Instantiate(levelupRewardItem, levelupRewardContent);
                it.Initialize(rewardItem);
            }
        }
        // Click flow: the wrapper closes the panel, then this action calls ClosePopup again, which
        // finds no popup and runs okButtonCallback at once; the rate popup can then open over a
        // free backdrop.
        AddPopupButtonListener(levelupOkButton, () => {
            ClosePopup(okButtonCallback);
            // check for app rate once every 3 level 
            if (ZalvovexUtils.Singleton<BackendManager>.Instance.playerProfile.playerLevel % 3 == 0 && ZalvovexUtils.Singleton<BackendManager>.Instance.playerProfile.appRated == false)
            {
                ShowRateUsPopup(()=>{
                    ZalvovexUtils.Singleton<BackendManager>.Instance.RateApp();
                    ZalvovexUtils.Singleton<BackendManager>.Instance.playerProfile.SetAppRated();
                    ZalvovexUtils.Singleton<BackendManager>.Instance.SaveProfile();
                });
            }
            return;
        });
        ShowPopupPanel(levelupPanel);
    }

    private void ClearRewardPanel()
    {
        // Destroy takes effect at the end of the frame, so childCount stays fixed while the loop
        // runs.
        for (int i = 0; i < levelupRewardContent.childCount;i++){Destroy(levelupRewardContent.GetChild(i).gameObject);}
    }
#endregion
#region Name Change popup
        public void ShowNameChangepopup(System.Action<string> okButtonCallback = null)
        {
            nameChangeInput.text =  ZalvovexUtils.Singleton<BackendManager>.Instance.playerProfile.displayName;
            AddPopupButtonListener(nameChangeOkButton, () => {
                ClosePopup(()=>{
                    // The input text is read only after the fade out, once the OK button was
                    // pressed.
                    okButtonCallback?.Invoke(nameChangeInput.text);
                });
            });
            AddPopupButtonListener(nameChangeCancelButton, () => {
            });
            ShowPopupPanel(nameChangePanel);
        }
#endregion

#region Popup base methods
    private void ShowPopupPanel (GameObject panel) {
        // Scale starts at zero so the tween below grows the panel into view.
        panel.gameObject.transform.localScale = Vector3.zero;
        panel.SetActive(true);
        popupPanel.gameObject.SetActive(true);

        canvasFader.Fade(popupPanel, CanvasFader.FadeDirection.FadeIn, null);
        // Ignores the time scale so popups animate even while the game is paused.
        LeanTween.scale(panel, Vector3.one, popupAnimationTime).setEase(popupAnimationCurve).setIgnoreTimeScale(true);
        currentPopup = panel;
    }
    private void ClosePopup (System.Action callback) {
        if (currentPopup != null) {
            canvasFader.Fade(popupPanel, CanvasFader.FadeDirection.FadeOut, () => {
                // Reset to zero scale so the next ShowPopupPanel starts from the same state.
                currentPopup.SetActive(false);
                currentPopup.transform.localScale = Vector3.zero;
                popupPanel.gameObject.SetActive(false);

                currentPopup = null;
                if (callback != null) {
                    callback();
                }
            });
        } else if (callback != null) {
            callback();
        }

    }

    private void AddPopupButtonListener (Button button, System.Action callback) {
        // Removing old listeners keeps repeated Show calls from stacking callbacks on the same
        // button.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() => {
            ZalvovexUtils.Singleton<AudioManager>.Instance.PlaySound("click");
            ClosePopup(callback);
        });

    }
#endregion
}
