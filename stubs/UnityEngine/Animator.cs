// Stand-in for Unity's UnityEngine (animation): Animator without clips; parameter values and the last played state are kept.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        Dictionary<string, object> m_Params = new Dictionary<string, object>();
        object m_ParamsOwner; // a field-by-field copy of this component gets its own parameter table on first use
        public float speed = 1f;
        internal int playedStateHash;
        internal int playCount;

        Dictionary<string, object> Params
        {
            get
            {
                if (!ReferenceEquals(m_ParamsOwner, this)) { m_Params = new Dictionary<string, object>(m_Params); m_ParamsOwner = this; }
                return m_Params;
            }
        }

        public static int StringToHash(string name)
        {
            // stable 32-bit hash of the name (FNV-1a)
            unchecked
            {
                uint h = 2166136261;
                foreach (char c in name) { h ^= c; h *= 16777619; }
                return (int)h;
            }
        }

        // A trigger stays set until ResetTrigger: there is no controller transition to consume it.
        public void SetTrigger(string name) => Params[name] = true;
        public void ResetTrigger(string name) => Params[name] = false;
        public void SetBool(string name, bool v) => Params[name] = v;
        public bool GetBool(string name) => Params.TryGetValue(name, out var v) && v is bool b && b;
        public void SetFloat(string name, float v) => Params[name] = v;
        public float GetFloat(string name) => Params.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public void SetInteger(string name, int v) => Params[name] = v;
        public int GetInteger(string name) => Params.TryGetValue(name, out var v) && v is int i ? i : 0;

        public void Play(string stateName) => Play(StringToHash(stateName));
        public void Play(string stateName, int layer, float normalizedTime = float.NegativeInfinity) => Play(StringToHash(stateName));
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) { playedStateHash = stateNameHash; playCount++; }
    }
}
