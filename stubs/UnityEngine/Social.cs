// Stands in for UnityEngine.Social and its default local platform: sign-in succeeds on the next frame, reports are recorded.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        public static readonly List<string> Reports = new List<string>();
        public static ISocialPlatform Active { get; set; } = new Local();
        public static ILocalUser localUser { get { return Active.localUser; } }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            // Reports are recorded here whatever Active holds, while Unity's Social passes them on
            // to the Active platform.
            Reports.Add("progress " + achievementID + " " + progress);
            callback?.Invoke(true);
        }
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Reports.Add("score " + board + " " + score);
            callback?.Invoke(true);
        }

        internal static void Reset() { Reports.Clear(); Active = new Local(); }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }

    public class Local : ISocialPlatform, ILocalUser
    {
        public ILocalUser localUser { get { return this; } }
        public bool authenticated { get; private set; }
        public void Authenticate(Action<bool> callback)
        {
            EngineHost.NextFrame(() => { authenticated = true; callback?.Invoke(true); });
        }
        public virtual void ShowAchievementsUI() { EngineHost.Log("ShowAchievementsUI"); }
        public virtual void ShowLeaderboardUI() { EngineHost.Log("ShowLeaderboardUI"); }
    }
}
