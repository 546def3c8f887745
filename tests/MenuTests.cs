/*
 * Drives the menu side through the Play harness: each test starts a fresh engine on one scene with
 * its own seeded PlayerPrefs, types commands through Play.Do, then checks the saved prefs, the
 * loaded scene name, UI objects and the log. LevelButtonClick takes the level first and the
 * chapter second, and the level tests read LevelProgress as a running count over chapters of five
 * levels. Controllers are read through their statics after each load, never kept across a
 * Play.Start. Restart is the only call that reuses an earlier prefs file, so a test's two sessions
 * share prefs only when it uses Restart.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The menu side's jobs, from the start's own scenes and typed commands.
/// </summary>
public class MenuTests {

	/// <summary>
	/// Reads the static on every use, so a reference taken before a scene change is never reused.
	/// </summary>
	static MainMenuControl Menu { get { return MainMenuControl.control; } }

	[Fact]
	public void SplashShowsBothImagesInTurnThenLoadsTheMenuKeepingPluginManager () {
		// With no prefs given, Start skips Seed, so the splash runs as a real first start on an
		// empty prefs file.
		Play.Start ("Splash");
		Play.Do ("frame");
		SplashScreen splash = Play.Find<SplashScreen> ();
		Assert.True (splash.splash1.enabled && !splash.splash2.enabled);
		Play.Do ("wait 1.3");
		// By 1.3 s the first image is fading: its alpha is already below 0.9.
		Assert.True (splash.splash1.color.a < 0.9f);
		Play.Do ("wait 0.5");
		Assert.True (splash.splash2.enabled && !splash.splash1.enabled);
		// About 3.3 s in, the splash has handed over to the menu.
		Play.Do ("wait 1.5");
		Assert.Equal ("MainMenu", Application.loadedLevelName);
		// No ShowedVibrationMessage was seeded, so the vibration notice is clicked away before the
		// level button.
		Play.Do ("click VibrationOkButtonClick", "wait 0.5", "click LevelButtonClick 1 1", "wait 1");
		Assert.Equal ("Game", Application.loadedLevelName);
		// A destroyed Unity object compares as false, so this shows PluginManager outlived two
		// scene loads.
		Assert.True (PluginManager.manager);
		Play.NoErrors ();
	}

	[Fact]
	public void FirstStartWritesTheDefaultsAndASecondStartKeepsWhatWasSaved () {
		Play.Start ("Splash");
		Play.Do ("frame");
		// The first frame of a first start has already written every default checked below.
		Assert.Equal (1, Play.Pref ("LevelProgress"));
		Assert.Equal (0, Play.Pref ("CH2LV5"));
		Assert.Equal (0, Play.Pref ("CH2FreeFlightLocked"));
		// Chapter 2 comes unlocked by default while chapter 3 starts locked.
		Assert.Equal (1, Play.Pref ("CH3FreeFlightLocked"));
		Assert.Equal (5, Play.Pref ("RollSensitivity"));
		Assert.Equal (10, Play.Pref ("SoundVolume"));
		Assert.Equal (1, Play.Pref ("AdsEnabled"));
		Assert.Equal (3, Play.Pref ("RewindCounter"));
		Assert.Equal (8, Play.Pref ("RewindAdCounter"));
		Assert.Equal ("English", PlayerPrefs.GetString ("Language"));
		Assert.True (Play.Logged ("Analytics Device Hardware Stats") && Play.Logged ("Analytics PlayerType Type=NewPlayer"));
		// Mode3Select is the mode that the second start reads back as DifficultyMode 2.
		Play.Do ("wait 3.5", "click VibrationOkButtonClick", "click Mode3Select", "wait 0.5", "click LevelButtonClick 1 1", "frame");
		Assert.True (Play.Find<LoadWorld> ().firstTimeText.enabled);

		// Restart keeps PrefsFile, so this second start sees what the first one saved.
		Play.Restart ("Splash");
		Play.Do ("wait 3.5");
		Assert.Equal (2, Play.Pref ("DifficultyMode"));
		// Only a first start reports the player type, so no such event appears in this session.
		Assert.False (Play.Logged ("PlayerType"));
		Play.Do ("click LevelButtonClick 1 1", "frame");
		LoadWorld world = Play.Find<LoadWorld> ();
		// On this second flight the loading text shows instead of the first-time text.
		Assert.True (world.loadingText.enabled && !world.firstTimeText.enabled);
		Play.NoErrors ();
	}

	[Fact]
	public void CarouselOpensOnTheProgressChapterAndArrowsAndSwipesMoveItWithinBothEnds () {
		// LevelProgress 13 is two chapters of five plus three, so chapter 3 opens with levels 1 to
		// 3 free and level 4 locked; CH3LV2=2 gives its second level the Semi-Realistic badge.
		Play.Start ("MainMenu", "ShowedVibrationMessage=1", "LevelProgress=13", "CH3LV2=2");
		Play.Do ("wait 0.5");
		Assert.Equal ("Chapter3", Menu.chapterText.text);
		LevelButton[] levels = Menu.chapters[2].levels;
		Assert.True (!levels[0].lockIcon.enabled && levels[0].videoAdIcon.enabled);
		Assert.Equal ("Semi-Realistic", levels[1].badgeIcon.spriteName);
		Assert.True (levels[1].badgeIcon.enabled && !levels[2].lockIcon.enabled && levels[3].lockIcon.enabled);
		// A swipe from x 900 to x 200 moves one chapter forward, from 3 to 4.
		Play.Do ("touch 900 300 began", "frame", "touch 200 300 ended", "frame", "untouch");
		Assert.Equal ("Chapter4", Menu.chapterText.text);
		// Twenty clicks overshoot the fourteen chapters; the carousel stops at the last one and
		// hides its right arrow.
		for (int i = 0; i < 20; i++) Play.Do ("click RightArrowClick");
		Assert.Equal ("Chapter14", Menu.chapterText.text);
		Assert.False (Menu.rightArrow.activeSelf);
		// Likewise it stops at chapter 1, where the left arrow is hidden and the right one shown
		// again.
		for (int i = 0; i < 20; i++) Play.Do ("click LeftArrowClick");
		Assert.Equal ("Chapter1", Menu.chapterText.text);
		Assert.True (!Menu.leftArrow.activeSelf && Menu.rightArrow.activeSelf);
		Assert.Equal ("Airplane Circle 2", Menu.chapterIndicators[0].spriteName);
		Play.NoErrors ();
	}

	[Fact]
	public void AnOpenLevelSavesItsPlaceAndLoadsItsChapter () {
		Play.Start ("MainMenu", "ShowedVibrationMessage=1", "LevelProgress=7");
		// Level 2 of chapter 2 is the 7th level, within progress 7, so it loads and both places
		// are saved.
		Play.Do ("wait 0.5", "click LevelButtonClick 2 2", "frame");
		Assert.Equal ("Chapter2", Application.loadedLevelName);
		Assert.Equal (2, Play.Pref ("LastLoadedLevel"));
		Assert.Equal (2, Play.Pref ("LastLoadedChapter"));
	}

	[Fact]
	public void LockedLevelsDoNothingAndLockedChaptersOfferAnAdOrTheFullGame () {
		Play.Start ("MainMenu", "ShowedVibrationMessage=1", "LevelProgress=11");
		// Level 2 of chapter 3 is the 12th, beyond progress 11, so the menu stays put.
		Play.Do ("wait 0.5", "click LevelButtonClick 2 3", "frame");
		Assert.Equal ("MainMenu", Application.loadedLevelName);
		// Level 1 of chapter 3 is the 11th and within reach, but a locked chapter answers with the
		// ad screen.
		Play.Do ("click LevelButtonClick 1 3");
		Assert.True (Menu.aDScreen.activeSelf);
		Assert.Equal ("Chapter3", Menu.adScreenLabel.text);

		// Progress 61 reaches chapter 13, which offers the full game instead of an ad.
		Play.Start ("MainMenu", "ShowedVibrationMessage=1", "LevelProgress=61");
		Play.Do ("wait 0.5", "click LevelButtonClick 1 13");
		Assert.True (Menu.buyFullGameScreen.activeSelf);
	}

	[Fact]
	public void FreeFlightAsksForAShareFirstAndClosingTheShareLoadsTheChapter () {
		Play.Start ("MainMenu", "ShowedVibrationMessage=1", "LevelProgress=6");
		// Progress 6 opens the carousel on chapter 2; one step left, then level 6 of chapter 1 is
		// its free flight, which asks for a share first.
		Play.Do ("wait 0.5", "click LeftArrowClick", "click LevelButtonClick 6 1");
		Assert.True (Menu.twitterScreen.activeSelf);
		Play.Do ("click TwitterShareClick");
		Assert.True (Play.Logged ("OpenURL http://twitter.com/share?text="));
		// Closing the share screen loads the chapter with level 6 saved as the last one.
		Play.Do ("click TwitterCloseButton", "frame");
		Assert.Equal ("Chapter1", Application.loadedLevelName);
		Assert.Equal (6, Play.Pref ("LastLoadedLevel"));
	}

	[Fact]
	public void AWatchedAdUnlocksAndLoadsTheChapter () {
		Play.Start ("MainMenu", "ShowedVibrationMessage=1", "LevelProgress=11");
		// Watching the ad clears chapter 3's lock and loads it.
		Play.Do ("wait 0.5", "click LevelButtonClick 1 3", "wait 0.5", "click AdYesButtonClick", "frame");
		Assert.Equal ("Chapter3", Application.loadedLevelName);
		Assert.Equal (0, Play.Pref ("CH3FreeFlightLocked"));
		Assert.Equal (3, Play.Pref ("LastLoadedChapter"));

		// With ads off the chapter opens without the ad that is ready.
		Play.Start ("MainMenu", "ShowedVibrationMessage=1", "LevelProgress=11");
		// Set after Start, since Start puts disableAds back to false.
		PluginManager.disableAds = true;
		Play.Do ("wait 0.5", "click LevelButtonClick 1 3", "wait 0.5", "click AdYesButtonClick", "frame");
		Assert.Equal ("Chapter3", Application.loadedLevelName);
		Assert.False (Play.Logged ("HZIncentivizedAd.show"));
	}

	[Fact]
	public void WithNoAdTheNotificationShowsAndDecliningStepsBackOneChapter () {
		Play.Start ("MainMenu", "ShowedVibrationMessage=1", "LevelProgress=11");
		// With the ad already shown once, AdYes is answered by the notification screen.
		HZIncentivizedAd.show ("default");
		Play.Do ("wait 0.5", "click LevelButtonClick 1 3", "wait 0.5", "click AdYesButtonClick");
		Assert.True (Menu.notificationScreen.activeSelf);
		Play.Do ("click AdNoButtonClick");
		// Declining keeps chapter 3 locked and the carousel steps back from chapter 3 to chapter
		// 2.
		Assert.Equal (1, Play.Pref ("CH3FreeFlightLocked"));
		Play.Do ("wait 0.5");
		Assert.Equal ("Chapter2", Menu.chapterText.text);
	}

	[Fact]
	public void TheChosenModeIsMarkedAndTheNextFlightRunsInIt () {
		Play.Start ("MainMenu", "ShowedVibrationMessage=1");
		// Mode2Select saves 1, one less than the button's number.
		Play.Do ("wait 0.5", "click ModeButtonClick", "click Mode2Select");
		Assert.Equal (1, Play.Pref ("DifficultyMode"));
		Assert.True (!Menu.modeButtons[1].activeSelf && Menu.modeButtons[0].activeSelf);
		// The chosen mode's sprite is enlarged to 1.1 to mark it.
		Assert.Equal (1.1f, Menu.modeSprites[1].localScale.x, 3);
		Play.Do ("click PlayButtonClick", "wait 0.5", "click LevelButtonClick 1 1", "wait 1");
		GameManager game = GameManager.manager;
		// Mode 1 runs the flight in semi-simulation, with yaw shown and flaps hidden.
		Assert.Equal (DifficultyMode.SemiSimulation, AircraftController.controller.difficultyMode);
		Assert.True (!game.flapsSlider.gameObject.activeSelf && game.yawSlider.gameObject.activeSelf);
		Assert.Equal ("Semi-Realistic", game.levelCompleteModeSprite.spriteName);
		Play.NoErrors ();
	}

	[Theory]
	[InlineData (0, false, false, "Idealistic", "_LC_BRONZE")]
	[InlineData (2, true, true, "Realistic", "_LC_GOLD")]
	public void ArcadeHidesYawAndFlapsAndTrueSimulationShowsBoth (int mode, bool yaw, bool flaps, string sprite, string key) {
		// Mode 0 hides both sliders and shows the bronze Idealistic result; mode 2 shows both and
		// the gold Realistic one.
		Play.Start ("Chapter1", "DifficultyMode=" + mode, "LastLoadedChapter=1", "LastLoadedLevel=1");
		Play.Do ("wait 1");
		GameManager game = GameManager.manager;
		Assert.Equal (yaw, game.yawSlider.gameObject.activeSelf);
		Assert.Equal (flaps, game.flapsSlider.gameObject.activeSelf);
		Assert.Equal (sprite, game.levelCompleteModeSprite.spriteName);
		Assert.Equal (key, game.levelCompleteModeText.key);
	}

	[Fact]
	public void SettingsLoadSaveAsTenthsAndApplyInTheGame () {
		Play.Start ("MainMenu", "ShowedVibrationMessage=1");
		Play.Do ("wait 0.5", "click SettingsButtonClick");
		// Sliders show saved tenths: sensitivity 5 as 0.5 and volume 10 as 1.
		Assert.Equal (0.5f, Menu.pitchSensitivitySlider.value, 3);
		Assert.Equal (1f, Menu.volumeSlider.value, 3);
		// A value past the slider's end is saved as 10, the top.
		Play.Do ("slider volumeSlider 1.7");
		Assert.Equal (10, Play.Pref ("SoundVolume"));
		Play.Do ("slider pitchSensitivitySlider 0.73", "slider rollSensitivitySlider 1", "slider volumeSlider 0.7", "slider terrainQualitySlider 0", "click ShadowButtonClick");
		// 0.73 saves as 7, and a volume of 0.7 also saves as 7.
		Assert.Equal (7, Play.Pref ("PitchSensitivity"));
		Assert.Equal (7, Play.Pref ("SoundVolume"));
		// The listener gets half of the slider's 0.7, so 0.35.
		Assert.Equal (0.35f, AudioListener.volume, 3);
		Assert.Equal (0, Play.Pref ("Shadows"));
		Assert.Equal ("English", Menu.languageLabel.text);
		Play.Do ("click SettingsLanguageButtonClick");
		// Each click moves to the next language, and from French back to English.
		Assert.Equal ("French", PlayerPrefs.GetString ("Language"));
		Assert.Equal ("French", Menu.languageLabel.text);
		Play.Do ("click SettingsLanguageButtonClick");
		Assert.Equal ("English", PlayerPrefs.GetString ("Language"));

		Play.Do ("click PlayButtonClick", "wait 0.5", "click LevelButtonClick 1 1", "wait 1");
		AircraftController craft = AircraftController.controller;
		// Terrain quality 0 sets the terrain's pixel error to 75 in the game.
		Assert.Equal (75f, Terrain.activeTerrain.heightmapPixelError, 3);
		// Unity's null comparison is also true for a destroyed object, so a shadow holder removed
		// with shadows off passes.
		Assert.True (craft.shadowsHolder == null);
		Play.Do ("load MainMenu", "wait 0.5", "click SettingsButtonClick", "click SettingsDefaultButtonClick");
		// Defaults put RollSensitivity back to 5 from the 10 set above.
		Assert.Equal (5, Play.Pref ("RollSensitivity"));
		Assert.Equal (0.5f, Menu.rollSensitivitySlider.value, 3);
		Play.NoErrors ();
	}

	[Fact]
	public void SavedSensitivitiesScaleTheTiltResponseFromHalfToOneAndAHalf () {
		float[] roll = new float[2];
		for (int n = 0; n < 2; n++) {
			// Each pass starts fresh with sensitivity 0 or 10; the scale runs from 0.5 to 1.5, so
			// the two results differ threefold.
			Play.Start ("Chapter1", "RollSensitivity=" + (n * 10), "LastLoadedChapter=1", "LastLoadedLevel=1");
			roll[n] = AircraftController.controller.tiltRollSensitivity;
		}
		Assert.Equal (3f, roll[1] / roll[0], 3);
	}

	[Fact]
	public void TheVibrationNoticeOkTurnsVibrationOn () {
		// Vibration off and no notice shown yet, so the notice appears; OK turns vibration on and
		// marks the notice seen.
		Play.Start ("MainMenu", "Vibration=0");
		Play.Do ("wait 0.5", "click VibrationOkButtonClick");
		Assert.Equal (1, Play.Pref ("Vibration"));
		Assert.Equal (1, Play.Pref ("ShowedVibrationMessage"));
	}

	[Fact]
	public void BuyingIsAnsweredUnpaidAndOnlyAnOwnedPurchaseUnlocksTheFullGame () {
		Play.Start ("MainMenu", "ShowedVibrationMessage=1", "LevelProgress=3");
		string sku = null;
		// Captures the SKU the first attempt asked for, so the same one can be recorded as owned.
		AndroidInAppPurchaseManager.ActionProductPurchased += r => sku = r.Purchase.SKU;
		Play.Do ("wait 0.5", "click UnnlockAllLevelsButtonClick", "click BuyFullGameButtonClick");
		// The unpaid answer leaves progress, ads and the unlock button as they were.
		Assert.True (Play.Logged ("not paid"));
		Assert.Equal (3, Play.Pref ("LevelProgress"));
		Assert.Equal (1, Play.Pref ("AdsEnabled"));
		Assert.True (Menu.unlockAllLevelsButton.activeSelf);

		AndroidInAppPurchaseManager.Client.Inventory.RecordPurchaseForTest (sku);
		Play.Do ("click UnnlockAllLevelsButtonClick", "click BuyFullGameButtonClick");
		// An owned purchase sets progress to 71, past all fourteen chapters of five, turns ads off
		// and unlocks the chapters.
		Assert.Equal (71, Play.Pref ("LevelProgress"));
		Assert.Equal (0, Play.Pref ("AdsEnabled"));
		Assert.Equal (0, Play.Pref ("CH9FreeFlightLocked"));
		Assert.False (Menu.unlockAllLevelsButton.activeSelf);
		Play.NoErrors ();
	}

	[Fact]
	public void BuyingFromAGameScreenUnlocksOnlyWhenOwnedAndThenClearsTheRewindLabels () {
		Play.Start ("Chapter1", "LastLoadedChapter=1", "LastLoadedLevel=1");
		string sku = null;
		AndroidInAppPurchaseManager.ActionProductPurchased += r => sku = r.Purchase.SKU;
		Play.Do ("wait 1.5", "click OnCalibrateDoneClick", "wait 0.6", "click OnPauseClick", "wait 0.6", "click BuyFullGameButtonClick", "wait 0.6", "click BuyFullGameYesClick");
		GameManager game = GameManager.manager;
		Assert.True (Play.Logged ("not paid"));
		// Before the purchase the rewind label still shows its count.
		Assert.Equal ("(8)", game.rewindLabel1.text);
		Assert.True (game.buyFullGameLevelFailButton.activeSelf);

		AndroidInAppPurchaseManager.Client.Inventory.RecordPurchaseForTest (sku);
		Play.Do ("wait 0.6", "click BuyFullGameButtonClick", "wait 0.6", "click BuyFullGameYesClick");
		Assert.Equal (71, Play.Pref ("LevelProgress"));
		Assert.Equal ("", game.rewindLabel1.text);
		Assert.False (game.buyFullGameLevelFailButton.activeSelf || game.buyFullGameLevelWinButton.activeSelf);
		Play.NoErrors ();
	}

	[Fact]
	public void SignInReportsGoldChaptersAndOpensTheBoards () {
		Play.Start ("MainMenu", "ShowedVibrationMessage=1", "CH2LV1=3", "CH2LV2=3", "CH2LV3=3", "CH2LV4=3", "CH2LV5=3", "CH1LV1=3");
		Play.Do ("wait 0.1");
		// All five chapter 2 levels at 3 report that chapter's achievement, while chapter 1, with
		// only one level at 3, reports nothing.
		Assert.Contains ("progress ACHIEVEMENT_ID_CHAPTER_2 100", Social.Reports);
		Assert.DoesNotContain ("progress ACHIEVEMENT_ID_CHAPTER_1 100", Social.Reports);
		Play.Do ("click LeaderBoardButtonClick", "click AchievementsButtonClick");
		Assert.True (Play.Logged ("ShowLeaderboardUI") && Play.Logged ("ShowAchievementsUI"));
		Play.Do ("click FacebookButtonClick", "click Game2Click");
		Assert.True (Play.Logged ("OpenURL http://www.facebook.com/") && Play.Logged ("OpenURL market://details?id="));

		// A refused sign-in asks once a click.
		RefusedSignIn refused = new RefusedSignIn ();
		// Swapping in a platform that refuses checks that each click asks to sign in again.
		Social.Active = refused;
		Play.Do ("click LeaderBoardButtonClick");
		refused.Answer ();
		Play.Do ("click AchievementsButtonClick");
		refused.Answer ();
		Assert.Equal (2, refused.asked);
	}

	// A platform whose sign-in the player cancels: it answers no when the test says.
	class RefusedSignIn : UnityEngine.SocialPlatforms.ISocialPlatform, UnityEngine.SocialPlatforms.ILocalUser {
		/// <summary>
		/// Counts Authenticate calls; only the latest callback is kept.
		/// </summary>
		public int asked;
		System.Action<bool> callback;
		/// <summary>
		/// The platform is its own local user, and that user is never authenticated.
		/// </summary>
		public UnityEngine.SocialPlatforms.ILocalUser localUser { get { return this; } }
		public bool authenticated { get { return false; } }
		public void Authenticate (System.Action<bool> callback) { asked++; this.callback = callback; }
		/// <summary>
		/// Answers the stored callback with no; it needs an Authenticate first, or there is no
		/// callback to call.
		/// </summary>
		public void Answer () { callback (false); }
		public void ShowAchievementsUI () { }
		public void ShowLeaderboardUI () { }
	}

	[Fact]
	public void RateUsOpensTheStoreAndEscapeOpensTheQuitPrompt () {
		// ShowGameComplete brings up the rate-us screen at menu start.
		Play.Start ("MainMenu", "ShowedVibrationMessage=1", "ShowGameComplete=1");
		Play.Do ("wait 0.5");
		Assert.True (Menu.rateUsScreen.activeSelf);
		Play.Do ("click OnRateUsClick Rate", "wait 0.5");
		Assert.Equal (1, Play.Pref ("AlreadyRated"));
		Assert.True (Play.Logged ("OpenURL market://details?id="));
		Play.Do ("key Escape", "wait 0.5");
		Assert.True (Menu.quitScreen.activeSelf);
		Play.Do ("click DontQuitButtonClick", "wait 0.5");
		// Declining fades the quit panel back to fully hidden.
		Assert.Equal (0f, Menu.quitScreenPanel.alpha);
		Play.Do ("click QuitButtonClick");
		Assert.True (Play.Logged ("Quit"));
	}

	[Fact]
	public void TheChapterSceneSetsItsBackgroundByAspectAndKeepsTheAircraftIntoTheGame () {
		Play.Start ("MainMenu", "ShowedVibrationMessage=1");
		// Set before the click so the chapter scene lays out its background for a 4:3 screen.
		Screen.width = 1024;
		Screen.height = 768;
		Play.Do ("wait 0.5", "click LevelButtonClick 1 1", "frame 2");
		AircraftController craft = AircraftController.controller;
		Assert.Equal (0.22f, Play.Find<LoadWorld> ().backGroundImage.localPosition.x, 2);
		// The chapter scene stays up for about half a second before the game loads.
		Play.Do ("wait 0.4");
		Assert.Equal ("Chapter1", Application.loadedLevelName);
		Play.Do ("wait 0.2");
		Assert.Equal ("Game", Application.loadedLevelName);
		// The aircraft built in the chapter scene is the same instance flown in the game.
		Assert.Same (craft, AircraftController.controller);
		Play.NoErrors ();
	}
}
