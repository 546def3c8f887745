using System.Reflection;
using UnityEngine;

/// <summary>
/// The "Game" scene in code. The world: an island of terrain (layer 8, top at y 5) in a sea whose
/// trigger plane (layer 4, WaterBody) tops at y 0; five airports (roots and runway boxes on layer
/// 10, runway tops at 5.2, Airport 0 runs along +z from z -700 to 1300), a hill dead ahead of it
/// (z 3000 to 3400, 200 high), a dirt runway (layer 12, x -1200) and a seaport (layer 11, x -6000)
/// out at sea. GameManager holds its HUD, touch sliders (seen by an orthographic UI camera, 1 unit
/// a pixel on the default 1280x720 screen: thrust at pixel x 80, flaps at x 280, both from y 210
/// to 510; yaw along y 70 from x 490 to 790), screens and panels, lights, radar and the 14
/// chapters of five levels each. The aircraft comes from the chapter scene; loaded directly, the
/// scene builds the last loaded chapter's.
/// </summary>
public static class GameScene {

	public const float Ground = 5f, RunwayTop = 5.2f;

	// Each chapter's five levels: the start (g runway, G runway at night, r rolling down the
	// runway at 80 knots, w water, d dirt runway, a in the air 1.7 km before Airport 0), then one
	// letter a checkpoint: T time, V speed 60 kn, v speed under 20 kn, A above 100 ft, a under
	// 50 ft, R through a ring, X out of a ring, D near a waypoint, d 500 m from the start, P at
	// the airport (the seaport on water) under 20 kn, C left to the level script. "!" is a storm.
	// Also left to the script, with their own message: F over 300 kn, U above 200 ft, B a stop
	// near the start, W a stop on the water, S one that fires by itself.
	// Rings and waypoints lie 400 m a checkpoint ahead of the start.
	public static readonly string[] Levels = {
		"gTVAR gTVAD gTVAaP gTVdVA rTTv",
		"wTVAR wTVAD wTVAR wTVAaP wTVAdW",
		"gTVAR gTVC gTVC gTVAX gTVAD",
		"gTVAR gTVAD gTVAR gTVAR aTP",
		"gTVAR gTVS gTVAR GTVAR! rTC",
		"dTVAR dTVAD dTVAR dTVB dTVAR",
		"wTVAR wTVAR wTVARDRDRDR wTVBS wTVASS",
		"gTVAR gTVC gTVAR gTVAC gTVAC",
		"gTVAR gTVF gTVAR gTVAX gTVC",
		"gTVAR gTVAdU gTVC gTVAR GTVAR!",
		"gTVAR gTVC gTVAR gTVAC gTVASS",
		"gTVAR gTVC gTVAR gTVC gTVARDR",
		"gTVAR gTVAR gTVTCA gTVSTC aTTTC",
		"gTVARDRD gTVARC GTVC rTCT gTVAR"
	};

	static Transform Node (string name, Transform parent, Vector3 pos, int layer = 0) {
		AircraftBuilder.layer = layer;
		Transform t = AircraftBuilder.Node (name, parent, pos);
		AircraftBuilder.layer = 0;
		return t;
	}

	static T Add<T> (string name, Transform parent, Vector3 pos, int layer = 0) where T : Component {
		return Node (name, parent, pos, layer).gameObject.AddComponent<T> ();
	}

	static BoxCollider Box (string name, Transform parent, Vector3 pos, Vector3 size, int layer, bool trigger = false) {
		BoxCollider b = Add<BoxCollider> (name, parent, pos, layer);
		b.size = size;
		b.isTrigger = trigger;
		return b;
	}

	// A node named after a field of o, put in that field as the field's type wants it.
	static Transform Put (Component o, string field, Transform parent, Vector3 pos = default (Vector3), bool active = true) {
		FieldInfo f = o.GetType ().GetField (field);
		Transform t = Node (field, parent, pos, parent != null ? parent.gameObject.layer : 0);
		object v = t.gameObject;
		if (f.FieldType == typeof (Transform)) v = t;
		else if (f.FieldType != typeof (GameObject)) v = t.GetComponent (f.FieldType) ?? t.gameObject.AddComponent (f.FieldType);
		f.SetValue (o, v);
		t.gameObject.SetActive (active);
		return t;
	}

	static InputSlider Slider (GameManager gm, string field, Transform parent, Vector3 pos, bool vertical) {
		InputSlider s = Put (gm, field, parent, pos).GetComponent<InputSlider> ();
		s.uiCamera = gm.uiCamera;
		s.sliderParent = s.transform;
		s.sliderHolder = Node ("Knob", s.transform, Vector3.zero, 5);
		s.swing = 150f;
		s.movementSpeed = 3000f;
		s.sliderDirection = vertical ? InputSliderDirection.Vertical : InputSliderDirection.Horizontal;
		s.sliderType = vertical ? InputSliderType.NonBouncing : InputSliderType.Bouncing;
		s.uiLayer = 1 << 5;
		// The track claims a new touch; the wider area behind it keeps a dragging finger.
		Vector3 track = vertical ? new Vector3 (80, 320, 2) : new Vector3 (320, 80, 2);
		s.thisCollider1 = Box ("Track", s.transform, Vector3.zero, track, 5);
		s.thisCollider2 = Box ("DragArea", s.transform, new Vector3 (0, 0, 5), track + (vertical ? new Vector3 (80, 400, 0) : new Vector3 (400, 120, 0)), 5);
		s.disableColliders = new Collider[0];
		return s;
	}

	public static void Build () {
		if (AircraftController.controller == null) AircraftBuilder.Build (Mathf.Max (1, PlayerPrefs.GetInt ("LastLoadedChapter")));
		GameManager gm = Add<GameManager> ("GameManager", null, Vector3.zero);
		gm.screenFadeSpeed = 2f;

		// The UI, far below the world, seen by its own orthographic camera.
		Transform ui = Node ("UIRoot", null, new Vector3 (0, -10000, 0), 5);
		gm.uiCamera = Add<Camera> ("UICamera", ui, new Vector3 (0, 0, -100), 5);
		gm.uiCamera.orthographic = true;
		gm.uiCamera.orthographicSize = 360f;
		string[] screens = {
			"gameHUD", "gameHUDPanel", "pauseScreen", "pauseScreenPanel", "levelCompleteScreen", "levelCompleteScreenPanel",
			"levelFailedScreen", "levelFailedScreenPanel", "calibrateScreen", "calibrateScreenPanel", "blackScreen", "blackScreenPanel",
			"rateUsScreen", "rateUsPanel", "noInternetScreen", "noInternetPanel", "adsScreen", "adsPanel",
			"noRewindScreen", "noRewindPanel", "buyFullGameScreen", "buyFullGamePanel"
		};
		for (int i = 0; i < screens.Length; i += 2) {
			Transform screen = Put (gm, screens[i], ui, Vector3.zero, i == 0);
			UIPanel panel = screen.gameObject.AddComponent<UIPanel> ();
			panel.alpha = 0f;
			typeof (GameManager).GetField (screens[i + 1]).SetValue (gm, panel);
		}
		Transform hud = gm.gameHUD.transform;
		foreach (string f in "throttleHUD yawHUD landingGearHUD radarHUD headingText speedText altitudeText notificationBG notificationExclamtion brakesKnob brakesLight landingGearLight takeOffLight stallLight speedIndicator artificialHorizonBG".Split (' '))
			Put (gm, f, hud);
		foreach (string f in "phoneModel thrustTransparentSlider flapsTrasnaprentSlider yawTransparentSlider brakeTransparentSlider landingGearTransparentSlider topTimer".Split (' '))
			Put (gm, f, hud, Vector3.zero, false);
		Put (gm, "artificialHorizonScale", gm.artificialHorizonBG);
		Put (gm, "timerLabel", gm.topTimer.transform);
		Put (gm, "landingGearKnob", gm.landingGearHUD.transform);
		Put (gm, "notificationText", hud, new Vector3 (0, 300, 0));
		gm.notificationLocalization = gm.notificationText.gameObject.AddComponent<UILocalize> ();
		Slider (gm, "enginePowerSlider", gm.throttleHUD.transform, new Vector3 (-560, 0, 0), true);
		Slider (gm, "flapsSlider", hud, new Vector3 (-360, 0, 0), true);
		Slider (gm, "yawSlider", gm.yawHUD.transform, new Vector3 (0, -290, 0), false);
		gm.pauseButtonCollider = Box ("PauseButton", hud, new Vector3 (590, 310, 0), new Vector3 (80, 80, 2), 5);
		gm.cameraButtonCollider = Box ("CameraButton", hud, new Vector3 (490, 310, 0), new Vector3 (80, 80, 2), 5);

		// The radar: the card turns with the heading, one sprite a kind of landing place.
		Transform radar = gm.radarHUD.transform;
		foreach (string f in "radarBG radarSweep radarTargetSprite".Split (' ')) Put (gm, f, radar);
		gm.radarTargetTransform = gm.radarTargetSprite.transform;
		gm.radarTargetSprite.enabled = false;
		gm.radarSprites = new UISprite[9];
		gm.radarSpriteTransforms = new Transform[9];
		gm.radarSpriteTargets = new Transform[9];
		Vector3[] places = {
			new Vector3 (0, Ground, 300), new Vector3 (-6000, 0, 1800), new Vector3 (-1200, Ground, 0), new Vector3 (-7000, 0, 5000),
			new Vector3 (2000, Ground, -1000), new Vector3 (0, 1000, 6000), new Vector3 (-3000, Ground, 2000), new Vector3 (3000, Ground, 6000), new Vector3 (-2500, Ground, 4000)
		};
		for (int i = 0; i < 9; i++) {
			gm.radarSprites[i] = Add<UISprite> ("RadarSprite" + i, radar, Vector3.zero, 5);
			gm.radarSprites[i].enabled = false;
			gm.radarSpriteTransforms[i] = gm.radarSprites[i].transform;
			gm.radarSpriteTargets[i] = Node ("RadarPlace" + i, null, places[i]);
		}

		// The other screens' parts.
		Transform failed = gm.levelFailedScreen.transform;
		foreach (string f in "restartButton menuButton restartScreenBG skipLevelButton buyFullGameLevelFailButton faileScreenBG failedScreenBGHolder rewindButtonHolder menuButtonHolder restartButtonHolder rewindLabel2".Split (' '))
			Put (gm, f, failed);
		Put (gm, "rewindLabel1", gm.pauseScreen.transform);
		Put (gm, "buyFullGameLevelWinButton", gm.levelCompleteScreen.transform);
		Put (gm, "levelCompleteModeSprite", gm.levelCompleteScreen.transform);
		Put (gm, "levelCompleteModeText", gm.levelCompleteScreen.transform).gameObject.AddComponent<UILabel> ();
		Put (gm, "cSartificialHorizonBG", gm.calibrateScreen.transform);
		Put (gm, "cSartificialHorizonScale", gm.cSartificialHorizonBG);

		// Sky: sun and moon lights, trees off until the setting asks for them.
		Put (gm, "sunLight", null).gameObject.AddComponent<Light> ();
		Put (gm, "moonLight", null).gameObject.AddComponent<Light> ();
		Put (gm, "terrainTrees", null, Vector3.zero, false);

		// The game camera; CameraControl keeps it above terrain and runways.
		Camera world = Add<Camera> ("WorldCamera", null, new Vector3 (0, 10, -670));
		CameraControl cc = world.gameObject.AddComponent<CameraControl> ();
		cc.thisTransform = world.transform;
		cc.worldCamera = world;
		cc.cockPitCamera = Add<Camera> ("CockpitCamera", world.transform, Vector3.zero);
		cc.cockPitCamera.enabled = false;
		cc.cockPitCulling = (1 << 9) | (1 << 5);
		cc.nonCockPitCulling = ~(1 << 5);
		cc.defaultCulling = -1;
		cc.cameraLayer = (1 << 8) | (1 << 10);
		cc.rainStormEffect = AircraftBuilder.Particles ("RainStorm", world.transform, Vector3.zero, false).gameObject;

		// Land, sea and landing places.
		Transform land = Node ("Terrain", null, Vector3.zero, 8);
		land.gameObject.AddComponent<Terrain> ();
		land.gameObject.AddComponent<TerrainDist> ();
		Box ("Island", land, new Vector3 (0, Ground - 50, 1500), new Vector3 (8000, 100, 12000), 8);
		Box ("Hill", land, new Vector3 (0, Ground + 100, 3200), new Vector3 (600, 200, 400), 8);
		WaterBody water = Add<WaterBody> ("WaterPlane", Node ("Water", null, Vector3.zero, 4), Vector3.zero, 4);
		water.waterPlane = water.transform;
		water.gameObject.AddComponent<BoxCollider> ().isTrigger = true;
		water.GetComponent<BoxCollider> ().center = new Vector3 (0, -10, 0);
		water.GetComponent<BoxCollider> ().size = new Vector3 (30000, 20, 30000);
		Transform seaport = Node ("Seaport", null, places[1], 11);
		Box ("SeaportBox", seaport, new Vector3 (0, -3, 0), new Vector3 (200, 1, 1000), 11);
		Transform dirt = Node ("DirtRunway", null, new Vector3 (-1200, 0, 0), 12);
		Box ("DirtBox", dirt, new Vector3 (0, Ground - 0.4f, 0), new Vector3 (30, 1, 1200), 12);
		gm.dirtRunWayStartPoints = new Transform[] { Node ("DirtStart", dirt, new Vector3 (0, Ground + 0.1f + AircraftBuilder.RestHeight, -550)) };
		gm.waterStartPoints = new Transform[] { Node ("WaterStart0", null, new Vector3 (-6000, 0.1f, 0)), Node ("WaterStart1", null, new Vector3 (-6500, 0.1f, 3000)) };

		Vector3[] spots = { new Vector3 (0, 0, 300), new Vector3 (-2500, 0, 4000), new Vector3 (2500, 0, 4000), new Vector3 (-2500, 0, -2500), new Vector3 (2500, 0, -2500) };
		gm.airports = new Airport[5];
		gm.runways = new Transform[5];
		gm.airportMeshes = new GameObject[5];
		gm.airportMeshTransforms = new Transform[5];
		gm.controlTowerRadars = new Transform[5];
		gm.runWayStartPoints = new Transform[5];
		for (int i = 0; i < 5; i++) {
			Airport a = Add<Airport> ("Airport" + i, null, spots[i], 10);
			a.thisTransform = a.transform;
			Box ("RunwayBox", a.transform, new Vector3 (0, RunwayTop - 0.5f, 0), new Vector3 (40, 1, 2000), 10);
			Box ("ApronBox", a.transform, new Vector3 (60, RunwayTop - 0.5f, 0), new Vector3 (80, 1, 300), 10);
			a.runwayMeshTransform = gm.runways[i] = Node ("RunwayMesh", a.transform, Vector3.zero, 10);
			a.airportMeshTransform = gm.airportMeshTransforms[i] = Node ("AirportMesh", a.transform, new Vector3 (80, 0, 0), 10);
			a.airportMesh = gm.airportMeshes[i] = a.airportMeshTransform.gameObject;
			gm.controlTowerRadars[i] = Node ("ControlTowerRadar", a.airportMeshTransform, new Vector3 (0, 30, 0));
			// The runway lights are off until a night level switches them on.
			a.runwayLights = new ParticleSystem[] { AircraftBuilder.Particles ("RunwayLight0", a.transform, new Vector3 (-22, RunwayTop, 0), false), AircraftBuilder.Particles ("RunwayLight1", a.transform, new Vector3 (22, RunwayTop, 0), false) };
			gm.runWayStartPoints[i] = Node ("StartPoint", a.transform, new Vector3 (0, RunwayTop + AircraftBuilder.RestHeight, -950));
			gm.airports[i] = a;
		}

		// The chapters' levels.
		Transform chapters = Node ("Chapters", null, Vector3.zero);
		gm.chapters = new ChapterData[Levels.Length];
		for (int i = 0; i < Levels.Length; i++) {
			gm.chapters[i] = Add<ChapterData> ("Chapter" + (i + 1), chapters, Vector3.zero);
			string[] codes = Levels[i].Split (' ');
			gm.chapters[i].levelsData = new LevelData[codes.Length];
			for (int j = 0; j < codes.Length; j++) gm.chapters[i].levelsData[j] = Level (gm.chapters[i].transform, "Level" + (j + 1), codes[j], gm.airports[0].transform, seaport);
		}

		// Scenery.
		RandomRotation blimp = Add<RandomRotation> ("Blimp", null, new Vector3 (300, 150, 500));
		blimp.rotors = new Transform[] { Node ("BlimpRotor", blimp.transform, new Vector3 (0, 0, -10)) };
		blimp.rotationAxii = new Vector3[] { Vector3.forward };
		blimp.rotorSpeeds = new float[] { 720f };
		blimp.randomInterval1 = 2f;
		blimp.randomInterval2 = 3f;
		blimp.rotationSpeed = 5f;
		blimp.movementSpeed = 0.5f;
		DummyAircraftRotor parked = Add<DummyAircraftRotor> ("ParkedAircraft", gm.airports[0].airportMeshTransform, new Vector3 (0, Ground + 2, 0));
		parked.rotorTransform = Node ("Rotor", parked.transform, new Vector3 (0, 0, 2));
		parked.rotationAxis = Vector3.forward;
		parked.rotSpeed = 600f;
		UFOControl ufo = Add<UFOControl> ("UFO", null, new Vector3 (0, 800, 3000));
		ufo.thisTransform = ufo.transform;
		ufo.movSpeed = 40f;
		Add<Controller> ("TiltGlider", null, new Vector3 (-500, 300, 0));
		Add<UnityAnalyticsIntegration> ("Analytics", null, Vector3.zero);

		// The lightning's light is dark until the dark night level switches it on.
		gm.lightning = Add<Lightning> ("Lightning", null, new Vector3 (0, 3000, 0));
		gm.lightning.lightningLight = gm.lightning.gameObject.AddComponent<Light> ();
		gm.lightning.lightningLight.enabled = false;
		Wiring.Fill (gm);
	}

	// One level: its start and its checkpoint chain, switched off until GameManager picks it.
	static LevelData Level (Transform chapter, string name, string code, Transform airport, Transform seaport) {
		LevelData level = Add<LevelData> (name, chapter, Vector3.zero);
		char kind = code[0];
		bool onWater = kind == 'w', storm = code.EndsWith ("!");
		string chain = code.Substring (1).TrimEnd ('!');
		float ground = onWater ? 0f : Ground;
		Vector3 start = onWater ? new Vector3 (-6000, 0.1f, 0) : kind == 'd' ? new Vector3 (-1200, Ground + 0.1f + AircraftBuilder.RestHeight, -550)
			: kind == 'a' ? new Vector3 (0, Ground + 300, -1700) : new Vector3 (0, RunwayTop + AircraftBuilder.RestHeight, -650);
		level.startPosition = Node ("Start", level.transform, start);
		level.startSpeedInKnts = kind == 'r' ? 80f : kind == 'a' ? 110f : 0f;
		level.startEngineThrust = kind == 'a' ? 0.5f : 0f;
		level.startLandingGearValue = 1f;
		level.isDay = char.IsLower (kind);
		level.isThunderStorm = storm;
		level.checkPoints = new CheckPoint[chain.Length];
		Transform target = onWater ? seaport : airport;
		for (int k = chain.Length - 1; k >= 0; k--) {
			char type = "FUBWS".IndexOf (chain[k]) >= 0 ? 'C' : chain[k];
			Vector3 ahead = new Vector3 (start.x, ground, start.z + 400f * k);
			CheckPoint cp = Add<CheckPoint> ("CheckPoint" + k, level.transform, "RXD".IndexOf (type) >= 0 ? ahead : type == 'P' ? target.position : start);
			cp.thisTransform = cp.transform;
			cp.checkPointType = (CheckPoint.CheckPointType) "DdRXAaVvPCT".IndexOf (type);
			if (type == 'R' || type == 'X') {
				cp.thisCollider = cp.gameObject.AddComponent<BoxCollider> ();
				((BoxCollider) cp.thisCollider).center = new Vector3 (0, 150, 0);
				((BoxCollider) cp.thisCollider).size = new Vector3 (400, 300, 30);
				cp.thisCollider.isTrigger = true;
			}
			if (type == 'D') cp.transform.position += Vector3.up * 100f;
			cp.distanceTriggerValueInMt = type == 'd' ? 500f : 300f;
			cp.altitudeReachValueInFt = type == 'A' ? 100f : 50f;
			cp.velocityReachValue = type == 'V' ? 60f : 20f;
			cp.airportReachMaxSpeedValue = 20f;
			cp.targetAirport = target;
			cp.notificationMessage = k + 1 < chain.Length ? Message (chain[k + 1], onWater) : "";
			cp.notificationMessageCall = type == 'R' || type == 'X' ? "PlayPassThroughRingSound" : "";
			cp.updateRadar = true;
			// The radar points at the next checkpoint's place (the start when it has none).
			cp.radarUpdateTransform = k + 1 < chain.Length ? level.checkPoints[k + 1].thisTransform : level.startPosition;
			if (k + 1 < chain.Length && "RXDP".IndexOf (chain[k + 1]) < 0) cp.radarUpdateTransform = level.startPosition;
			cp.disableObjectsOnTrigger = new GameObject[] { Node ("Beacon", cp.transform, Vector3.zero).gameObject };
			cp.enableObjectsOnTrigger = new GameObject[] { AircraftBuilder.Particles ("Marker", cp.transform, Vector3.zero, false).gameObject };
			level.checkPoints[k] = cp;
		}
		level.gameObject.SetActive (false);
		return level;
	}

	// What the player is told to do next, a localization key.
	static string Message (char next, bool onWater) {
		switch (next) {
		case 'V': return "_CP_TAKEOFF";
		case 'A': return "_CP_CLIMB";
		case 'R': case 'X': return "_CP_RING";
		case 'D': return "_CP_TURN";
		case 'd': return "_CP_AWAY";
		case 'a': return "_CP_DESCEND";
		case 'P': return onWater ? "_CP_WATER" : "_CP_LAND";
		case 'C': return "_CP_STOP";
		case 'v': return "_CP_BRAKE";
		case 'F': return "_CP_FAST";
		case 'U': return "_CP_CLIMB200";
		case 'B': return "_CP_BACK";
		case 'W': return "_CP_WATERSTOP";
		case 'S': return "_CP_WAIT";
		}
		return "";
	}
}
