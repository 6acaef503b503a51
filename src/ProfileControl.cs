using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ProfileControl : MonoBehaviour {
    
    public Image profilePicture;
    public Text playerName, playerLevel;
    public ProgressLevelItem levelItem;
    public Transform levelItemContainer;
    public Slider slider;
    public Sprite muteAudioSprite;
    public Sprite audioSprite;
    public Image autioButtonimg;

    private void Awake ()
    {
        // Fills the profile in Awake so the texts are set before the first frame.
        UpdateLayout();
        PopulateItem();
    }
    private void Start() {
        // Width is set one frame late so the container layout has its size by then.
        StartCoroutine(DelayedInitProgressSlider());
    }
    public void Update()
    {
        // testing, in the editor only
#if UNITY_EDITOR
        if (Input.GetKeyDown(KeyCode.Space)) {
                ZalvovexUtils.Singleton<BackendManager>.Instance.playerProfile.AddXP(100);
                ZalvovexUtils.Singleton<BackendManager>.Instance.SaveProfile();
            }
#endif
    }

    public void UpdateLayout () {
        if (ZalvovexUtils.Singleton<BackendManager>.Instance.playerProfile == null)
        {
            // With no profile yet the labels keep whatever they already showed.
            return;
        }
        playerName.text = ZalvovexUtils.Singleton<BackendManager>.Instance.playerProfile.displayName;
        playerLevel.text = ZalvovexUtils.Singleton<BackendManager>.Instance.playerProfile.playerLevel.ToString();

        autioButtonimg.sprite = ZalvovexUtils.Singleton<BackendManager>.Instance.playerProfile.audioMuted ? muteAudioSprite : audioSprite;
    }

    private void PopulateItem ()
    {
        List<LevelConfiguration.LevelupRewardConfig> rewardConfigs = ZalvovexUtils.Singleton<LevelConfiguration>.Instance.levlupConfig;
        // Index of the last reward entry the player has reached, or -1 if none. This assumes
        // levlupConfig is sorted by level in ascending order.
        int currentLevel = -1;
        for (int i = 0; i < rewardConfigs.Count; ++i) {
            LevelConfiguration.LevelupRewardConfig c = rewardConfigs[i];
            if (ZalvovexUtils.Singleton<BackendManager>.Instance.playerProfile != null && ZalvovexUtils.Singleton<BackendManager>.Instance.playerProfile.playerLevel >= c.level) {
                currentLevel = i;
            }

            ProgressLevelItem it = Instantiate(levelItem, levelItemContainer);
            it.Init(c);
        }
        int nextLevel = currentLevel + 1;
        // Past the last reward level the bar is shown full.
        if (nextLevel > rewardConfigs.Count - 1){
            slider.value = 1;
            return;
        }
        
        LevelConfiguration.LevelConfig nextLevelConfig = ZalvovexUtils.Singleton<LevelConfiguration>.Instance.GetLevelConfig(rewardConfigs[nextLevel].level);
        // With 4 reward entries, currentLevel 1 and 50% XP: 0.05*(4/4) + 1/4 + 0.25*0.5 = 0.425.
        float xpPercent = (ZalvovexUtils.Singleton<BackendManager>.Instance.playerProfile == null ? 0 : ZalvovexUtils.Singleton<BackendManager>.Instance.playerProfile.playerXp) / (float)nextLevelConfig.requiredXp;
        float chunkValuePerItem = (float) 1 / rewardConfigs.Count; 
        float valuePerXp = chunkValuePerItem * xpPercent;
        // 4 / Count is integer division, so the base offset becomes 0 once there are more than 4
        // entries.
        float baseValue = 0.05f * ( 4 / rewardConfigs.Count);
        // The slider never drops below 0.002, so some fill always shows.
        slider.value = Mathf.Max(0.002f, baseValue + (currentLevel / (float)rewardConfigs.Count) + valuePerXp); 
    }

    private IEnumerator DelayedInitProgressSlider()
    {
        yield return null;
        RectTransform levelContainerTrans = levelItemContainer.transform as RectTransform;
        RectTransform sliderRect = slider.transform as RectTransform;

        // Makes the slider 70 units narrower than the level item row.
        sliderRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, levelContainerTrans.rect.width - 70);
    }

    public void OnMuteButtonPressed()
    {
        ZalvovexUtils.Singleton<BackendManager>.Instance.playerProfile.SwitchAutioMute();
        ZalvovexUtils.Singleton<BackendManager>.Instance.SaveProfile();
        autioButtonimg.sprite = ZalvovexUtils.Singleton<BackendManager>.Instance.playerProfile.audioMuted ? muteAudioSprite : audioSprite;
        
    }

    public void OnBackButtonClicked()
    {
        ZalvovexUtils.Singleton<AudioManager>.Instance.PlaySound("click");
        ZalvovexUtils.Singleton<MenuControl>.Instance.LoadMenuItem(SceneManager.Scenes.MainMenu);
    }

    public void OnEditNameButtonClicked()
    {
        ZalvovexUtils.Singleton<AudioManager>.Instance.PlaySound("click");
        ZalvovexUtils.Singleton<MainMenuPopupControl>.Instance.ShowNameChangepopup((string newName)=> {
                    ZalvovexUtils.Singleton<BackendManager>.Instance.playerProfile.ChangeDisplayName(newName);
                    ZalvovexUtils.Singleton<BackendManager>.Instance.SaveProfile();
                    playerName.text = ZalvovexUtils.Singleton<BackendManager>.Instance.playerProfile.displayName;
                });
        
    }
}
