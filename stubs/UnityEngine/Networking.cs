// Stand-in for Unity's UnityEngine (WWW, Networking): no network; file:// URLs and plain paths are read from disk at once.
using System;
using System.IO;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        public string url { get; }
        public byte[] bytes { get; }
        public string error { get; }
        public override bool keepWaiting => false;

        public WWW(string url)
        {
            this.url = url;
            (bytes, error) = Networking.UnityWebRequest.Fetch(url);
            if (error != null) Debug.LogWarning($"WWW {url}: {error}");
        }

        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType) => AudioClip.FromWav(bytes, Path.GetFileNameWithoutExtension(url ?? ""));

        public void Dispose() { }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public string url { get; set; }
        public UnityWebRequest(string url) { this.url = url; }
        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);
        public void Dispose() { }

        // Local files only: the bytes, or an error text for a missing file or a network URL.
        internal static (byte[] data, string error) Fetch(string url)
        {
            if (string.IsNullOrEmpty(url)) return (null, "empty URL");
            string path = url;
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) path = Uri.UnescapeDataString(url.Substring(7));
            else if (url.Contains("://")) return (null, "no network in this build");
            try { return (File.ReadAllBytes(path), null); }
            catch (Exception e) { return (null, "Cannot read file: " + e.Message); }
        }
    }
}
