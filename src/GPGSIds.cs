/// <summary>
/// Holds the id string of a test achievement.
/// </summary>
public static class GPGSIds
{
    public const string achievement_test = "YOUR_ACHIEVEMENT_ID";
}
