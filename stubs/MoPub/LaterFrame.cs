// Stand-in helper for the ad SDKs (MoPub, Unity Monetization): runs SDK callbacks on a later frame, as the real SDKs answer
// asynchronously. A hidden GameObject is created on demand; its Update runs the callbacks queued before this frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SdkStandIns
{
    internal class LaterFrame : MonoBehaviour
    {
        static LaterFrame runner;
        static readonly List<KeyValuePair<int, Action>> queue = new List<KeyValuePair<int, Action>>();

        public static void Run(Action callback)
        {
            if (runner == null)
            {
                queue.Clear(); // the previous runner was destroyed with its world: its callbacks are stale
                GameObject go = new GameObject("SdkCallbacks");
                DontDestroyOnLoad(go);
                runner = go.AddComponent<LaterFrame>();
            }
            queue.Add(new KeyValuePair<int, Action>(Time.frameCount, callback));
        }

        void Update()
        {
            int now = Time.frameCount;
            List<KeyValuePair<int, Action>> due = queue.FindAll(q => q.Key < now);
            queue.RemoveAll(q => q.Key < now);
            foreach (KeyValuePair<int, Action> q in due) q.Value();
        }
    }
}
