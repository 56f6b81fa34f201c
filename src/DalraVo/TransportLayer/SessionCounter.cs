/*
 * Counts the game's launches in PlayerPrefs. TransportLayer calls CountSession on every scene
 * start, but only the first call of a run counts, so reloading the scene is not a new session.
 * The first launch is session 1.
 */
using UnityEngine;

namespace DalraVo.TransportLayer
{
    public static class SessionCounter
    {
        const string SessionCountPrefKey = "SessionCount";
        static bool isCounted;

        public static int SessionCount
        {
            get { return PlayerPrefs.GetInt(SessionCountPrefKey, 0); }
        }

        public static void CountSession()
        {
            if (isCounted)
                return;
            isCounted = true;
            PlayerPrefs.SetInt(SessionCountPrefKey, SessionCount + 1);
            PlayerPrefs.Save();
        }
    }
}
