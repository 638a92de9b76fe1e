// Stand-in for the Unity engine's social API on Game Center: a local sign-in that always succeeds and a kept record of achievement progress.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        class LocalPlayer : ILocalUser
        {
            bool signedIn;
            public bool authenticated { get { return signedIn; } }
            public string userName { get { return "LocalPlayer"; } }

            // The local player signs in at once.
            public void Authenticate(Action<bool> callback)
            {
                signedIn = true;
                Debug.Log("Social: local player " + userName + " signed in");
                if (callback != null) callback(true);
            }
        }

        static readonly LocalPlayer player = new LocalPlayer();

        // Stand-in record for tests: the highest progress reported for each achievement id.
        public static readonly Dictionary<string, double> ReportedProgress = new Dictionary<string, double>();

        public static ILocalUser localUser { get { return player; } }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            double old;
            if (!ReportedProgress.TryGetValue(achievementID, out old) || progress > old)
                ReportedProgress[achievementID] = progress;
            Debug.Log("Social: achievement " + achievementID + " progress " + progress);
            if (callback != null) callback(true);
        }

        public static void ShowAchievementsUI()
        {
            Debug.Log("Social: achievements UI shown (" + ReportedProgress.Count + " reported)");
        }
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    public static class GameCenterPlatform
    {
        public static void ResetAllAchievements(Action<bool> callback)
        {
            Social.ReportedProgress.Clear();
            Debug.Log("Social: all achievements reset");
            if (callback != null) callback(true);
        }
    }
}
