using System;
using UnityEngine;

/// <summary>
/// The start: keeps PlayerPrefs in the file PLAYERPREFS_FILE names (playerprefs.txt by default),
/// registers the scenes, loads "Splash", then runs typed commands from standard input until it ends.
/// </summary>
public static class Program {

	public static void Main () {
		PlayerPrefs.FilePath = Environment.GetEnvironmentVariable ("PLAYERPREFS_FILE") ?? "playerprefs.txt";
		Scenes.RegisterAll ();
		EngineHost.LoadScene ("Splash");
		Console.WriteLine (Commands.Usage);
		string line;
		while ((line = Console.ReadLine ()) != null) {
			Console.WriteLine ("> " + line);
			try {
				Commands.Execute (line);
			} catch (Exception e) {
				Console.WriteLine ("error: " + e.GetType ().Name + ": " + e.Message + " " + e.StackTrace?.Split ('\n')[0].Trim ());
			}
		}
	}
}
