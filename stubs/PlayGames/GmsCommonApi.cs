// Stand-in for the Google Play services Java wrappers (Com.Google.Android.Gms.Common.Api) that src's Result/ResultCallback
// and Stats fragments use: Status, PendingResult<R>, GoogleApiClient; plain objects, no Java behind them.
using System;

namespace Com.Google.Android.Gms.Common.Api
{
    public class Status : Result
    {
        public Status getStatus() => this;
    }

    public class PendingResult<R> where R : Result
    {
    }

    public class GoogleApiClient
    {
        public GoogleApiClient() { }
    }
}
