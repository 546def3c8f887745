/*
 * Builds the splash, main-menu and chapter-loading scenes out of plain GameObjects, with no scene
 * files. Node and Add create named objects, and ScreenPanel creates a screen object that holds a
 * panel. Each scene method then sets the controlling component's fields by hand. Where the menu or
 * a level button is later passed to Wiring.Fill, that call must come last: Fill skips any field
 * that is already set, so it only creates children for the references still left empty. Chapter
 * hands the aircraft to AircraftBuilder.Build.
 */
using UnityEngine;

/// <summary>
/// The menu side's scenes in code: "Splash" (PluginManager and the two splash images), "MainMenu"
/// (MainMenuControl with its screens, each UIPanel on its screen object, and 14 chapters of level
/// buttons) and the chapter loading scenes (LoadWorld and the chapter's aircraft).
/// </summary>
public static class MenuScenes {

	/// <summary>
	/// A null parent leaves the new object at the scene root.
	/// </summary>
	static Transform Node (string name, Transform parent) {
		Transform t = new GameObject (name).transform;
		if (parent != null) t.parent = parent;
		return t;
	}

	/// <summary>
	/// Returns the component rather than the node, so callers reach the object through its
	/// transform or gameObject.
	/// </summary>
	static T Add<T> (string name, Transform parent) where T : Component {
		return Node (name, parent).gameObject.AddComponent<T> ();
	}

	// A screen object holding its own panel; overlays start switched off and see-through.
	static UIPanel ScreenPanel (string name, Transform parent, bool active, out GameObject screen) {
		// Every screen starts at alpha 0, the three tabs included, even though they are left
		// active.
		UIPanel panel = Add<UIPanel> (name, parent);
		panel.alpha = 0;
		screen = panel.gameObject;
		screen.SetActive (active);
		return panel;
	}

	public static void Splash () {
		// Make fills the plugin manager's unset public fields two levels deep before the splash
		// keeps a reference to it.
		PluginManager plugins = Wiring.Make<PluginManager> ("PluginManager");
		SplashScreen splash = Add<SplashScreen> ("SplashScreen", null);
		splash.splash1 = Add<SpriteRenderer> ("Splash1", splash.transform);
		splash.splash2 = Add<SpriteRenderer> ("Splash2", splash.transform);
		splash.pluginManager = plugins;
		splash.showTime = 1f;
		splash.fadeTime = 0.5f;
	}

	public static void MainMenu () {
		MainMenuControl m = Add<MainMenuControl> ("MainMenu", null);
		Transform ui = m.transform;
		m.backGroundScrollSpeed = 0.02f;
		m.bottomBgSpeed = 1f;
		m.bottomBgAmp = 10f;
		m.pointerMovementSpeed = 0.1f;
		m.transparencySpeed = 4f;
		m.chapterPanelMovementSpeed = 5f;

		m.backGroundRenderer = Add<Renderer> ("BackGround", ui);
		m.backGroundTransform = m.backGroundRenderer.transform;
		// The flight camera has no parent, so it sits at the scene root outside the menu
		// hierarchy.
		m.flightCameraTransform = Add<Camera> ("FlightCamera", null).transform;
		m.menuMusic = Add<AudioSource> ("MenuMusic", ui);
		m.pointerTransform = Node ("Pointer", ui);
		m.playButton = Add<UIButton> ("PlayButton", ui);
		m.modeButton = Add<UIButton> ("ModeButton", ui);
		m.settingsButton = Add<UIButton> ("SettingsButton", ui);
		// The three buttons stack in one column at x -560, 120 units apart, with mode at the
		// middle height of 0.
		m.playButton.transform.localPosition = new Vector3 (-560, 120, 0);
		m.modeButton.transform.localPosition = new Vector3 (-560, 0, 0);
		m.settingsButton.transform.localPosition = new Vector3 (-560, -120, 0);

		// The three tabs.
		m.chaptersScreenPanel = ScreenPanel ("chaptersScreen", ui, true, out m.chaptersScreen);
		m.modeScreenPanel = ScreenPanel ("modeSelectionScreen", ui, true, out m.modeSelectionScreen);
		m.settingsScreenPanel = ScreenPanel ("settingsScreen", ui, true, out m.settingsScreen);
		// The overlays.
		m.quitScreenPanel = ScreenPanel ("quitScreen", ui, false, out m.quitScreen);
		m.aDScreenPanel = ScreenPanel ("aDScreen", ui, false, out m.aDScreen);
		m.notificationPanel = ScreenPanel ("notificationScreen", ui, false, out m.notificationScreen);
		m.rateUsPanel = ScreenPanel ("rateUsScreen", ui, false, out m.rateUsScreen);
		m.twitterPanel = ScreenPanel ("twitterScreen", ui, false, out m.twitterScreen);
		m.buyFullGamePanel = ScreenPanel ("buyFullGameScreen", ui, false, out m.buyFullGameScreen);
		GameObject vibrationScreen;
		// Only the vibration screen's panel is stored on the menu; the screen object stays in this
		// local.
		m.vibrationScreenPanel = ScreenPanel ("vibrationScreen", ui, false, out vibrationScreen);
		m.adScreenLabel = Add<UILabel> ("adScreenLabel", m.aDScreen.transform);

		// The chapters screen: the sliding strip between two edges a screen width apart.
		Transform chaptersScreen = m.chaptersScreen.transform;
		m.chaptersHolder = Node ("chaptersHolder", chaptersScreen);
		m.leftEdge = Node ("leftEdge", chaptersScreen);
		m.rightEdge = Node ("rightEdge", chaptersScreen);
		// Placed at -640 and 640, the edges are 1280 units apart.
		m.leftEdge.localPosition = new Vector3 (-640, 0, 0);
		m.rightEdge.localPosition = new Vector3 (640, 0, 0);
		m.leftArrow = Node ("leftArrow", chaptersScreen).gameObject;
		m.rightArrow = Node ("rightArrow", chaptersScreen).gameObject;
		m.chapterText = Add<UILabel> ("chapterText", chaptersScreen);
		m.chaptersFadeObjects = Add<UIPanel> ("chaptersFadeObjects", chaptersScreen);
		m.comingSoonText = Add<UISprite> ("comingSoonText", chaptersScreen);
		// Both arrays get one slot per name in Scenes.ChapterNames, so there are 14 chapters and
		// 14 indicators.
		m.chapterIndicators = new UISprite[Scenes.ChapterNames.Length];
		m.chapters = new ChapterHolder[Scenes.ChapterNames.Length];
		for (int i = 0; i < m.chapters.Length; i++) {
			m.chapterIndicators[i] = Add<UISprite> ("ChapterIndicator" + (i + 1), chaptersScreen);
			ChapterHolder chapter = m.chapters[i] = Add<ChapterHolder> ("Chapter" + (i + 1), m.chaptersHolder);
			chapter.chapterNumber = i + 1;
			chapter.chapterName = Scenes.ChapterNames[i];
			chapter.thisTransform = chapter.transform;
			// Five missions and free flight; chapter 14 has four missions and its free-flight
			// button, which LevelButtonClick is given as level 6 (checked as 5, loaded as 6).
			int[] numbers = i == 13 ? new[] { 1, 2, 3, 4, 6 } : new[] { 1, 2, 3, 4, 5, 6 };
			chapter.levels = new LevelButton[numbers.Length];
			for (int j = 0; j < numbers.Length; j++) {
				// Objects are named after the level number, so chapter 14 has Level1 to Level4 and
				// Level6 but no Level5.
				LevelButton b = Add<LevelButton> ("Level" + numbers[j], chapter.transform);
				b.levelNumber = numbers[j];
				b.thisTransform = b.transform;
				b.levelButton = b.gameObject.AddComponent<UIButton> ();
				b.buttonCollider = b.gameObject.AddComponent<BoxCollider> ();
				// Fill runs after the button, collider and transform are set, so it keeps those
				// and creates only the missing references, among them the levelText the next line
				// writes to.
				Wiring.Fill (b);
				// Level 6 is always labelled "Free Flight"; every other level shows its number.
				b.levelText.text = numbers[j] == 6 ? "Free Flight" : numbers[j].ToString ();
				chapter.levels[j] = b;
			}
		}
		m.unlockAllLevelsButton = Node ("unlockAllLevelsButton", ui).gameObject;
		m.socialButtons = Node ("socialButtons", ui).gameObject;

		// The mode screen: a button and a sprite per mode.
		m.modeButtons = new GameObject[3];
		// Each of the three modes gets a button object and a sprite under the mode screen, named
		// Mode1 to Mode3.
		m.modeSprites = new Transform[3];
		for (int i = 0; i < 3; i++) {
			m.modeButtons[i] = Node ("Mode" + (i + 1) + "Button", m.modeSelectionScreen.transform).gameObject;
			m.modeSprites[i] = Node ("Mode" + (i + 1) + "Sprite", m.modeSelectionScreen.transform);
		}

		// The settings screen: 0..1 sliders and 0/1 toggles.
		Transform settings = m.settingsScreen.transform;
		m.rollSensitivitySlider = Add<UISlider> ("rollSensitivitySlider", settings);
		m.pitchSensitivitySlider = Add<UISlider> ("pitchSensitivitySlider", settings);
		m.volumeSlider = Add<UISlider> ("volumeSlider", settings);
		m.terrainQualitySlider = Add<UISlider> ("terrainQualitySlider", settings);
		// The on/off settings are UISlider components as well, just like the real sliders above.
		m.treesToggle = Add<UISlider> ("treesToggle", settings);
		m.shadowsToggle = Add<UISlider> ("shadowsToggle", settings);
		m.vibrationToggle = Add<UISlider> ("vibrationToggle", settings);
		m.languageLabel = Add<UILabel> ("languageLabel", settings);

		// This call comes after every assignment above, so it only adds new child objects for the
		// menu fields that are still empty.
		Wiring.Fill (m);
	}

	// A chapter's loading scene: the loading screen and the chapter's aircraft, kept for "Game".
	public static void Chapter (int chapter) {
		LoadWorld world = Add<LoadWorld> ("LoadWorld", null);
		// The loading camera is a child of LoadWorld, and the background and both texts hang under
		// the camera.
		Camera camera = Add<Camera> ("LoadingCamera", world.transform);
		world.thisAudioListener = camera.gameObject.AddComponent<AudioListener> ();
		world.backGroundImage = Add<SpriteRenderer> ("BackGround", camera.transform).transform;
		world.loadingText = Add<SpriteRenderer> ("LoadingText", camera.transform);
		world.firstTimeText = Add<SpriteRenderer> ("FirstTimeText", camera.transform);
		// The chapter number passed in runs from 1 to 14, as registered in Scenes.RegisterAll, and
		// the same number picks the aircraft build.
		AircraftBuilder.Build (chapter);
	}
}
