// Stands in for Google Play Games' PlayGamesPlatform: Activate makes it Social.Active, on top of the
// engine stand-in's local sign-in (which succeeds) and its recorded reports.
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : Local
    {
        public static bool DebugLogEnabled;

        public static PlayGamesPlatform Activate()
        {
            PlayGamesPlatform platform = new PlayGamesPlatform();
            Social.Active = platform;
            EngineHost.Log("PlayGamesPlatform.Activate");
            return platform;
        }
    }
}
