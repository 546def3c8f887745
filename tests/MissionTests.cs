/*
 * Drives whole missions through scripted play and checks what the game shows and saves afterwards.
 * It covers checkpoints leading to medals and progress prefs, crashes and the failed screen, time
 * limits, rewinds with their counters and ads, pause and Escape handling, and skipping a failed
 * level. Each test enters the Game scene through Fly or Play.Start before it touches Game or
 * Craft. Both properties read the static singletons on every call, so after a reload (Continue,
 * Restart, Skip, a second Fly) they return the new scene's objects. Tests that need to prove a
 * reload keep the old reference and compare it with NotSame.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The game side's missions, crashes and failures, rewind, pause and the screens, and skipping a level.
/// </summary>
public class MissionTests {

	/// <summary>
	/// Read anew on each use rather than cached, so after any scene load this is the current
	/// scene's manager, never a destroyed one.
	/// </summary>
	static GameManager Game { get { return GameManager.manager; } }
	static AircraftController Craft { get { return AircraftController.controller; } }

	// From the chapter scene into "Game" in the given mode; the tilt is calibrated and time runs.
	static void Fly (int chapter, int level, int mode, params string[] prefs) {
		// The three fixed prefs fill indexes 0 to 2 and the caller's extras are copied from index
		// 3. For example, Fly (1, 5, 2, "CH1LV1=3") yields DifficultyMode=2, LastLoadedChapter=1,
		// LastLoadedLevel=5, CH1LV1=3.
		string[] all = new string[prefs.Length + 3];
		all[0] = "DifficultyMode=" + mode;
		all[1] = "LastLoadedChapter=" + chapter;
		all[2] = "LastLoadedLevel=" + level;
		prefs.CopyTo (all, 3);
		Play.Start ("Chapter" + chapter, all);
		// The tilt is set before the calibrate click, so that pose becomes the one the game treats
		// as level; later tilts in the tests are read against it.
		Play.Do ("wait 1.5", "tilt 0 -0.5 -0.8", "click OnCalibrateNowClick", "wait 2");
	}

	// In semi-simulation: full thrust, lift-off (13 s unless told), then the nose pushed down until it hits the runway.
	static void Dive (float climb = 13) {
		// The dive tilt has the opposite sign on y to the calibrated pose of 0 -0.5 -0.8.
		Play.Do ("slider enginePowerSlider 1", "wait " + climb, "tilt 0 0.8 -0.6");
		// The loop is capped at 250 frames so a dive that misses cannot hang the test, and it
		// stops on the first crashed frame; callers assert the crash themselves.
		for (int n = 0; n < 250 && !Craft.crashed; n++) Play.Do ("frame");
	}

	// Every armed checkpoint fires, as the level scripts fire theirs, until a result screen opens.
	static void Finish () {
		// This is capped at 400 frames, and it ends when either the level-complete screen or the
		// rating prompt opens, since the prompt can come up in place of the result screen.
		for (int n = 0; n < 400 && !Game.levelCompleteScreen.activeSelf && !Game.rateUsScreen.activeSelf; n++) {
			// Triggering is called on every CheckPoint found in the scene each frame, and
			// EngineHost.Frame then advances one frame so the level can arm the next one.
			foreach (CheckPoint cp in Object.FindObjectsOfType<CheckPoint> ()) cp.CheckPointTriggered ();
			EngineHost.Frame ();
		}
	}

	// The aircraft put level at a place, moving ahead at a speed, gear down or up.
	static void Put (Vector3 position, float knots, bool gear) {
		// UpdateAircraftPos takes a Transform, so a bare GameObject serves as the pose; it is left
		// in the scene.
		Transform at = new GameObject ("At").transform;
		at.position = position;
		// The gear flag becomes 1 for down and 0 for up.
		Craft.UpdateAircraftPos (at, knots, 0, 0, false, gear ? 1 : 0);
	}

	/// <summary>
	/// Turns a timer text of the form m:ss into seconds, so "1:54" gives 60 + 54 = 114. Text
	/// without a colon throws when ms[1] is read.
	/// </summary>
	static int Seconds (UILabel timer) {
		string[] ms = timer.text.Split (':');
		return int.Parse (ms[0]) * 60 + int.Parse (ms[1]);
	}

	[Fact]
	public void TheCheckPointsLeadThroughTheLevelToItsMedalAndContinueLoadsTheNextLevel () {
		Fly (1, 1, 0);
		// Fetching first makes an ad available, so the later check that no interstitial was shown
		// means that a mid-chapter completion skips it even when one is ready.
		HZInterstitialAd.fetch ("default");
		// The fourth checkpoint of 1-1 is the ring step, whose objects swap when the aircraft
		// passes through.
		CheckPoint ring = Game.chapters[0].levelsData[0].checkPoints[3];
		Play.Do ("slider enginePowerSlider 1", "wait 2");
		Assert.Equal ("Take off from the runway", Game.notificationText.text);
		Play.Do ("wait 10");
		Assert.Equal ("Climb to 100 feet", Game.notificationText.text);
		Play.Do ("tilt 0 -0.65 -0.75", "wait 9");
		Assert.Equal ("Fly through the ring", Game.notificationText.text);
		// The target marker must show in the upper half of the radar.
		Assert.True (Game.radarTargetSprite.enabled && Game.radarTargetTransform.localPosition.y > 0);
		Assert.True (ring.disableObjectsOnTrigger[0].activeSelf && !ring.enableObjectsOnTrigger[0].activeSelf);
		Assert.False (Game.passThroughRingSound.isPlaying);
		Play.Do ("tilt 0 -0.5 -0.8", "wait 15");
		Assert.True (Game.passThroughRingSound.isPlaying);
		Assert.True (!ring.disableObjectsOnTrigger[0].activeSelf && ring.enableObjectsOnTrigger[0].activeSelf);
		Assert.True (Game.levelCompleteScreen.activeSelf);
		Assert.Equal ("Idealistic", Game.levelCompleteModeSprite.spriteName);
		// Mode 0 saves a rating of 1 with the Idealistic sprite. In the other tests mode 1 saves 2
		// and mode 2 saves 3 with the Realistic sprite, so the rating here is mode + 1.
		Assert.Equal (1, Play.Pref ("CH1LV1"));
		// LevelProgress is (chapter - 1) × 5 + level + 1, so 1-1 gives 0 + 1 + 1 = 2.
		Assert.Equal (2, Play.Pref ("LevelProgress"));
		Assert.False (Play.Logged ("HZInterstitialAd.show"));
		// Continue reloads the scene, so the manager kept here must differ from the one Game
		// returns afterwards.
		GameManager finished = Game;
		Play.Do ("click OnContinueClick", "wait 1");
		Assert.Equal (2, Play.Pref ("LastLoadedLevel"));
		Assert.NotSame (finished, Game);
		Assert.True (Game.calibrateScreen.activeSelf);
		Play.NoErrors ();
	}

	[Fact]
	public void TheChaptersLastLevelSavesGoldReportsTheChapterShowsAnAdAndContinueReturnsToTheMenu () {
		// Levels 1 to 4 are preset at 3, so with this result every level of chapter 1 holds 3.
		Fly (1, 5, 2, "CH1LV1=3", "CH1LV2=3", "CH1LV3=3", "CH1LV4=3");
		HZInterstitialAd.fetch ("default");
		Finish ();
		Assert.True (Game.levelCompleteScreen.activeSelf);
		Assert.Equal ("Realistic", Game.levelCompleteModeSprite.spriteName);
		Assert.Equal (3, Play.Pref ("CH1LV5"));
		// 1-5 gives (1 - 1) × 5 + 5 + 1 = 6.
		Assert.Equal (6, Play.Pref ("LevelProgress"));
		Assert.Contains ("progress YOUR_ACHIEVEMENT_ID_CHAPTER_1 100", Social.Reports);
		Assert.Contains ("HZInterstitialAd.show default", EngineHost.Logs);
		// Continuing from the chapter's last level goes to the main menu, and the saved position
		// moves on to chapter 2, level 1.
		Play.Do ("wait 0.6", "click OnContinueClick", "wait 1");
		Assert.Equal ("MainMenu", Application.loadedLevelName);
		Assert.Equal (2, Play.Pref ("LastLoadedChapter"));
		Assert.Equal (1, Play.Pref ("LastLoadedLevel"));
	}

	/// <summary>
	/// Progress is the larger of the stored value and (chapter - 1) × 5 + level + 1. For 3-1 that
	/// is 2 × 5 + 1 + 1 = 12, so 5 rises to 12 and 40 stays 40. The rating is kept at the larger
	/// value too: mode 1 raises 0 to 2, while mode 0 (rating 1) leaves 3 as it is.
	/// </summary>
	[Theory]
	[InlineData (1, 0, 5, 2, 12)]
	[InlineData (0, 3, 40, 3, 40)]
	public void TheRatingOnlyRisesAndProgressCountsFiveLevelsAChapterNeverGoingDown (int mode, int rating, int progress, int newRating, int newProgress) {
		Fly (3, 1, mode, "CH3LV1=" + rating, "LevelProgress=" + progress);
		Finish ();
		Assert.Equal (newRating, Play.Pref ("CH3LV1"));
		Assert.Equal (newProgress, Play.Pref ("LevelProgress"));
	}

	// A checkpoint armed at the start of level 1-1, with a trigger box 100 m ahead, stays or fires as
	// the aircraft is put (metres ahead, metres up, knots) for a second.
	[Theory]
	[InlineData (CheckPoint.CheckPointType.DistanceEnter, "400 0 0", "200 0 0")]
	[InlineData (CheckPoint.CheckPointType.DistanceExit, "200 0 0", "400 0 0")]
	[InlineData (CheckPoint.CheckPointType.AltitudeEnter, "0 0 0", "0 50 0")]
	[InlineData (CheckPoint.CheckPointType.AltitudeExit, "0 50 0", "0 0 0")]
	[InlineData (CheckPoint.CheckPointType.VelocityEnter, "0 0 40", "0 0 80")]
	[InlineData (CheckPoint.CheckPointType.VelocityExit, "0 0 80", "0 0 40")]
	[InlineData (CheckPoint.CheckPointType.AirportReach, "0 0 30", "0 0 10")]
	[InlineData (CheckPoint.CheckPointType.ColliderEnter, "0 0 0", "90 0 80")]
	[InlineData (CheckPoint.CheckPointType.ColliderExit, "100 0 0", "100 0 80")]
	[InlineData (CheckPoint.CheckPointType.TimeTrigger, "0 0 0", "0 0 0")]
	public void EachCheckPointTypeFiresOnItsOwnCondition (CheckPoint.CheckPointType type, string stays, string fires) {
		Fly (1, 1, 0);
		// The probe sits at the aircraft's start, so every pose below is measured from it.
		Vector3 start = Craft.thisTransform.position;
		CheckPoint cp = new GameObject ("Probe").AddComponent<CheckPoint> ();
		// A component added in code has none of its scene-set fields filled, so each field the
		// checkpoint reads is set here.
		cp.thisTransform = cp.transform;
		cp.transform.position = start;
		cp.checkPointType = type;
		// With an empty message and empty object arrays, firing changes nothing but
		// checkPointTriggered.
		cp.notificationMessageCall = "";
		cp.disableObjectsOnTrigger = cp.enableObjectsOnTrigger = new GameObject[0];
		// These thresholds decide each row. DistanceEnter stays at 400 m and fires at 200 m
		// against 300. AltitudeEnter fires at 50 m, about 164 ft, against 100 ft. VelocityEnter
		// fires at 80 against 60 knots. AirportReach stays at 30 and fires at 10 against a maximum
		// of 20.
		cp.distanceTriggerValueInMt = 300f;
		cp.altitudeReachValueInFt = 100f;
		cp.velocityReachValue = 60f;
		cp.airportReachMaxSpeedValue = 20f;
		cp.targetAirport = Game.airports[0].transform;
		BoxCollider box = cp.gameObject.AddComponent<BoxCollider> ();
		box.isTrigger = true;
		// The box spans 95 to 105 m ahead and ±30 m across and up. ColliderEnter moves from 90 m
		// at 80 knots into it, while ColliderExit sits inside at 100 m and then leaves at 80
		// knots.
		box.center = new Vector3 (0, 0, 100);
		box.size = new Vector3 (60, 60, 10);
		cp.checkPointEnabled = true;
		// The stays pose comes first and must not fire; the fires pose must then fire. TimeTrigger
		// uses the same pose twice, so it is unfired after one second and fired after two.
		for (int n = 0; n < 2; n++) {
			string[] p = (n == 0 ? stays : fires).Split (' ');
			// Each row string is ahead, up, knots, while the vector is (0, up, ahead); "90 0 80"
			// puts the aircraft 90 m ahead at 80 knots.
			Put (start + new Vector3 (0, float.Parse (p[1]), float.Parse (p[0])), float.Parse (p[2]), true);
			Play.Do ("wait 1");
			Assert.Equal (n == 1, cp.checkPointTriggered);
		}
	}

	[Fact]
	public void ADiveIntoTheRunwayCrashesTheAircraftAndTheFailedScreenFollows () {
		Fly (1, 1, 1, "Vibration=1");
		// Vibration=1 enables the vibrate call that is checked in the log below.
		Dive ();
		Assert.True (Craft.crashed);
		Assert.True (Craft.collisionExplosions[0].isPlaying && Game.crashSound.isPlaying);
		Assert.Equal (Engine.EngineState.Off, Craft.engines[0].CurrentEngineState);
		// After the crash the first body material's red channel must be 0.1, to three decimals.
		Assert.Equal (0.1f, Craft.bodyMaterials[0].GetColor ("_Color").r, 3);
		Assert.True (Play.Logged ("VibrationManager.Vibrate 100,500,100"));
		// The failed screen is not opened at the moment of impact; it appears within the next 2.5
		// s.
		Assert.False (Game.levelFailedScreen.activeSelf);
		Play.Do ("wait 2.5");
		Assert.True (Game.levelFailedScreen.activeSelf);
		Play.NoErrors ();

		// 5-2's timed checkpoint firing after the crash does not turn it into a win.
		Fly (5, 2, 1);
		Dive (13);
		// At the crash, 5-2 is still on its "Stand by" step, and its timed checkpoint fires during
		// the six seconds that follow.
		Assert.True (Craft.crashed && Game.notificationText.text == "Stand by");
		Play.Do ("wait 6");
		Assert.True (Game.levelFailedScreen.activeSelf && !Game.levelCompleteScreen.activeSelf);
		// No medal is saved, so the level stays at 0.
		Assert.Equal (0, Play.Pref ("CH5LV2"));
	}

	// Dropped flat onto Airport 0's runway (x 0) or the terrain beside it (x -300), on the wheels or
	// the belly. The body breaks above 10 m/s on the runway (halved in true simulation), 2 on
	// terrain; wheels above 5 on terrain; anything touching above 2.5 times take-off speed. A sink
	// that passes the runway's 0.2 over the island in one step still meets the runway (arcade: 15).
	[Theory]
	[InlineData (2, false, 0, 8, 0, 0.1f, true)]
	[InlineData (1, false, 0, 8, 0, 0.1f, false)]
	[InlineData (1, false, 0, 6, 190, 0.1f, true)]
	[InlineData (0, false, -300, 3, 0, 0.1f, true)]
	[InlineData (0, true, -300, 18, 0, 0.1f, true)]
	[InlineData (0, false, 0, 12, 0, 0.28f, false)]
	public void HardContactsCrashByPartSurfaceAndTheModesLimits (int mode, bool wheels, float x, float sink, float knots, float above, bool crashes) {
		Fly (1, 1, mode);
		// An x of 0 drops onto the runway top; any other x uses the ground height.
		float top = x == 0 ? GameScene.RunwayTop : GameScene.Ground;
		// With the wheels down the aircraft starts at its resting height, otherwise 0.7 above the
		// surface for the belly, plus the gap given by above. For example, the first row drops the
		// belly in true simulation at 8 m/s, over the halved runway limit of 5.
		Put (new Vector3 (x, top + (wheels ? AircraftBuilder.RestHeight : 0.7f) + above, 0), knots, wheels);
		// Put leaves the aircraft moving level, so the sink is taken off its vertical speed
		// afterwards.
		Craft.thisRigidbody.velocity -= Vector3.up * sink;
		Play.Do ("frame 10");
		Assert.Equal (crashes, Craft.crashed);
	}

	// Level scripts fail the level at once: 5-3 above 750 ft, 9-3 over a mile from its radar target.
	[Theory]
	[InlineData (5, 0, 300)]
	[InlineData (9, 2000, 50)]
	public void ScriptedFailuresOpenTheFailedScreenWithoutACrash (int chapter, float x, float y) {
		Fly (chapter, 3, 0);
		Play.Do ("wait 1.5");
		// 300 m is about 984 ft, above 5-3's 750 ft limit. 2000 m is beyond a mile (about 1609 m)
		// for 9-3. At 100 knots either failure fires within 0.6 s.
		Put (new Vector3 (x, y, -650), 100, true);
		Play.Do ("wait 0.6");
		Assert.True (Game.levelFailedScreen.activeSelf);
		// A scripted failure opens the failed screen while crashed stays false.
		Assert.False (Craft.crashed);
	}

	[Fact]
	public void ATimeLimitCountsDownGetsRewoundTimeBackAndFailsTheLevelWhenItRunsOut () {
		Fly (13, 3, 0);
		Assert.True (Game.topTimer.activeSelf);
		Play.Do ("wait 20", "click OnPauseClick", "wait 0.6");
		// The timer is read while paused, so it stays fixed between the read and the rewind.
		int left = Seconds (Game.timerLabel);
		Assert.InRange (left, 112, 116);
		Play.Do ("click OnRewindClick", "frame");
		// A rewind adds ten seconds, so 114 becomes 124. 120 s later 4 s remain and the level has
		// not failed; ten more seconds runs the timer out.
		Assert.Equal (left + 10, Seconds (Game.timerLabel));
		Play.Do ("wait 120");
		Assert.False (Game.levelFailedScreen.activeSelf);
		Play.Do ("wait 10");
		Assert.True (Game.levelFailedScreen.activeSelf && Game.restartButton.activeSelf && Game.menuButton.activeSelf);
		Assert.Equal (3, Play.Pref ("RewindCounter"));
		// The failed screen leaves time running below normal speed rather than stopped.
		Assert.True (Time.timeScale < 1f);
		Play.Do ("key Escape", "wait 1");
		Assert.Equal ("MainMenu", Application.loadedLevelName);
	}

	[Fact]
	public void TheFailedScreenOffersOnlyARewindThatPutsTheAircraftBackTenSeconds () {
		Fly (1, 1, 1);
		Dive (10);
		Play.Do ("wait 3");
		// A failed screen after a crash hides Restart and Menu, leaving only a rewind.
		Assert.True (Game.levelFailedScreen.activeSelf && !Game.restartButton.activeSelf && !Game.menuButton.activeSelf);
		Assert.Equal (2, Play.Pref ("RewindCounter"));
		Assert.Equal ("(8)", Game.rewindLabel2.text);
		// This is the z at the crash; the rewind must move the aircraft more than 200 m back along
		// z.
		float z = Craft.thisTransform.position.z;
		Assert.Equal ("Climb to 100 feet", Game.notificationText.text);
		Play.Do ("click OnRewindClick", "wait 0.6");
		Assert.False (Craft.crashed);
		Assert.Equal ("Climb to 100 feet", Game.notificationText.text);
		Assert.True (z - Craft.thisTransform.position.z > 200);
		Assert.True (Game.gameHUD.activeSelf && !Game.levelFailedScreen.activeSelf);
		Assert.Equal (Engine.EngineState.Running, Craft.engines[0].CurrentEngineState);
		// The rewind count shown drops from 8 to 7, both in the pref and on the other rewind
		// label.
		Assert.Equal (7, Play.Pref ("RewindAdCounter"));
		Assert.Equal ("(7)", Game.rewindLabel1.text);
		Play.NoErrors ();
	}

	[Fact]
	public void AnEmptyRewindCounterOffersAnAdThatAddsFourAdsOffPinsItAndSomeLevelsRefuse () {
		Fly (1, 1, 0, "RewindAdCounter=1");
		// The one stored rewind is spent here, taking the counter from 1 to 0.
		Play.Do ("wait 11", "click OnPauseClick", "wait 0.6", "click OnRewindClick", "wait 0.6");
		Assert.True (Game.gameHUD.activeSelf && !Game.pauseScreen.activeSelf);
		Assert.Equal (0, Play.Pref ("RewindAdCounter"));
		Play.Do ("click OnPauseClick", "wait 0.6", "click OnRewindClick", "wait 0.6");
		Assert.True (Game.adsScreen.activeSelf);
		HZIncentivizedAd.show ("default");
		Play.Do ("click AdYesButtonClick", "wait 0.6");
		Assert.True (Game.noInternetScreen.activeSelf);
		Play.Do ("key Escape", "wait 0.6");
		Assert.True (Game.pauseScreen.activeSelf && !Game.noInternetScreen.activeSelf);
		HZIncentivizedAd.fetch ("default");
		Play.Do ("click OnRewindClick", "wait 0.6", "click AdYesButtonClick", "wait 0.6");
		Assert.Equal (4, Play.Pref ("RewindAdCounter"));
		Assert.Equal ("(4)", Game.rewindLabel1.text);
		Assert.True (Game.pauseScreen.activeSelf);

		// With AdsEnabled=0 the label is blank, and a rewind from 1 leaves the counter at 4
		// instead of 0.
		Fly (1, 1, 0, "AdsEnabled=0", "RewindAdCounter=1");
		Assert.Equal ("", Game.rewindLabel1.text);
		Play.Do ("wait 11", "click OnPauseClick", "wait 0.6", "click OnRewindClick", "wait 0.6");
		Assert.True (Game.gameHUD.activeSelf);
		Assert.Equal (4, Play.Pref ("RewindAdCounter"));

		// With ads off the offer adds its rewinds once and shows no ad.
		Fly (1, 1, 0, "RewindAdCounter=0");
		// This static flag is set after the scene loads and before the offer is taken.
		PluginManager.disableAds = true;
		Play.Do ("wait 11", "click OnPauseClick", "wait 0.6", "click OnRewindClick", "wait 0.6", "click AdYesButtonClick", "wait 0.6");
		Assert.Equal (4, Play.Pref ("RewindAdCounter"));
		Assert.False (Play.Logged ("HZIncentivizedAd.show"));

		// Each pair is chapter and level; each of these levels refuses a rewind and shows the
		// no-rewind screen at once.
		foreach (int[] cl in new[] { new[] { 13, 4 }, new[] { 13, 5 }, new[] { 14, 1 } }) {
			Fly (cl[0], cl[1], 0);
			Play.Do ("wait 11", "click OnPauseClick", "wait 0.6", "click OnRewindClick");
			Assert.True (Game.noRewindScreen.activeSelf);
		}
	}

	[Fact]
	public void PauseResumeRestartAndMenuByButtonsEscapeAndTheApplicationPause () {
		Fly (1, 1, 0);
		Play.Do ("key Escape", "wait 0.6");
		Assert.True (Game.pauseScreen.activeSelf);
		// Escape pauses with time stopped and resumes at normal speed; an application pause opens
		// the same screen.
		Assert.Equal (0f, Time.timeScale);
		Play.Do ("key Escape", "wait 0.6");
		Assert.True (Game.gameHUD.activeSelf && !Game.pauseScreen.activeSelf);
		Assert.Equal (1f, Time.timeScale);
		Play.Do ("pause on", "wait 0.6");
		Assert.True (Game.pauseScreen.activeSelf);
		// Restart reloads the scene, so Game must differ from this kept manager afterwards.
		GameManager first = Game;
		Play.Do ("click OnResumeClick", "wait 0.6", "click OnPauseClick", "wait 0.6", "click OnRestartClick", "wait 0.6");
		Assert.NotSame (first, Game);
		Assert.True (Game.calibrateScreen.activeSelf);
		Play.Do ("wait 0.6", "click OnCalibrateDoneClick", "wait 0.6", "click OnPauseClick", "wait 0.6", "click OnMenuClick", "wait 0.6");
		Assert.Equal ("MainMenu", Application.loadedLevelName);
		// Unity's == treats a destroyed object as null, so this holds once the controller is gone.
		Assert.True (Craft == null);
		Assert.True (PlayerPrefs.HasKey ("FlyingExperience"));
		Assert.Contains ("score YOUR_LEADERBOARD_ID_FLYING_EXPERIENCE 0", Social.Reports);
		Play.NoErrors ();
	}

	[Fact]
	public void EscapeCalibratesClosesTheRatingPromptAndLeavesTheResultWhileAnApplicationPauseWaitsForFlight () {
		// There is no DifficultyMode pref here, and PlayCount=5 is the setting under which the
		// rating prompt is opened below.
		Play.Start ("Chapter3", "LastLoadedChapter=3", "LastLoadedLevel=1", "PlayCount=5");
		// Escape on the calibration screen calibrates, and the application pause given during it
		// opens no pause screen.
		Play.Do ("wait 1.5", "tilt 0 -0.5 -0.8", "pause on", "key Escape", "wait 2");
		Assert.True (Game.gameHUD.activeSelf && !Game.calibrateScreen.activeSelf && !Game.pauseScreen.activeSelf);
		Assert.Equal (1f, Time.timeScale);
		// A pause right after the last checkpoint goes straight to the result.
		CheckPoint last = Game.chapters[2].levelsData[0].checkPoints[Game.chapters[2].levelsData[0].checkPoints.Length - 1];
		// This runs like Finish but stops as soon as the last checkpoint fires, so the pause click
		// lands right after it.
		for (int n = 0; n < 400 && !last.checkPointTriggered; n++) {
			foreach (CheckPoint cp in Object.FindObjectsOfType<CheckPoint> ()) cp.CheckPointTriggered ();
			EngineHost.Frame ();
		}
		Play.Do ("click OnPauseClick", "wait 0.6");
		Assert.True (Game.rateUsScreen.activeSelf && !Game.pauseScreen.activeSelf);
		// An application pause does not reopen pause over the prompt. Escape closes the prompt
		// without rating, so AlreadyRated stays 0, and a second Escape leaves the result screen
		// for the menu.
		Play.Do ("wait 0.6", "pause on", "key Escape", "wait 0.6");
		Assert.True (Game.levelCompleteScreen.activeSelf && !Game.pauseScreen.activeSelf && !Game.rateUsScreen.activeSelf);
		Assert.Equal (0, Play.Pref ("AlreadyRated"));
		Play.Do ("key Escape", "wait 1");
		Assert.Equal ("MainMenu", Application.loadedLevelName);
	}

	[Fact]
	public void SkippingAFailedLevelByAWatchedAdSavesProgressWithoutAMedalAndLoadsTheNextLevel () {
		Fly (1, 2, 1);
		Dive ();
		Play.Do ("wait 3");
		Assert.True (Game.levelFailedScreen.activeSelf && Game.skipLevelButton.activeInHierarchy);
		// With no ad ready the skip does nothing: the failed screen stays and progress keeps its
		// earlier value.
		HZIncentivizedAd.show ("default");
		Play.Do ("click OnSkipLevelButtonClick", "wait 0.6");
		Assert.True (Game.levelFailedScreen.activeSelf);
		Assert.Equal (1, Play.Pref ("LevelProgress"));
		HZIncentivizedAd.fetch ("default");
		GameManager failed = Game;
		Play.Do ("click OnSkipLevelButtonClick");
		// The skip writes its prefs on the click, before any wait. 1-2 gives (1 - 1) × 5 + 2 + 1 =
		// 3, with no medal, and level 3 is next.
		Assert.Equal (3, Play.Pref ("LevelProgress"));
		Assert.Equal (0, Play.Pref ("CH1LV2"));
		Assert.Equal (3, Play.Pref ("LastLoadedLevel"));
		Play.Do ("wait 1");
		Assert.NotSame (failed, Game);
		Assert.True (Game.calibrateScreen.activeSelf);
		// The skip's ad fetched the next one: a second skip in the session works too.
		Play.Do ("click OnCalibrateNowClick", "wait 2");
		// Game now refers to level 1-3's scene, and a skip there raises progress to 0 + 3 + 1 = 4.
		Dive ();
		Play.Do ("wait 3", "click OnSkipLevelButtonClick");
		Assert.Equal (4, Play.Pref ("LevelProgress"));
		Play.NoErrors ();

		// With ads off the skip goes on without an ad.
		Fly (1, 2, 1);
		PluginManager.disableAds = true;
		Dive ();
		Play.Do ("wait 3", "click OnSkipLevelButtonClick", "wait 1");
		Assert.Equal (3, Play.Pref ("LastLoadedLevel"));
		Assert.False (Play.Logged ("HZIncentivizedAd.show"));
	}
}
