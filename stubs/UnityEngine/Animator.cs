// Stand-in for Unity's UnityEngine (animation): Animator without clips; parameter values and the last played state are kept.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        Dictionary<string, object> m_Params = new Dictionary<string, object>();
        [NonSerialized] object m_ParamsOwner; // a copy made by Instantiate gets its own parameter table on first use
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

        // A trigger stays set until ResetTrigger: there is no controller transition to consume it.
        public void SetTrigger(string name) => Params[name] = true;

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) { playedStateHash = stateNameHash; playCount++; }
    }
}
