// Stand-in for Easy Mobile's native UI, game services and store review: each logs what it would show;
// a native alert is dismissed at once.
using UnityEngine;

namespace EasyMobile
{
    /// <summary>
    /// Empty here: Easy Mobile's popup raises OnComplete with the pressed button, but this one has
    /// no event, so no choice returns.
    /// </summary>
    public class AlertPopup
    {
    }

    public static class NativeUI
    {
        #region Fields
        private static AlertPopup mShowing;
        #endregion

        #region Alert
        public static AlertPopup Alert(string pTitle, string pMessage)
        {
            AlertPopup popup = new AlertPopup();
            mShowing = popup;
            Debug.Log("EasyMobile: alert \"" + pTitle + "\": " + pMessage);
            mShowing = null;
            return popup;
        }

        public static bool IsShowingAlert()
        {
            return mShowing != null;
        }
        #endregion
    }

    public static class GameServices
    {
        #region Leaderboard
        public static void ShowLeaderboardUI()
        {
            Debug.Log("EasyMobile: show leaderboard UI");
        }

        public static void ReportScore(long pScore, string pLeaderboardName)
        {
            Debug.Log("EasyMobile: report score " + pScore + " to leaderboard " + pLeaderboardName);
        }
        #endregion
    }

    public static class StoreReview
    {
        #region Rating
        public static void RequestRating()
        {
            Debug.Log("EasyMobile: request rating");
        }
        #endregion
    }
}
