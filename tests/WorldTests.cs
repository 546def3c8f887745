/*
 * Checks the world around the missions. It covers where free flight starts and what the radar
 * shows, seaplane floating and water crashes, level scripts (faults, timers, engine cuts, smoke,
 * thrust holds), missiles, lightning, the game-complete flag, the Staging bench's buttons, and
 * scenery that moves on its own. Fly enters a chapter with only the load prefs and, unless told
 * not to, clicks Calibrate Done so time runs; it sets no tilt. Put teleports the aircraft at rest
 * and advances one frame. C and G read the statics anew, so after each Fly they are the current
 * scene's objects.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Free flight, water, the level scripts and missiles, the staging bench and the scenery, from the start's scenes.
/// </summary>
public class WorldTests {

	static AircraftController C { get { return AircraftController.controller; } }
	static GameManager G { get { return GameManager.manager; } }

	// From the chapter's loading scene into "Game"; calibrated, so time runs, unless told not to.
	static void Fly (int chapter, int level, bool calibrate, params string[] prefs) {
		// The two load prefs come first and the caller's extras follow in order.
		Play.Start ("Chapter" + chapter, new[] { "LastLoadedChapter=" + chapter, "LastLoadedLevel=" + level }.Concat (prefs).ToArray ());
		Play.Do ("wait 1.5");
		// Tests passing false look at the start state before calibration and click Calibrate Done
		// themselves.
		if (calibrate) Play.Do ("click OnCalibrateDoneClick", "wait 0.5");
	}

	/// <summary>
	/// Gives one character per radar sprite in order, 1 when shown, so "111110000" means the first
	/// five of nine are shown.
	/// </summary>
	static string Radar () { return string.Concat (G.radarSprites.Select (s => s.enabled ? "1" : "0")); }

	/// <summary>
	/// True when the aircraft is within 0.5 units of any of the places; false for an empty array.
	/// </summary>
	static bool At (Transform[] places) { return places.Any (p => Vector3.Magnitude (p.position - C.thisTransform.position) < 0.5f); }

	// Puts the aircraft still at a pose, then one frame.
	static void Put (Vector3 position, float pitch) {
		C.thisTransform.position = position;
		// A positive pitch about x points the nose down, so 60 gives a forward of about (0, -0.87,
		// 0.5).
		C.thisTransform.rotation = Quaternion.Euler (pitch, 0, 0);
		// Both velocities are zeroed so motion from before the jump does not carry into the frame
		// that follows.
		C.thisRigidbody.velocity = C.thisRigidbody.angularVelocity = Vector3.zero;
		Play.Do ("frame");
	}

	[Fact]
	public void FreeFlightStartsOnARandomRunwayUnderRandomWeatherWithTheAirportsOnTheRadar () {
		Fly (1, 6, false);
		Assert.Equal ("Game", Application.loadedLevelName);
		Assert.True (At (G.runWayStartPoints));
		Assert.Equal ("111110000", Radar ());
		Assert.False (G.radarTargetSprite.enabled);
		bool night = G.moonLight.gameObject.activeSelf;
		Assert.NotEqual (night, G.sunLight.gameObject.activeSelf);
		// The rain storm may be active only when the moon light is on.
		Assert.True (night || !CameraControl.control.rainStormEffect.activeSelf);
		Play.Do ("click OnCalibrateDoneClick", "slider enginePowerSlider 1", "wait 12");
		Assert.True (C.speedInKnts > 60f && !C.crashed);
		Assert.False (G.levelCompleteScreen.activeSelf || G.levelFailedScreen.activeSelf);
		Play.NoErrors ();
	}

	[Theory]
	[InlineData (2, "000001100")]
	[InlineData (6, "111110011")]
	[InlineData (7, "111111111")]
	public void FreeFlightStartAndRadarFollowTheChapter (int chapter, string radar) {
		Fly (chapter, 6, false);
		// Chapter 6 starts on a dirt runway and the other chapters in this list on water; each has
		// its own set of radar sprites.
		Assert.True (At (chapter == 6 ? G.dirtRunWayStartPoints : G.waterStartPoints));
		Assert.Equal (radar, Radar ());
		Play.Do ("click OnCalibrateDoneClick", "wait 3");
		Assert.False (C.crashed);
	}

	[Fact]
	public void SeaplaneFloatsSpraysAndSteersWithTheWaterRudderWhileTheWaterFollows () {
		Fly (2, 1, true, "DifficultyMode=2");
		Play.Do ("wait 2");
		BouyancyPoint b = C.bouyancyPoint;
		float y = C.thisTransform.position.y;
		// Floating keeps the aircraft's origin between 0.6 below the surface and the surface.
		Assert.True (b.touchingWater && !C.crashed && y < 0f && y > -0.6f);
		Assert.True (b.waterLevelParticles[0].isPlaying && b.sprayParticles[0].isPlaying && b.waterSplashSound.isPlaying);
		Assert.Equal (-5000f, Play.Find<WaterBody> ().waterPlane.position.x);
		Vector3 heading = C.thisTransform.forward;
		// Space is tapped with the keyboard controls on, and then full yaw is held for 8 s; the
		// heading must turn more than 15 degrees while the aircraft stays afloat.
		Play.Do ("keyboard on", "keydown Space", "wait 0.6", "keyup Space", "axis Yaw 1", "wait 8");
		Assert.True (Vector3.Angle (heading, C.thisTransform.forward) > 15f);
		Assert.True (b.touchingWater && !C.crashed && C.speedInKnts > 5f);
		Play.NoErrors ();
	}

	[Fact]
	public void PartsThatAreNotWaterCompatibleCrashOnTouchingWater () {
		// A land plane's body.
		Fly (1, 1, true);
		// x -6000 is over water, the same spot the seaplane tests use.
		Put (new Vector3 (-6000, 1, 0), 0);
		Play.Do ("wait 1");
		Assert.True (C.crashed);
		// A seaplane's wing, rolled under.
		Fly (2, 1, true);
		Assert.False (C.crashed);
		// A 60 degree roll puts one wing into the water while the hull floats.
		C.thisTransform.rotation = Quaternion.Euler (0, 0, 60);
		Play.Do ("wait 1");
		Assert.True (C.crashed);
	}

	[Fact]
	public void ASeaportCountsAsTheAirportReached () {
		Fly (2, 4, true);
		LevelData level = Play.Find<LevelData> ();
		// The take-off, climb and descent done, as a level script passes them.
		for (int k = 0; k < 4; k++) {
			// The flags are set directly and a frame follows each one, in the order the level
			// would pass them.
			level.checkPoints[k].checkPointTriggered = true;
			Play.Do ("frame");
		}
		// z 1800 at water level is placed at the seaport; six seconds there completes the level
		// with a saved rating.
		Put (new Vector3 (-6000, 0.1f, 1800), 0);
		Play.Do ("wait 6");
		Assert.False (C.crashed);
		Assert.True (G.levelCompleteScreen.activeSelf);
		Assert.True (Play.Pref ("CH2LV4") > 0);
	}

	[Fact]
	public void BuoyancyCrashesPastItsMaxDepthButATestPointAloneNeverDoes () {
		Fly (2, 1, true);
		// Without the sea's own trigger, which crashes a wing dipping in first.
		Object.Destroy (Play.Find<WaterBody> ());
		// Nose 60 degrees down, the centre above water, the front test point 2.8 deep.
		Put (new Vector3 (-6000, 0.5f, 0), 60);
		// Only a test point is under, so the aircraft is touching water without crashing.
		Assert.True (C.bouyancyPoint.touchingWater && !C.crashed);
		// The centre 1.35, then 1.85 deep (the limit is 1.5).
		Put (new Vector3 (-6000, -1.2f, 0), 0);
		Assert.False (C.crashed);
		Put (new Vector3 (-6000, -1.7f, 0), 0);
		Assert.True (C.crashed);
	}

	[Fact]
	public void AMissileLevelLaunchesAMissileThatSteersToTheAircraftAndDownsIt () {
		Fly (14, 1, true);
		Play.Do ("slider enginePowerSlider 1", "wait 8");
		Assert.Null (Play.Find<MissileControl> ());
		Play.Do ("wait 1.5");
		MissileControl missile = Play.Find<MissileControl> ();
		Vector3 ahead = missile.transform.position - C.thisTransform.position;
		// The missile appears between 8 and 9.5 s, more than 600 m ahead and within 20 m of the
		// aircraft's track.
		Assert.True (ahead.z > 600f && Mathf.Abs (ahead.x) < 20f);
		Play.Do ("wait 1");
		Vector3 toAircraft = C.thisTransform.position - missile.transform.position;
		// One second later it is more than 100 m closer and pointing within 5 degrees of the
		// aircraft.
		Assert.True (toAircraft.magnitude < ahead.magnitude - 100f && Vector3.Angle (missile.transform.forward, toAircraft) < 5f);
		// The loop allows up to ten more seconds for the hit.
		for (int i = 0; i < 20 && !C.crashed; i++) Play.Do ("wait 0.5");
		Assert.True (C.crashed);
		Assert.True (missile.explosionParticles.activeSelf && !missile.thisRenderer.enabled);
		Play.Do ("wait 4");
		Assert.True (G.levelFailedScreen.activeSelf);
		Play.NoErrors ();
	}

	[Fact]
	public void MissileSpeedFollowsTheDistanceAndItExplodesAfterTenSeconds () {
		Fly (1, 1, true);
		float[] distances = { 5000f, 750f, 300f };
		MissileControl[] missiles = new MissileControl[3];
		Vector3[] from = new Vector3[3];
		for (int i = 0; i < 3; i++) {
			Transform target = new GameObject ("Target").transform;
			target.position = new Vector3 (100 * i, 1000, 0);
			// Each missile starts straight behind its target along z, at the given distance. The
			// targets sit 100 apart in x, so the missiles do not interfere.
			from[i] = target.position - Vector3.forward * distances[i];
			// Element 7 of the critical components is instantiated and must carry a
			// MissileControl.
			missiles[i] = ((GameObject) Object.Instantiate (C.levelCriticalComponents[7], from[i], Quaternion.identity)).GetComponent<MissileControl> ();
			missiles[i].ConfigureMissileParams (target);
		}
		// One frame of 0.02 s moves them 150 × 0.02 = 3, 2 and 1 units for 5000, 750 and 300 m
		// away.
		Play.Do ("frame");
		// 150 units a second from 1000 away, 100 at 750, 50 within 500.
		for (int i = 0; i < 3; i++) Assert.Equal ((3 - i) * 50f * 0.02f, Vector3.Magnitude (from[i] - missiles[i].transform.position), 2);
		MissileControl far = missiles[0];
		// The far missile explodes between 9.8 and 10.1 s: its body hides, its trail stops, and it
		// no longer moves.
		Play.Do ("wait 9.8");
		Assert.True (far.thisRenderer.enabled && !far.explosionParticles.activeSelf);
		Play.Do ("wait 0.3");
		Assert.True (!far.thisRenderer.enabled && far.explosionParticles.activeSelf && !far.particles[0].enableEmission);
		Vector3 stopped = far.transform.position;
		Play.Do ("wait 1");
		Assert.Equal (stopped, far.transform.position);
	}

	[Fact]
	public void TheSpeedometerFaultHidesTheSpeedUntilTheAircraftStops () {
		Fly (10, 3, true);
		Play.Do ("slider enginePowerSlider 1", "wait 8");
		// At 8 s the speed reads in the fifties, and by 11 s the fault shows dashes; braking to a
		// stop shows 0 knots again and completes the level.
		Assert.StartsWith ("SPEED : 5", G.speedText.text);
		Play.Do ("wait 3");
		Assert.Equal ("SPEED : --- ", G.speedText.text);
		Play.Do ("slider enginePowerSlider 0", "click OnBrakesButtonClick", "wait 25");
		Assert.Equal ("SPEED : 0 Knots", G.speedText.text);
		Assert.True (G.levelCompleteScreen.activeSelf);
	}

	[Fact]
	public void LightningFlashesOnlyOnTheDarkNightLevelWhoseRunwayLightsStayDark () {
		Fly (14, 3, true);
		bool flashed = false;
		for (int n = 0; n < 500; n++) { Play.Do ("frame"); flashed |= G.lightning.lightningLight.enabled; }
		Assert.True (flashed);
		// 14-3 flashes at least once in 500 frames with every runway light off, while 5-4 never
		// flashes and has at least one airport lit.
		Assert.All (G.airports, a => Assert.All (a.runwayLights, l => Assert.False (l.enableEmission)));
		Fly (5, 4, true);
		for (int n = 0; n < 500; n++) { Play.Do ("frame"); Assert.False (G.lightning.lightningLight.enabled); }
		Assert.Contains (G.airports, a => a.runwayLights[0].enableEmission);
	}

	[Fact]
	public void LevelScriptsFailEnginesRunTimersAndSmoke () {
		// Chapter 4 level 4 runs a three-minute countdown.
		Fly (4, 4, false);
		Assert.True (G.topTimer.activeSelf);
		Play.Do ("click OnCalibrateDoneClick", "wait 10");
		// Three minutes less the ten seconds flown reads 2:50.
		Assert.Equal ("2:50", G.timerLabel.text);
		// Chapter 4 level 5 stops the engines once the first checkpoint passes.
		Fly (4, 5, true);
		Assert.All (C.engines, e => Assert.Equal (Engine.EngineState.Running, e.CurrentEngineState));
		Play.Do ("wait 2");
		Assert.All (C.engines, e => Assert.Equal (Engine.EngineState.Off, e.CurrentEngineState));
		// After the engines are cut the throttle controls are hidden.
		Assert.False (G.throttleHUD.activeSelf);
		// Chapter 6 level 5 smokes from take-off speed on.
		Fly (6, 5, true);
		Play.Do ("slider enginePowerSlider 1", "wait 6");
		Assert.False (C.levelEffects[0].activeSelf || C.levelEffects[1].activeSelf);
		Play.Do ("wait 5");
		Assert.True (C.levelEffects[0].activeSelf && C.levelEffects[1].activeSelf);
		// Chapter 1 level 4 holds the thrust to 55 % until 60 knots, which semi-simulation reaches on
		// the runway with the nose held down; chapter 9 level 2 asks for 300 knots.
		Fly (1, 4, false, "DifficultyMode=1");
		// The calibrated pose is 0 -0.5 -0.8; the last tilt holds the nose down on the runway.
		Play.Do ("tilt 0 -0.5 -0.8", "click OnCalibrateNowClick", "wait 2", "slider enginePowerSlider 1", "wait 14", "tilt 0 -0.4 -0.86");
		// The slider is at 1, yet thrust reads 0.55 below 60 knots; the climb tilt then completes
		// the level.
		Assert.Equal (0.55f, C.engineThrust, 2);
		Play.Do ("wait 8", "tilt 0 -0.65 -0.75", "wait 12");
		Assert.True (G.levelCompleteScreen.activeSelf);
		Fly (9, 2, false, "DifficultyMode=1");
		Play.Do ("tilt 0 -0.5 -0.8", "click OnCalibrateNowClick", "wait 2", "slider enginePowerSlider 1", "wait 8");
		Assert.Equal ("Fly faster than 300 knots", G.notificationText.text);
		Play.Do ("wait 7");
		Assert.True (G.levelCompleteScreen.activeSelf && !C.crashed);
	}

	[Fact]
	public void TheLastChapterSavesGameCompleteAndTheMenuShowsItOnce () {
		Fly (14, 4, true, "ShowedVibrationMessage=1");
		// Stopping on 14-4 sets the flag to 1. The menu shows its rating screen and resets the
		// flag to 0, so it appears once.
		Assert.Equal (0, Play.Pref ("ShowGameComplete"));
		Play.Do ("click OnBrakesButtonClick", "wait 25");
		Assert.Equal (1, Play.Pref ("ShowGameComplete"));
		Play.Do ("click OnMenuClick", "wait 1.5");
		Assert.Equal ("MainMenu", Application.loadedLevelName);
		Assert.True (MainMenuControl.control.rateUsScreen.activeSelf);
		Assert.Equal (0, Play.Pref ("ShowGameComplete"));
	}

	[Fact]
	public void StagingBenchButtonsSwitchAircraftStartModeAndTweaksReloadingTheScene () {
		Play.Start ("Staging");
		Play.Do ("frame");
		StagingManager bench = Play.Find<StagingManager> ();
		Assert.True (bench.Airplanes[0].activeSelf && !bench.Airplanes[1].activeSelf);
		// Airplanes[0] starts on the runway, about 4.5 m up, rounded to whole units.
		Assert.Equal (4.5f, C.thisTransform.position.y, 0);
		// The button for the second aircraft saves TryAirplane=1 and reloads the bench, after
		// which the controller is Airplanes[1] of the new bench.
		Play.Do ("gui Canadair CL215", "frame", "frame");
		Assert.Equal (1, Play.Pref ("TryAirplane"));
		Assert.NotSame (bench, Play.Find<StagingManager> ());
		Assert.Same (Play.Find<StagingManager> ().Airplanes[1], C.gameObject);
		// A click on a button that is not drawn (already on the runway) is gone after that frame.
		Play.Do ("gui Try Runway", "frame", "gui Try Water", "frame", "wait 2");
		Assert.Equal (1, Play.Pref ("WaterLanding"));
		// On water the aircraft floats at x -80.
		Assert.True (C.bouyancyPoint.touchingWater && !C.crashed && C.thisTransform.position.x == -80f);
		Play.Do ("gui Try Semi Simulation", "frame", "frame");
		Assert.Equal (1, Play.Pref ("DifficultyMode"));
		Assert.Equal (DifficultyMode.SemiSimulation, C.difficultyMode);
		// The Tweaking Off button turns tweaking on (pref 1), and typing into field 0 sets the x
		// control factor.
		Play.Do ("gui Tweaking Off", "frame", "type 0 2.5", "frame");
		Assert.Equal (1, Play.Pref ("Tweaking"));
		Assert.Equal (2.5f, C.arcadeControlFactors.x);
		// A field that holds no number yet keeps its value, and the fields after it still take theirs.
		Play.Do ("type 0 -", "type 1 1.5", "frame");
		Assert.Equal (2.5f, C.arcadeControlFactors.x);
		Assert.Equal (1.5f, C.arcadeControlFactors.y);
		Play.Do ("gui Try Runway", "frame", "frame");
		Assert.Equal (0, Play.Pref ("WaterLanding"));
		// Going back to the runway clears WaterLanding and returns the aircraft to its runway
		// height.
		Assert.Equal (4.5f, C.thisTransform.position.y, 0);
		Play.NoErrors ();
	}

	[Fact]
	public void SceneryRotorsUfoTiltGliderTerrainAndAnalyticsRunInTheGame () {
		Fly (1, 1, false, "TerrainQuality=4");
		// TerrainQuality=4 gives a heightmap pixel error of about 47 and a basemap distance of
		// 6000.
		Assert.Equal (47f, Terrain.activeTerrain.heightmapPixelError, 1);
		Assert.Equal (6000f, Terrain.activeTerrain.basemapDistance);
		Assert.True (Play.Logged ("Analytics StartSDK"));
		RandomRotation blimp = Play.Find<RandomRotation> ();
		Transform rotor = Play.Find<DummyAircraftRotor> ().rotorTransform, ufo = Play.Find<UFOControl> ().transform, glider = Play.Find<Controller> ().transform;
		Vector3 blimpAt = blimp.transform.position, ufoAt = ufo.position, gliderAt = glider.position;
		Quaternion blimpTurn = blimp.transform.rotation, rotorTurn = rotor.localRotation, blimpRotorTurn = blimp.rotors[0].localRotation;
		Play.Do ("tilt 0.5 0 -1", "click OnCalibrateDoneClick", "wait 0.2");
		// Quaternion.Angle returns at most 180, so each rotor must have turned to this angle from
		// its start, within rounding, in the 0.2 s.
		Assert.Equal (120f, Quaternion.Angle (rotorTurn, rotor.localRotation), 0);
		Assert.Equal (144f, Quaternion.Angle (blimpRotorTurn, blimp.rotors[0].localRotation), 0);
		Assert.Equal (8f, Vector3.Magnitude (ufoAt - ufo.position), 1);
		// The glider moves by exactly (10, 0, 20) over this time.
		Assert.True (gliderAt + new Vector3 (10, 0, 20) == glider.position);
		Play.Do ("wait 3");
		float drift = Vector3.Magnitude (blimpAt - blimp.transform.position), tilt = Quaternion.Angle (blimpTurn, blimp.transform.rotation);
		// Over 3 s the blimp drifts at most about a unit and tilts by less than 9 degrees, but it
		// must do both.
		Assert.True (drift > 0f && drift <= 1.001f && tilt > 0f && tilt < 9f);
		Play.NoErrors ();
	}
}
