using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The flight jobs (level start, flight, gear and brakes, cameras) from the start's scenes and typed commands, and the rules of the aircraft's parts.
/// </summary>
public class FlightTests {

	static AircraftController Craft { get { return AircraftController.controller; } }
	static GameManager Game { get { return GameManager.manager; } }

	// The level from its chapter scene in that mode, the device held flat; time stops behind the calibration screen.
	static void Load (int chapter, int level, int mode = 2) {
		Play.Start ("Chapter" + chapter, "DifficultyMode=" + mode, "LastLoadedChapter=" + chapter, "LastLoadedLevel=" + level);
		Play.Do ("tilt 0 0 -1", "wait 1.5");
	}

	// The same, flown off the calibration screen; the flight has run for about a second.
	static void Fly (int chapter, int level, int mode = 2) {
		Load (chapter, level, mode);
		Play.Do ("click OnCalibrateNowClick", "wait 1");
	}

	// The number a HUD label shows.
	static int Shown (UILabel label) { return int.Parse (new string (label.text.Where (char.IsDigit).ToArray ())); }

	// How far a part stands from its target pose (0) towards its pose as built (1).
	static float Along (Transform part, Transform target, Vector3 built) {
		return (part.localPosition - target.localPosition).magnitude / (built - target.localPosition).magnitude;
	}

	[Fact]
	public void LevelStartArmsTheFirstCheckpointPlacesTheAircraftAndWaitsOnCalibrationWithTimeStopped () {
		Load (5, 4, 0);
		Assert.Equal ("Game", Application.loadedLevelName);
		LevelData level = Game.chapters[4].levelsData[3];
		Assert.True (level.gameObject.activeSelf && level.checkPoints[0].checkPointEnabled && !level.checkPoints[1].checkPointEnabled);
		Assert.True (Game.enginePowerSlider.gameObject.activeSelf && !Game.yawSlider.gameObject.activeSelf && !Game.flapsSlider.gameObject.activeSelf);
		Assert.Equal ("Idealistic", Game.levelCompleteModeSprite.spriteName);
		Assert.Equal (level.startPosition.position, Craft.thisTransform.position);
		Assert.True (Craft.speedInKnts < 0.1f && Craft.engineThrust == 0f && Craft.landingGearFactor == 1f && !Craft.brakeInput);
		Assert.True (Game.landingGearLight.enabled && !Game.brakesLight.enabled);
		// Night in a storm.
		Assert.True (Game.moonLight.gameObject.activeSelf && !Game.sunLight.gameObject.activeSelf && CameraControl.control.rainStormEffect.activeSelf);
		Assert.Equal (1000f, RenderSettings.fogStartDistance);
		Play.Do ("wait 2");
		Assert.Equal (0f, Time.timeScale);
		Assert.Equal (level.startPosition.position, Craft.thisTransform.position);
		Assert.Equal (1f, Game.calibrateScreenPanel.alpha);
		Play.Do ("click OnCalibrateNowClick", "wait 1");
		Assert.Equal (1f, Time.timeScale);
		Assert.False (Game.calibrateScreen.activeSelf);
		Assert.Equal (1f, Game.gameHUDPanel.alpha);
		Play.NoErrors ();
	}

	[Theory]
	[InlineData (0)]
	[InlineData (1)]
	[InlineData (2)]
	public void ThrustTakesOffAndTheTiltPitchesAndRollsInEachMode (int mode) {
		Fly (1, 1, mode);
		Play.Do ("touch 80 510", "frame", "untouch", "wait 12");
		Assert.Equal (1f, Craft.engineThrust);
		Assert.True (Craft.speedInKnts > 60f);
		Play.Do ("tilt 0 -0.34 -0.94", "wait 6");
		Assert.True (Craft.noseAngle < -3f && Craft.altitudeInFts > 100f);
		Assert.InRange (Shown (Game.altitudeText), Craft.altitudeInFts - 20f, Craft.altitudeInFts + 20f);
		Assert.InRange (Shown (Game.speedText), Craft.speedInKnts - 3f, Craft.speedInKnts + 3f);
		Play.Do ("tilt 0 0 -1", "wait 2", "tilt 0.004 0 -1", "wait 2");
		Assert.True (Craft.bankAngle > 5f);
		Play.Do ("tilt -0.004 0 -1", "wait 4");
		Assert.True (Craft.bankAngle < -5f && !Craft.crashed);
		// A second finger on the camera button does not free the thrust slider that the first one drags down.
		Input.SetTouches (Finger (0, 80, 510, TouchPhase.Began), Finger (1, 1130, 670, TouchPhase.Began));
		Play.Do ("frame");
		Input.SetTouches (Finger (0, 80, 100, TouchPhase.Moved), Finger (1, 1130, 670, TouchPhase.Stationary));
		Play.Do ("frame 8", "untouch");
		Assert.Equal (0f, Game.enginePowerSlider.GetValue ());
		Play.NoErrors ();
	}

	static Touch Finger (int id, float x, float y, TouchPhase phase) {
		Touch touch = new Touch ();
		touch.fingerId = id;
		touch.position = new Vector2 (x, y);
		touch.phase = phase;
		return touch;
	}

	[Fact]
	public void KeyboardFliesWithSpaceControlTheAxesAndTheBrakeAndGearKeys () {
		Fly (4, 5);
		Play.Do ("keyboard on", "keydown Space", "wait 0.6", "keyup Space", "frame");
		Assert.Equal (1f, Craft.engineThrust);
		Play.Do ("keydown LeftControl", "wait 0.3", "keyup LeftControl", "wait 0.3");
		Assert.InRange (Craft.engineThrust, 0.6f, 0.8f);
		Play.Do ("axis Pitch -1", "wait 3");
		Assert.True (Craft.noseAngle < -5f);
		Play.Do ("axis Pitch 0", "axis Roll 0.008", "wait 2");
		Assert.True (Craft.bankAngle > 5f);
		Play.Do ("key B", "key G", "wait 1.2");
		Assert.True (Craft.brakeInput && Game.brakesLight.enabled);
		Assert.True (Craft.landingGearFactor == 0f && !Game.landingGearLight.enabled);
		Play.NoErrors ();
	}

	[Fact]
	public void GearTogglesOnlyOffTheGroundAndTheBrakesStopTheRoll () {
		Fly (1, 5, 0);
		Play.Do ("click OnLGButtonPress", "click OnLGButtonRelease", "click OnBrakeButtonPress", "click OnBrakeButtonRelease", "wait 1");
		Assert.True (Craft.isGrounded && Craft.landingGearFactor == 1f && Game.landingGearLight.enabled);
		Assert.True (Game.brakesLight.enabled);
		Assert.Equal (-45f, Game.brakesKnob.localPosition.y, 3);
		Assert.All (Craft.airplaneWheels, w => Assert.Equal (800f, w.brakeTorque));
		Play.Do ("wait 12");
		Assert.True (Craft.speedInKnts < 1f && !Craft.crashed);

		Fly (4, 5);
		Vector3 down = Craft.landingGearTransforms[0].localPosition;
		Play.Do ("click OnLGButtonPress", "click OnLGButtonRelease", "wait 1.2");
		Assert.True (Craft.landingGearFactor == 0f && !Game.landingGearLight.enabled);
		Assert.Equal (53.66f, Game.landingGearKnob.localPosition.y, 3);
		Assert.Equal (Craft.targetLandingGearTransforms[0].localPosition, Craft.landingGearTransforms[0].localPosition);
		Play.Do ("click OnLGButtonPress", "click OnLGButtonRelease", "wait 1.2");
		Assert.True (Craft.landingGearFactor == 1f && Game.landingGearLight.enabled);
		Assert.Equal (-45f, Game.landingGearKnob.localPosition.y, 3);
		Assert.Equal (down, Craft.landingGearTransforms[0].localPosition);
		Play.NoErrors ();
	}

	[Fact]
	public void CameraButtonStepsThroughTheAircraftsCamerasWithTheCockpitCulling () {
		Fly (1, 1);
		CameraControl control = CameraControl.control;
		Transform[] points = Craft.airCraft.AircraftCameras;
		Assert.Equal (points[0].position, control.thisTransform.position);
		for (int i = 1; i <= points.Length; i++) {
			Play.Do ("click OnCameraClick", "frame");
			int k = i % points.Length;
			Assert.Equal (k, Craft.airCraft.GetCameraType ());
			Assert.Equal (points[k].position, control.thisTransform.position);
			Assert.Equal (k == 1 ? control.cockPitCulling.value : control.nonCockPitCulling.value, control.worldCamera.cullingMask);
			Assert.Equal (k == 1, control.cockPitCamera.enabled);
		}
		Play.NoErrors ();
	}

	[Fact]
	public void CameraControlLiftsTheCameraAboveTheGroundOutsideTheCockpitOnly () {
		Load (1, 1);
		Transform camera = CameraControl.control.thisTransform;
		Transform[] points = Craft.airCraft.AircraftCameras;
		// Nose up on the runway, time stopped: the chase point sinks into the runway and the camera rests on it.
		Craft.thisTransform.rotation = Quaternion.Euler (-30f, 0f, 0f);
		Play.Do ("frame");
		Assert.True (points[0].position.y < GameScene.RunwayTop);
		Assert.Equal (GameScene.RunwayTop + 2.5f, camera.position.y, 3);
		// Nose down: the cockpit point sits lower than the lift would put it, and stays there.
		Craft.thisTransform.rotation = Quaternion.Euler (30f, 0f, 0f);
		Play.Do ("click OnCameraClick", "frame");
		Assert.True (points[1].position.y < GameScene.RunwayTop + 2.5f);
		Assert.Equal (points[1].position, camera.position);
		Play.NoErrors ();
	}

	[Fact]
	public void EnginesFollowTheThrottleAndDieWhenOffOrDisabled () {
		// In the air at 110 knots and half thrust; the level stops the engines at its first checkpoint (1.5 s).
		Load (4, 5);
		Engine[] engines = Craft.engines;
		Assert.Equal (110f, Craft.speedInKnts, 1);
		Assert.Equal (0.5f, Game.enginePowerSlider.GetValue ());
		Play.Do ("click OnCalibrateNowClick", "wait 1");
		Assert.All (engines, e => Assert.Equal (1750f, e.Thrust.magnitude, 0));
		Assert.True (Vector3.Angle (engines[0].Thrust, engines[0].transform.forward) < 0.1f);
		Play.Do ("slider enginePowerSlider 1", "wait 0.3");
		Assert.All (engines, e => Assert.InRange (e.Thrust.magnitude, 2500f, 3000f));
		Play.Do ("wait 1.5");
		Assert.All (engines, e => Assert.Equal (Engine.EngineState.Off, e.CurrentEngineState));
		Assert.All (engines, e => Assert.Equal (Vector3.zero, e.Thrust));
		Craft.UpdateEngineState (Engine.EngineState.Running, -1);
		Play.Do ("wait 0.5");
		Assert.All (engines, e => Assert.InRange (e.Thrust.magnitude, 1500f, 2000f));
		Play.Do ("wait 0.6");
		Assert.All (engines, e => Assert.Equal (3500f, e.Thrust.magnitude, 0));
		engines[1].enabled = false;
		Assert.Equal (Vector3.zero, engines[1].Thrust);
		Play.Do ("wait 0.2");
		Assert.Equal (Vector3.zero, engines[1].Thrust);
		Assert.Equal (3500f, engines[0].Thrust.magnitude, 0);
		Play.NoErrors ();
	}

	[Fact]
	public void BrakeTorqueFollowsTheLevelScriptsAndIsPutBackOnTheNextLevel () {
		// Chapter 3 level 3: a tenth at the first checkpoint, thirty times that off the runway after the second.
		Fly (3, 3);
		WheelBrake[] brakes = Craft.airplaneWheels.Select (w => w.GetComponent<WheelBrake> ()).ToArray ();
		Assert.All (brakes, b => Assert.Equal (800f, b.BrakeTorque));
		Play.Do ("wait 2");
		Assert.All (brakes, b => Assert.Equal (80f, b.BrakeTorque));
		Play.Do ("touch 80 510", "frame", "untouch");
		for (int n = 0; n < 1500 && Craft.speedInKnts < 61f; n++) Play.Do ("frame");
		Play.Do ("slider enginePowerSlider 0", "frame");
		Assert.True (Craft.isGrounded && Game.chapters[2].levelsData[2].checkPoints[1].checkPointTriggered);
		Assert.All (brakes, b => Assert.Equal (80f, b.BrakeTorque));
		// As if it had run off onto the grass beside the runway.
		Craft.thisTransform.position += new Vector3 (60f, -0.2f, 0f);
		Play.Do ("wait 0.5");
		Assert.Equal ("Terrain", Craft.contactSurface.name);
		Assert.All (brakes, b => Assert.Equal (2400f, b.BrakeTorque));
		// Level 4 with the same aircraft resets them.
		Play.Do ("click OnContinueClick", "wait 1");
		Assert.Equal (4, Play.Pref ("LastLoadedLevel"));
		Assert.All (brakes, b => Assert.Equal (800f, b.BrakeTorque));

		// Chapter 12 level 4 starts at 35000, and a wheel brakes with it in full once the brakes are on.
		Fly (12, 4);
		Assert.All (Craft.airplaneWheels, w => Assert.Equal (35000f, w.GetComponent<WheelBrake> ().BrakeTorque));
		Assert.All (Craft.airplaneWheels, w => Assert.Equal (0f, w.brakeTorque));
		Play.Do ("click OnBrakesButtonClick", "wait 0.5");
		Assert.All (Craft.airplaneWheels, w => Assert.Equal (35000f, w.brakeTorque));
		Play.NoErrors ();
	}

	[Fact]
	public void AWingsAngleOfAttackFollowsTheAirflowAndItsLiftTurnsWithIt () {
		Fly (1, 1);
		Wing wing = Craft.aracadeReferenceWing;
		Rigidbody body = Craft.thisRigidbody;
		body.velocity = Vector3.zero;
		body.angularVelocity = Vector3.zero;
		Assert.Equal (0f, wing.AngleOfAttack);
		// Only this wing pushes, and nothing pulls down.
		foreach (AircraftAttachment a in Craft.aircraftAttachments) a.SetContributeForce (a == wing);
		body.useGravity = false;
		// High up and level, the air 10 degrees from below, then 15 from above; the wing is set 2 degrees up.
		foreach (float from in new[] { 10f, -15f }) {
			Craft.thisTransform.position = new Vector3 (0f, 500f, 0f);
			Craft.thisTransform.rotation = Quaternion.identity;
			Vector3 v = Quaternion.Euler (from, 0f, 0f) * Vector3.forward * 40f;
			body.velocity = v;
			body.angularVelocity = Vector3.zero;
			float aoa = wing.AngleOfAttack;
			Assert.InRange (aoa, from + 1.5f, from + 2.5f);
			Play.Do ("frame");
			Vector3 liftSide = Vector3.Cross (v, wing.transform.right).normalized;
			float lift = Vector3.Dot (body.velocity - v, liftSide) * body.mass / Time.fixedDeltaTime;
			Assert.Equal (Math.Sign (from), Math.Sign (lift));
			Assert.InRange (lift / (0.5f * 1.29f * 1600f * wing.area * wing.aerofoil.CL.Evaluate (aoa)), 0.9f, 1.1f);
		}
		Play.NoErrors ();
	}

	// The first Update applies the mode once: arcade widens the break speeds and evens the inertia, true
	// simulation halves them, semi-simulation scales the control surfaces' throw.
	[Theory]
	[InlineData (0, 30f, 15f, 4f)]
	[InlineData (1, 20f, 10f, 6f)]
	[InlineData (2, 10f, 5f, 4f)]
	public void TheModeSetsBreakSpeedsInertiaAndControlThrowOnce (int mode, float gearBreak, float structureBreak, float elevatorDegrees) {
		Load (1, 1, mode);
		Transform elevator = Craft.controlSurfaces[4].transform;
		Assert.Equal (gearBreak, Craft.landingGearBreakSpeed);
		Assert.Equal (structureBreak, Craft.structuralBreakSpeed);
		Assert.Equal (mode == 0 ? Vector3.one * 1300f : new Vector3 (1800f, 2700f, 1300f), Craft.thisRigidbody.inertiaTensor);
		// Nose-up tilt of 20 degrees is a fifth of the stick: the elevator turns a fifth of its 20 degrees.
		Play.Do ("click OnCalibrateNowClick", "wait 1", "tilt 0 -0.34202 -0.93969", "wait 0.5");
		Assert.Equal (elevatorDegrees, Quaternion.Angle (Quaternion.identity, elevator.localRotation), 1);
		Assert.Equal (gearBreak, Craft.landingGearBreakSpeed);
		Assert.Equal (structureBreak, Craft.structuralBreakSpeed);
		Play.NoErrors ();
	}

	// Door, gear and nose-door positions along the gear value: two stages (doors, then gear) from chapter 1,
	// three (doors and nose door, gear, doors closing again) from chapter 8.
	[Theory]
	[InlineData (1, new[] { 0.25f, 0.5f, 0.75f, 1f }, new[] { 0f, 0f, 0.5f, 1f }, new[] { 0.5f, 1f, 1f, 1f }, new[] { 0f, 0f, 0f, 0f })]
	[InlineData (8, new[] { 1f / 6f, 1f / 3f, 0.5f, 5f / 6f, 1f }, new[] { 0f, 0f, 0.5f, 1f, 1f }, new[] { 0.5f, 1f, 1f, 0.5f, 0f }, new[] { 0.5f, 1f, 1f, 1f, 1f })]
	public void LandingGearMovesInItsStages (int chapter, float[] values, float[] gear, float[] doors, float[] noseDoor) {
		Play.Start ("Chapter" + chapter, "LastLoadedChapter=" + chapter, "LastLoadedLevel=1");
		AircraftController c = Craft;
		Vector3 gearBuilt = c.landingGearTransforms[1].localPosition, doorBuilt = c.landingGearDoorTransforms[0].localPosition;
		Vector3 noseBuilt = c.exceptionLandingGearDoorTransforms[0].localPosition;
		for (int i = 0; i < values.Length; i++) {
			c.UpdateLandingGear (true, values[i]);
			Assert.Equal (gear[i], Along (c.landingGearTransforms[1], c.targetLandingGearTransforms[1], gearBuilt), 3);
			Assert.Equal (doors[i], Along (c.landingGearDoorTransforms[0], c.targetLandingGearDoorTransforms[0], doorBuilt), 3);
			Assert.Equal (noseDoor[i], Along (c.exceptionLandingGearDoorTransforms[0], c.targetExceptionLandingGearDoorTransforms[0], noseBuilt), 3);
		}
		Play.NoErrors ();
	}
}
