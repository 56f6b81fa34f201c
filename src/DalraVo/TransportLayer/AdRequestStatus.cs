/*
 * States of an ad request: none, requesting, no fill, filled or error.
 */
namespace DalraVo.TransportLayer
{
    enum AdRequestStatus
    {
        NONE,
        REQUESTING,
        NO_FILL,
        FILLED,
        ERROR
    }
}
