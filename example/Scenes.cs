using UnityEngine;

/// <summary>
/// Registers every scene the scripts load by name: "Splash", "MainMenu", one loading scene per
/// chapter name (the names MainMenuControl loads through ChapterHolder.chapterName), "Game" and
/// "Staging".
/// </summary>
public static class Scenes {

	public static readonly string[] ChapterNames = {
		"Chapter1", "Chapter2", "Chapter3", "Chapter4", "Chapter5", "Chapter6", "Chapter7",
		"Chapter8", "Chapter9", "Chapter10", "Chapter11", "Chapter12", "Chapter13", "Chapter14"
	};

	public static void RegisterAll () {
		EngineHost.RegisterScene ("Splash", MenuScenes.Splash);
		EngineHost.RegisterScene ("MainMenu", MenuScenes.MainMenu);
		for (int i = 0; i < ChapterNames.Length; i++) {
			int chapter = i + 1;
			EngineHost.RegisterScene (ChapterNames[i], () => MenuScenes.Chapter (chapter));
		}
		EngineHost.RegisterScene ("Game", () => GameScene.Build ());
		EngineHost.RegisterScene ("Staging", () => StagingScene.Build ());
	}
}
