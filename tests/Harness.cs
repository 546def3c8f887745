using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// Starts the game from one of the start's own scenes on a fresh engine and a PlayerPrefs file of
/// the test's own, and drives it with the start's typed commands.
/// </summary>
public static class Play {

	public static string PrefsFile;

	// Fresh engine; prefs given as key=value (ints, or text after "s:") are saved first, as an
	// earlier session would have left them.
	public static void Start (string scene, params string[] prefs) {
		EngineHost.Reset ();
		MainMenuControl.loggedInToSocial = false;
		PluginManager.disableAds = false;
		PrefsFile = Path.Combine (Path.GetTempPath (), "prefs-" + Guid.NewGuid ().ToString ("N") + ".txt");
		PlayerPrefs.FilePath = PrefsFile;
		Scenes.RegisterAll ();
		if (prefs.Length > 0) Seed (prefs);
		EngineHost.LoadScene (scene);
	}

	// The prefs a finished first start leaves, then the given ones.
	public static void Seed (params string[] prefs) {
		if (!PlayerPrefs.HasKey ("100")) {
			EngineHost.LoadScene ("Splash");
			EngineHost.Frame ();
		}
		foreach (string p in prefs) {
			string[] kv = p.Split ('=');
			if (kv[1].StartsWith ("s:")) PlayerPrefs.SetString (kv[0], kv[1].Substring (2));
			else PlayerPrefs.SetInt (kv[0], int.Parse (kv[1]));
		}
		PlayerPrefs.Save ();
	}

	// A later start of the game on the same PlayerPrefs file.
	public static void Restart (string scene) {
		EngineHost.Reset ();
		MainMenuControl.loggedInToSocial = false;
		PlayerPrefs.FilePath = PrefsFile;
		Scenes.RegisterAll ();
		EngineHost.LoadScene (scene);
	}

	public static void Do (params string[] commands) {
		foreach (string c in commands) Commands.Execute (c);
	}

	public static int Pref (string key) { return PlayerPrefs.GetInt (key); }

	public static T Find<T> () where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T> (); }

	public static bool Logged (string text) { return EngineHost.Logs.Any (l => l.Contains (text)); }

	// No script may have thrown while the test ran.
	public static void NoErrors () {
		Assert.DoesNotContain (EngineHost.Logs, l => l.Contains ("Exception"));
	}
}
