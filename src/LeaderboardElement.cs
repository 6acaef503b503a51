/*
 * Fills one leaderboard row's rank, name and score texts, either from raw strings or from a
 * LeaderboardData entry. A row without a rank text leaves positionText unassigned, and both the
 * entry overload and InitializeEmpty check for that.
 */
using UnityEngine.UI;
using UnityEngine;

public class LeaderboardElement : MonoBehaviour
{
    public Text positionText;
    public Text nameText;
    public Text pointText;
    public Image profileImage;

    /// <summary>
    /// This overload only sets the texts and doesn't reactivate any that InitializeEmpty hid.
    /// </summary>
    public void Initialize(string rank, string name, string score)
    {
        nameText.text = name;
        positionText.text = rank;
        pointText.text = score;
    }

    /// <summary>
    /// A null entry hides the row's texts instead of showing blanks, and a later entry shows them
    /// again; a missing rank or score shows "?".
    /// </summary>
    public void Initialize(LeaderboardData leaderboardData)
    {
        if (leaderboardData == null)
        {
            InitializeEmpty();
            return;
        }

        if (positionText != null)
        {
            positionText.gameObject.SetActive(true);
            positionText.text = leaderboardData.Rank.HasValue ? leaderboardData.Rank.Value.ToString() : "?";
        }

        nameText.gameObject.SetActive(true);
        pointText.gameObject.SetActive(true);
        nameText.text = leaderboardData.UserName;
        pointText.text = leaderboardData.Score.HasValue ? leaderboardData.Score.Value.ToString() : "?";
    }

    public void InitializeEmpty()
    {
        if (positionText != null)
        {
            positionText.gameObject.SetActive(false);
        }
        nameText.gameObject.SetActive(false);
        pointText.gameObject.SetActive(false);
    }
}
