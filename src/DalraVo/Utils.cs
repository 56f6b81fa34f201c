/*
 * Opens the studio's social pages by first launching an app deep link with Application.OpenURL,
 * waiting about one second, and then opening the web page only if the game was not paused in that
 * time. Each routine clears the shared leftApp flag before launching the link, and
 * OnApplicationPause sets it, so a pause inside the wait is read as the app link having worked. A
 * per-network opening flag ignores repeat calls while that network's routine is still running.
 * Awake keeps the first instance in the static Instance and destroys the GameObject of any later
 * copy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DalraVo
{
    public class Utils : MonoBehaviour
    {
        /// <summary>
        /// Holds the first Utils to run Awake; later copies destroy their own GameObject and never
        /// replace it.
        /// </summary>
        public static Utils Instance;

        string facebookAndroidAppURL = "fb://page/100000000000000";
        string facebookIosAppURL = "fb://profile/100000000000000";
        string facebookPageURL = "https://www.facebook.com/examplestudio/";
        string twitterAppURL = "twitter://user?screen_name=examplestudio";
        string twitterPageURL = "https://www.twitter.com/examplestudio/";
        string youtubeURL = "http://www.youtube.com/examplestudio";
        string instagramAppURL = "instagram://user?username=examplestudio";
        string instagramPageURL = "https://www.instagram.com/examplestudio";

        static string storePageURL;

        /// <summary>
        /// Read-only view of the static storePageURL; it has no setter, so callers cannot change
        /// it.
        /// </summary>
        public static string StorePageURL
        {
            get { return storePageURL; }
        }

        /// <summary>
        /// Shared by the Facebook, Twitter and Instagram routines: true once the app has been
        /// paused since the routine cleared it.
        /// </summary>
        bool leftApp;

        /// <summary>
        /// True while that network's routine runs, so taps during its roughly one-second wait start
        /// no second routine.
        /// </summary>
        bool facebookOpening;
        bool twitterOpening;
        bool youtubeOpening;
        bool instagramOpening;

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Records only the pause; resuming does not clear the flag, so the routines reset it
        /// themselves.
        /// </summary>
        private void OnApplicationPause(bool paused)
        {
            if (paused)
                leftApp = true;
        }
        
        public void OpenFacebookPage()
        {
            if (!facebookOpening)
                StartCoroutine(OpenFacebookPageRoutine());
        }

        IEnumerator OpenFacebookPageRoutine()
        {
            facebookOpening = true;
            // Cleared before the link opens so that a pause from an earlier visit does not count
            // as this link succeeding.
            leftApp = false;

            Application.OpenURL(facebookAndroidAppURL);

            // Real time, so the wait still ends when Time.timeScale is 0, for example on a paused
            // game screen.
            yield return new WaitForSecondsRealtime(1f);
            // No pause within one second means no app took the deep link, so the web page opens
            // instead; otherwise the flag is reset for the next use.
            if (!leftApp)
                Application.OpenURL(facebookPageURL);
            else
                leftApp = false;

            // Cleared only after the wait, so calls made during that second are dropped.
            facebookOpening = false;

            yield return null;
        }
        public void OpenTwitterPage()
        {
            if (!twitterOpening)
                StartCoroutine(OpenTwitterPageRoutine());
        }

        IEnumerator OpenTwitterPageRoutine()
        {
            twitterOpening = true;
            leftApp = false;

            Application.OpenURL(twitterAppURL);

            yield return new WaitForSecondsRealtime(1f);
            if (!leftApp)
                Application.OpenURL(twitterPageURL);
            else
                leftApp = false;

            twitterOpening = false;

            yield return null;
        }
        public void OpenYoutubePage()
        {
            if (!youtubeOpening)
                StartCoroutine(OpenYoutubePageRoutine());
        }

        /// <summary>
        /// Opens one web URL with no app attempt; the wait only keeps youtubeOpening true for a
        /// second of real time plus one frame.
        /// </summary>
        IEnumerator OpenYoutubePageRoutine()
        {
            youtubeOpening = true;

            Application.OpenURL(youtubeURL);

            yield return new WaitForSecondsRealtime(1f);

            yield return null;

            youtubeOpening = false;
        }
        public void OpenInstagramPage()
        {
            if (!instagramOpening)
                StartCoroutine(OpenInstagramPageRoutine());
        }

        IEnumerator OpenInstagramPageRoutine()
        {
            instagramOpening = true;
            leftApp = false;

            Application.OpenURL(instagramAppURL);

            yield return new WaitForSecondsRealtime(1f);
            if (!leftApp)
                Application.OpenURL(instagramPageURL);
            else
                leftApp = false;

            instagramOpening = false;

            yield return null;
        }
    }
}
