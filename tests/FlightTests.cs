using System;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class FlightTests {
	readonly ITestOutputHelper o;
	public FlightTests (ITestOutputHelper o) { this.o = o; }
	static AircraftController Craft { get { return AircraftController.controller; } }
	void P (string s) { o.WriteLine (s); }
	void St () { P ("t " + Time.time + " ts " + Time.timeScale + " pos " + Craft.thisTransform.position + " v " + Craft.speedInKnts + " alt " + Craft.altitudeInFts + " thr " + Craft.engineThrust + " pitch " + Craft.noseAngle + " bank " + Craft.bankAngle + " gnd " + Craft.isGrounded + " crash " + Craft.crashed + " gear " + Craft.landingGearFactor + " brk " + Craft.brackingFactor); }

	[Theory]
	[InlineData (0)]
	[InlineData (1)]
	[InlineData (2)]
	public void Scratch (int mode) {
		Play.Start ("Chapter1", "DifficultyMode=" + mode, "LastLoadedChapter=1", "LastLoadedLevel=1");
		Play.Do ("wait 1");
		P (Application.loadedLevelName); St ();
		P ("calib " + GameManager.manager.calibrateScreen.activeSelf + " cp0 " + GameManager.manager.chapters[0].levelsData[0].checkPoints[0].checkPointEnabled);
		Play.Do ("click OnCalibrateDoneClick", "wait 0.5"); St ();
		Play.Do ("slider enginePowerSlider 1", "wait 10"); St ();
		Play.Do ("wait 5"); St ();
		Play.Do ("tilt 0 -0.5 -0.85", "wait 3"); St ();
		Play.Do ("tilt 0 0 -1", "wait 3"); St ();
		Play.Do ("tilt 0.01 0 -1", "wait 3"); St ();
		Play.Do ("tilt -0.01 0 -1", "wait 3"); St ();
		Play.Do ("show");
		foreach (var l in EngineHost.Logs) if (l.Contains ("xception")) P (l);
	}
}
