/*
 * Banner sizes; Size320x50 is 0 and is the default for CreateBanner.
 */
namespace DalraVo.TransportLayer
{
    public enum BannerType
    {
        Size320x50,
        Size300x250,
        Size728x90,
        Size160x600
    }
}
