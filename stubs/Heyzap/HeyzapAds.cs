// Stands in for the Heyzap ads SDK: HeyzapAds.start, and the rewarded (HZIncentivizedAd) and
// interstitial (HZInterstitialAd) ads. fetch makes an ad of that tag ready; show uses it up.
using System.Collections.Generic;
using UnityEngine;

public static class HeyzapAds
{
    public const int FLAG_NO_OPTIONS = 0;

    public static void start(string publisherId, int options)
    {
        EngineHost.Log("HeyzapAds.start " + publisherId);
    }
}

public static class HZIncentivizedAd
{
    public delegate void AdDisplayListener(string state, string tag);

    static readonly HashSet<string> ready = new HashSet<string>();
    static AdDisplayListener listener;

    public static void setDisplayListener(AdDisplayListener l) { listener = l; }

    public static void fetch(string tag)
    {
        ready.Add(tag);
        EngineHost.Log("HZIncentivizedAd.fetch " + tag);
    }

    public static bool isAvailable(string tag) { return ready.Contains(tag); }

    // For EngineHost.Reset: no ad ready, no listener.
    internal static void Reset() { ready.Clear(); listener = null; }

    // A ready ad is watched to the end at once: the listener hears "show", "incentivized_result_complete", "hide".
    public static void show(string tag)
    {
        if (!ready.Remove(tag))
        {
            EngineHost.Log("HZIncentivizedAd.show " + tag + ": no ad ready");
            return;
        }
        EngineHost.Log("HZIncentivizedAd.show " + tag);
        foreach (string state in new[] { "show", "incentivized_result_complete", "hide" })
            if (listener != null) listener(state, tag);
    }
}

public static class HZInterstitialAd
{
    static readonly HashSet<string> ready = new HashSet<string>();

    public static void fetch(string tag)
    {
        ready.Add(tag);
        EngineHost.Log("HZInterstitialAd.fetch " + tag);
    }

    internal static void Reset() { ready.Clear(); }

    public static bool isAvailable(string tag) { return ready.Contains(tag); }

    public static void show(string tag)
    {
        EngineHost.Log("HZInterstitialAd.show " + tag + (ready.Remove(tag) ? "" : ": no ad ready"));
    }
}
