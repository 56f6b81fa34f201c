// Stand-in for Unity's UnityEngine (audio): AudioClip (length read from WAV data) and AudioSource (play state only, no sound output).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity's AudioType has many more members; WAV keeps Unity's value of 20.
    /// </summary>
    public enum AudioType { UNKNOWN = 0, WAV = 20 }

    public sealed class AudioClip : Object
    {
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public int channels { get; private set; }

        // Reads the RIFF/WAVE header ("fmt " and "data" chunks); anything else gives an empty clip.
        internal static AudioClip FromWav(byte[] data, string name)
        {
            var clip = new AudioClip { name = name };
            if (data == null || data.Length < 12 || BitConverter.ToInt32(data, 0) != 0x46464952 || BitConverter.ToInt32(data, 8) != 0x45564157) return clip;
            int bits = 16;
            for (int p = 12; p + 8 <= data.Length;)
            {
                int id = BitConverter.ToInt32(data, p), size = BitConverter.ToInt32(data, p + 4);
                if (id == 0x20746D66 && p + 24 <= data.Length) { clip.channels = BitConverter.ToInt16(data, p + 10); clip.frequency = BitConverter.ToInt32(data, p + 12); bits = BitConverter.ToInt16(data, p + 22); }
                else if (id == 0x61746164 && clip.channels > 0 && bits > 0) clip.samples = Math.Min(size, data.Length - p - 8) / (clip.channels * Math.Max(1, bits / 8));
                p += 8 + size + (size & 1);
            }
            return clip;
        }
    }

    public class AudioSource : Behaviour
    {
        bool m_Playing;
        double m_StartedAt;
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool playOnAwake = true;

        public void Play() { m_Playing = clip != null; m_StartedAt = Time.s_UnscaledTime; }
        public void Stop() { m_Playing = false; }

        void OnEnable() { if (playOnAwake && clip != null) Play(); }
        void OnDisable() { Stop(); }
    }
}
