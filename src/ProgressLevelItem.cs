/*
 * Shows one reward level on the profile progress row: its level number, a toggle that is on once
 * the player's level reaches it, and one reward icon per configured reward.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressLevelItem : MonoBehaviour {
    private LevelConfiguration.LevelupRewardConfig config;
    public Toggle levelToggle;
    public Text levelText;
    public Color offTextColor;
    public LevelUpResultItem rewardItem;
    public Transform rewardContainer;
    // Use this for initialization
    public void Init (LevelConfiguration.LevelupRewardConfig config) {
        this.config = config;
        levelText.text = config.level.ToString();
        levelToggle.isOn = ZalvovexUtils.Singleton<BackendManager>.Instance.playerProfile.playerLevel >= config.level;
        if (!levelToggle.isOn) {
            // Only the off state recolors the text; for example, player level 5 against level 10
            // gets offTextColor.
            levelText.color = offTextColor;
        }
        PopulateItem();
    }

    private void PopulateItem ()
    {
        foreach (var reward in config.rewards)
        {
            LevelUpResultItem it =  Instantiate(rewardItem,rewardContainer);
            it.transform.localScale = Vector3.one;
            it.Initialize(reward);
        }
    }
}
