/*
 * Rating contract; Rate takes a flag that says whether to show the native popup.
 */
namespace DalraVo.TransportLayer
{
    internal interface IRatingSystem
    { 
        void Rate(bool showNativePopup);
    }
}
