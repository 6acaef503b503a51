/*
 * Where a leaderboard listing starts, top scores or player-centered, numbered from 1.
 */
namespace GooglePlayGames.BasicApi
{
    public enum LeaderboardStart
    {
        TopScores = 1,
        PlayerCentered = 2,
    }
}
