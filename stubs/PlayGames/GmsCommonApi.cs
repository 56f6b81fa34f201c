// Stand-in for the Google Play services Java wrappers (Com.Google.Android.Gms.Common.Api) that src's Result/ResultCallback
// and Stats fragments use: Status, PendingResult<R>, GoogleApiClient; plain objects, no Java behind them.
using System;

namespace Com.Google.Android.Gms.Common.Api
{
    public class Status : Result
    {
        readonly int statusCode;
        readonly string statusMessage;
        public Status(int statusCode, string statusMessage = null) { this.statusCode = statusCode; this.statusMessage = statusMessage; }
        public Status getStatus() => this;
        public int getStatusCode() => statusCode;
        public string getStatusMessage() => statusMessage;
        public bool isSuccess() => statusCode <= 0;
    }

    public class PendingResult<R> where R : Result
    {
        readonly R result;
        public PendingResult(R result) { this.result = result; }
        public R @await() => result;
        public bool isCanceled() => false;
        public void setResultCallback(ResultCallback<R> callback) { callback.onResult(result); }
    }

    public class GoogleApiClient
    {
        public IntPtr RawObject { get; }
        public GoogleApiClient(IntPtr rawObject) { RawObject = rawObject; }
        public GoogleApiClient() { }
        public bool isConnected() => true;
    }
}
