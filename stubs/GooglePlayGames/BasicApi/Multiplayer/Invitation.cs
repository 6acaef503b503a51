// Stand-in for Google Play Games' multiplayer Invitation (declaration only; src names it in a delegate).
namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class Invitation
    {
    }
}
