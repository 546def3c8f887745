using UnityEngine;

/// <summary>
/// The "Staging" bench in code: StagingManager first (so it switches off the aircraft it does not
/// try before they wake), then one aircraft build for each of its twelve TryAirplane choices
/// (index i flies chapter i + 1's build, so 1 and 6 are seaplanes), a runway whose top is where
/// StagingManager puts the aircraft (y 4.5 less the rest height), the sea and a camera.
/// </summary>
public static class StagingScene {

	public static void Build () {
		StagingManager staging = AircraftBuilder.Add<StagingManager> ("StagingManager", null, Vector3.zero);
		Camera camera = AircraftBuilder.Add<Camera> ("WorldCamera", null, new Vector3 (0, 8, -20));
		CameraControl cc = camera.gameObject.AddComponent<CameraControl> ();
		cc.thisTransform = camera.transform;
		cc.worldCamera = camera;
		cc.cameraLayer = 1 << 10;
		Wiring.Fill (cc);

		AircraftBuilder.layer = 10;
		AircraftBuilder.Box ("Runway", null, new Vector3 (0, 4.5f - AircraftBuilder.RestHeight - 0.5f, 0), new Vector3 (40, 1, 2000));
		AircraftBuilder.layer = 4;
		WaterBody water = AircraftBuilder.Add<WaterBody> ("WaterPlane", null, Vector3.zero);
		AircraftBuilder.layer = 0;
		water.waterPlane = water.transform;
		BoxCollider sea = water.gameObject.AddComponent<BoxCollider> ();
		sea.isTrigger = true;
		sea.center = new Vector3 (0, -10, 0);
		sea.size = new Vector3 (30000, 20, 30000);

		staging.Airplanes = new GameObject[12];
		for (int i = 0; i < staging.Airplanes.Length; i++) staging.Airplanes[i] = AircraftBuilder.Build (i + 1);
	}
}
