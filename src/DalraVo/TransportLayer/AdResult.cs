/*
 * Outcome of showing an ad: none, closed, error or rewarded.
 */
namespace DalraVo.TransportLayer
{
    public enum AdResult
    {
        NONE,
        CLOSE,
        ERROR,
        REWARD
    }
}
