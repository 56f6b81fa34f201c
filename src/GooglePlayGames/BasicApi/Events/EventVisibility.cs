/*
 * Play Games event visibility: Hidden is 1 and Revealed is 2; 0 is unnamed.
 */
namespace GooglePlayGames.BasicApi.Events
{
    public enum EventVisibility
    {
        Hidden = 1,
        Revealed = 2
    }
}
