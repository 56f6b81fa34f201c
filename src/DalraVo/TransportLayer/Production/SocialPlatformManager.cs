/*
 * Wraps sign-in, score and achievement reporting, and the leaderboard and achievement screens, on
 * top of Google Play Games, which Initialize activates as Unity's Social backend. A PlayerPrefs
 * flag remembers whether the player was signed in, so Initialize can authenticate again on the
 * next launch. The flag is set on a successful sign-in and is resynced with the live state when
 * OnApplicationPause reports a pause. Report calls are skipped while unauthenticated, and the UI
 * calls sign in first.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;

namespace DalraVo.TransportLayer.Production
{
    public class SocialPlatformManager: ISocialPlatformManager
    {
        #region Internal Variables

        public event Action<bool>					AuthenticateCallback;
        public event Action<long,string,bool>		ReportScoreCalback;
        public event Action<string,double,bool>		ReportProgressCallback;
        public event Action<string,int,bool>		IncrementAchievementCallback;
        #endregion

        public void Initialize(bool logEnabled = false)
        {
	        GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = logEnabled;
	        // Activate must run before any Social call, so that those calls go to Play Games.
	        GooglePlayGames.PlayGamesPlatform.Activate();

	        // Only players who signed in before are authenticated automatically; the others wait
	        // for an explicit Authenticate or a UI call.
	        if(IsLoggedin)
	        {
		        Authenticate(null);
	        }
        }

        public void Authenticate(Action<bool> callback = null)
        {
            // When already authenticated nothing runs, so neither the callback nor
            // AuthenticateCallback fires, and a caller waiting on the callback gets no answer.
            if(!IsAuthenticated)
            {
                Social.localUser.Authenticate(success =>
                {
                    onAuthenticationCallback(success);
                    if(callback != null)
                    {
                        callback(success);
                    }
                });
            }
        }

        private void onAuthenticationCallback(bool success)
        {
            // A failed attempt leaves the stored flag unchanged; only OnApplicationPause clears
            // it.
            if(success)
            {
                IsLoggedin = true;
            }

            if(AuthenticateCallback != null)
            {
	       		AuthenticateCallback(success);
	       	}
        }

        public bool IsAuthenticated
	    {
		    get
		    {
			    return Social.localUser.authenticated;
		    }
	    }

        public bool IsLoggedin
	    {
		    get
		    {
			    return PlayerPrefs.GetInt("SocialPlatformLoggedin", 0) == 1;
		    }
		    set
		    {
			    PlayerPrefs.SetInt("SocialPlatformLoggedin", value?1:0);
		    }
	    }

	    public void ReportScore(long score, string boardID)
        {
            // Skipped entirely when not authenticated, so ReportScoreCalback does not fire and the
            // score is not kept for later.
            if (IsAuthenticated)
            {
                Social.ReportScore( score, boardID, sended =>
                {
                    if (ReportScoreCalback != null)
                    {
                        ReportScoreCalback(score, boardID, sended);
                    }
                });
            }
        }

        public void ReportProgress(string achievementID, double progress)
        {
            if (IsAuthenticated)
            {
                Social.ReportProgress(achievementID, progress, sended =>
                {
                    if (ReportProgressCallback != null)
                    {
                        ReportProgressCallback(achievementID, progress, sended);
                    }
                });
            }
        }

        public void IncrementAchievement(string achievementID, int steps)
        {
            if (IsAuthenticated)
            {
                // Calls the Play Games instance directly rather than Social; as with the other
                // reports, nothing happens while unauthenticated.
                GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement(achievementID,steps , sended =>
                {
                    if (IncrementAchievementCallback != null)
                    {
                        IncrementAchievementCallback(achievementID, steps, sended);
                    }
                });
            }
        }

        public void ShowLeaderboards()
        {
            if (IsAuthenticated)
            {
	            Social.ShowLeaderboardUI();
            }
            else
            {
                // Signs in first and opens the leaderboard UI only if that sign-in succeeds; a
                // failed sign-in shows nothing.
                Authenticate(authResult =>
                {
                    if(authResult)
                    {
                        Social.ShowLeaderboardUI();
                    }
                });
            }
        }

        public void ShowAchievements()
        {
            if (IsAuthenticated)
            {
	            Social.ShowAchievementsUI();
            }
            else
            {
                  Authenticate(auth =>
                {
                    if(auth)
                    {
                        Social.ShowAchievementsUI();
                    }
                   
                });
            }
        }

        public void SignOut()
        {
            // Leaves the stored flag alone, so IsLoggedin stays as it was until OnApplicationPause
            // copies the live authentication state into it.
            GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
        }

	    public void OnApplicationPause (bool paused)
	    {
		    // Only pauses update the flag. They copy the live state, so a sign-out during the
		    // session is remembered at the next launch.
		    if(paused)
		    {
			    IsLoggedin = IsAuthenticated;
		    }
	    }
    }
}
