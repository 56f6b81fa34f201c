/*
 * Base result interface that exposes a Status through getStatus.
 */
namespace Com.Google.Android.Gms.Common.Api
{
using Com.Google.Android.Gms.Common.Api;

public interface Result
{


    Status getStatus();
}
}
