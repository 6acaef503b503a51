/*
 * Fills one reward row: always sets the icon and, when a text label is assigned, shows the amount
 * for currency rewards or the unlock id otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelUpResultItem : MonoBehaviour {
    public Image icon;
    public Text text;
    public void Initialize (LevelConfiguration.LevelupRewardItem rewardItem) {
        icon.sprite = rewardItem.rewardIcon;
        if (text != null) {
            text.text = rewardItem.levelupType == LevelConfiguration.LevelupRewardTypes.Currency ? rewardItem.amount.ToString() : rewardItem.unlockItemId;
        }
    }
}
