using UnityEngine;

/// <summary>
/// The one aircraft every chapter flies, built in code as a chapter scene holds it: a 1500 kg
/// high-wing twin (four engines from chapter 13 on) on a nose-wheel gear, centre of mass at the
/// root, +z forward, every part on layer 9. The water chapters (2 and 7) get a BouyancyPoint and
/// a hull tagged WaterCompatible. Its engines give 7000 of thrust in all; chapter 1's give 9000,
/// so that 55 % of it (level 4's limit) still passes 60 knots, and chapter 9 flies a jet: one
/// engine on the centre line, 50000 of thrust and a tenth of the speed drag, for level 2's 300
/// knots.
/// Indices the scripts use: cameras 0 chase, 1 cockpit, 2 wing, 3 overview; engines 0..1 (0..3,
/// only 0 in chapter 9);
/// levelEffects 0..5 (particle systems, effect 1 starts 200 behind and moves up in chapter 13
/// level 4); levelCriticalComponents 0 engine mount, 1 outer wing, 2 and 5 engine smoke, 3 and 6
/// the last two engines, 4 propeller, 7 and 8 the missile prefab (under a switched-off holder, so
/// its clones start live).
/// </summary>
public static class AircraftBuilder {

	// On a wheel at rest the root sits this far above the surface.
	public const float RestHeight = 1.9f;

	// The layer every new node gets.
	public static int layer;

	public static Transform Node (string name, Transform parent, Vector3 pos, Vector3 euler = default (Vector3)) {
		GameObject go = new GameObject (name);
		go.layer = layer;
		Transform t = go.transform;
		if (parent != null) t.parent = parent;
		t.localPosition = pos;
		t.localRotation = Quaternion.Euler (euler);
		return t;
	}

	public static T Add<T> (string name, Transform parent, Vector3 pos, Vector3 euler = default (Vector3)) where T : Component {
		return Node (name, parent, pos, euler).gameObject.AddComponent<T> ();
	}

	public static BoxCollider Box (string name, Transform parent, Vector3 pos, Vector3 size, string tag = "Untagged") {
		BoxCollider b = Add<BoxCollider> (name, parent, pos);
		b.size = size;
		b.tag = tag;
		return b;
	}

	// A piecewise-linear curve from (time, value) pairs.
	static AnimationCurve Linear (params float[] tv) {
		Keyframe[] k = new Keyframe[tv.Length / 2];
		for (int i = 0; i < k.Length; i++) {
			float sIn = i > 0 ? (tv[2 * i + 1] - tv[2 * i - 1]) / (tv[2 * i] - tv[2 * i - 2]) : 0f;
			float sOut = i < k.Length - 1 ? (tv[2 * i + 3] - tv[2 * i + 1]) / (tv[2 * i + 2] - tv[2 * i]) : 0f;
			k[i] = new Keyframe (tv[2 * i], tv[2 * i + 1], sIn, sOut);
		}
		return new AnimationCurve (k);
	}

	static Aerofoil Foil (string name, Transform parent, float camber) {
		Aerofoil f = Add<Aerofoil> (name, parent, Vector3.zero);
		// Lift rises about 0.09 a degree and stalls past 15 degrees; drag grows with the angle.
		f.CL = Linear (-180, 0, -90, 0, -20, -0.9f + camber, -15, -1.2f + camber, 0, camber, 15, 1.2f + camber, 20, 0.9f + camber, 90, 0, 180, 0);
		f.CD = Linear (-180, 0.1f, -90, 1.2f, -20, 0.2f, -10, 0.05f, 0, 0.03f, 10, 0.05f, 20, 0.2f, 90, 1.2f, 180, 0.1f);
		return f;
	}

	static PID Pid (Transform parent, string name, float kd) {
		PID p = Add<PID> (name, parent, Vector3.zero);
		p.name = name;
		p.Kd = kd;
		return p;
	}

	public static ParticleSystem Particles (string name, Transform parent, Vector3 pos, bool active = true) {
		ParticleSystem p = Add<ParticleSystem> (name, parent, pos);
		p.gameObject.SetActive (active);
		return p;
	}

	public static GameObject Build (int chapter) {
		bool water = chapter == 2 || chapter == 7;
		int engineCount = chapter == 9 ? 1 : chapter >= 13 ? 4 : 2;
		float thrust = chapter == 9 ? 50000f : chapter == 1 ? 9000f : 7000f;
		layer = 9;
		Transform t = Node ("Aircraft", null, Vector3.zero);
		GameObject root = t.gameObject;
		// Built switched off so every part is wired before the first Awake.
		root.SetActive (false);

		Rigidbody rb = root.AddComponent<Rigidbody> ();
		rb.mass = 1500f;
		rb.inertiaTensor = new Vector3 (1800f, 2700f, 1300f);
		AircraftController c = root.AddComponent<AircraftController> ();
		Aircraft aircraft = root.AddComponent<Aircraft> ();
		c.airCraft = aircraft;
		c.thisTransform = t;
		c.thisRigidbody = rb;
		c.difficultyMode = (DifficultyMode) PlayerPrefs.GetInt ("DifficultyMode");
		c.takingOffSpeedInKnts = 60f;
		if (chapter == 9) c.coefficientOfDrag = 0.000001f;
		c.isTerrainLanding = chapter == 6;
		c.cockpitStick = Node ("CockpitStick", t, new Vector3 (0, 0.3f, 2.2f));
		c.cockpitStickMaxAngle = 20f;

		// Their gains come from the controller's fields in its Awake.
		c.arcadeRollPID = Pid (t, "ArcadeRollPID", 0);
		c.arcadePitchPID = Pid (t, "ArcadePitchPID", 0);
		c.semiSimRollPID = Pid (t, "SemiSimRollPID", 0);
		c.semiSimPitchPID = Pid (t, "SemiSimPitchPID", 0);

		// Cameras: chase, cockpit, wing, and the overview used after a crash or a win.
		aircraft.AircraftCameras = new Transform[] {
			Node ("ChaseCamera", t, new Vector3 (0, 3f, -16f), new Vector3 (8, 0, 0)),
			Node ("CockpitCamera", t, new Vector3 (0, 0.6f, 2f)),
			Node ("WingCamera", t, new Vector3 (-7f, 1.5f, -2f), new Vector3 (10, 25, 0)),
			Node ("OverviewCamera", t, new Vector3 (14f, 6f, 14f), new Vector3 (18, 225, 0))
		};

		// Body: fuselage, high wing, tailplane and fin; the water chapters' hull may touch water.
		Box ("Fuselage", t, Vector3.zero, new Vector3 (1.4f, 1.4f, 8f), water ? "WaterCompatible" : "Untagged");
		Box ("LeftWingBox", t, new Vector3 (-2.6f, 1f, 0), new Vector3 (5f, 0.3f, 1.6f));
		Box ("RightWingBox", t, new Vector3 (2.6f, 1f, 0), new Vector3 (5f, 0.3f, 1.6f));
		Box ("TailplaneBox", t, new Vector3 (0, 1.2f, -4.4f), new Vector3 (3.6f, 0.2f, 1f));
		Box ("FinBox", t, new Vector3 (0, 1.8f, -4.4f), new Vector3 (0.2f, 1.6f, 1f));

		// Lifting surfaces: main wings 2 degrees up with 5 degrees of dihedral, flaps and ailerons
		// beside them (all cambered, at the centre of mass); tailplane, elevator, fin and rudder
		// (symmetric) behind.
		Aerofoil cambered = Foil ("CamberedAerofoil", t, 0.3f);
		Aerofoil symmetric = Foil ("SymmetricAerofoil", t, 0f);
		c.arcadeAeroFoil = cambered;
		Wing leftWing = Surface<Wing> (c, "LeftWing", new Vector3 (-2.6f, 1f, 0), new Vector3 (-2, 0, -5), cambered, 16f);
		Wing rightWing = Surface<Wing> (c, "RightWing", new Vector3 (2.6f, 1f, 0), new Vector3 (-2, 0, 5), cambered, 16f);
		c.aracadeReferenceWing = leftWing;
		ControlSurface leftFlap = Control (c, "LeftFlap", new Vector3 (-1.5f, 1f, 0), new Vector3 (-2, 0, 0), cambered, 3f, ControlSurface.ControlInput.Flaps, 30f, false);
		ControlSurface rightFlap = Control (c, "RightFlap", new Vector3 (1.5f, 1f, 0), new Vector3 (-2, 0, 0), cambered, 3f, ControlSurface.ControlInput.Flaps, 30f, false);
		ControlSurface leftAileron = Control (c, "LeftAileron", new Vector3 (-4.5f, 1f, 0), new Vector3 (-2, 0, 0), cambered, 2f, ControlSurface.ControlInput.Roll, 20f, false);
		ControlSurface rightAileron = Control (c, "RightAileron", new Vector3 (4.5f, 1f, 0), new Vector3 (-2, 0, 0), cambered, 2f, ControlSurface.ControlInput.Roll, 20f, true);
		ControlSurface elevator = Control (c, "Elevator", new Vector3 (0, 1.2f, -5f), Vector3.zero, symmetric, 2f, ControlSurface.ControlInput.Pitch, 20f, false);
		ControlSurface rudder = Control (c, "Rudder", new Vector3 (0, 1.8f, -5f), new Vector3 (0, 0, 90), symmetric, 1.5f, ControlSurface.ControlInput.Yaw, 25f, false);
		ControlSurface tailplane = Control (c, "Tailplane", new Vector3 (0, 1.2f, -4.4f), Vector3.zero, symmetric, 6f, ControlSurface.ControlInput.Pitch, 0f, false);
		ControlSurface fin = Control (c, "Fin", new Vector3 (0, 1.8f, -4.4f), new Vector3 (0, 0, 90), symmetric, 4f, ControlSurface.ControlInput.Yaw, 0f, false);
		c.controlSurfaces = new ControlSurface[] { leftFlap, rightFlap, leftAileron, rightAileron, elevator, rudder };
		c.tailFins = new ControlSurface[] { tailplane, fin };
		c.aircraftAttachments = new AircraftAttachment[] { leftWing, rightWing, leftFlap, rightFlap, leftAileron, rightAileron, elevator, rudder, tailplane, fin };

		// Engines sharing the thrust, pushing along +z beside the fuselage (chapter 9's one on its centre line).
		c.engines = new Engine[engineCount];
		for (int i = 0; i < engineCount; i++) {
			Engine e = Add<Engine> ("Engine" + i, t, new Vector3 (engineCount == 1 ? 0 : (i % 2 == 0 ? -1 : 1) * (2.2f + 1.8f * (i / 2)), 0.2f, 1.5f));
			e.aircraftController = c;
			e.aircraftRigidbody = rb;
			e.maxThrust = thrust / engineCount;
			e.rpmChangeSpeed = 1f;
			c.engines[i] = e;
		}
		c.hasJetExhaust = true;
		c.jetParticleSystems = new ParticleSystem[] {
			Particles ("JetExhaust0", c.engines[0].transform, new Vector3 (0, 0, -1)),
			Particles ("JetExhaust1", c.engines[Mathf.Min (1, engineCount - 1)].transform, new Vector3 (0, 0, -1))
		};

		// Gear: each wheel (WheelCollider, WheelBrake and a box tagged Wheel for hard touchdowns)
		// hangs under a strut; the strut's target is its retracted pose, the wheel then inside
		// the fuselage. Two doors open first; the nose door is the three-stage exception door.
		c.landingGearType = chapter >= 8 ? LandingGearType.ThreeStage : LandingGearType.TwoStage;
		Vector3[] struts = { new Vector3 (0, -0.6f, 2.5f), new Vector3 (-1.6f, -0.6f, -0.6f), new Vector3 (1.6f, -0.6f, -0.6f) };
		c.landingGearTransforms = new Transform[3];
		c.targetLandingGearTransforms = new Transform[3];
		c.airplaneWheels = new WheelCollider[3];
		for (int i = 0; i < 3; i++) {
			c.landingGearTransforms[i] = Node ("Gear" + i, t, struts[i]);
			c.targetLandingGearTransforms[i] = Node ("GearUp" + i, t, struts[i] + new Vector3 (0, 1.35f, 0));
			WheelCollider w = Add<WheelCollider> ("Wheel" + i, c.landingGearTransforms[i], new Vector3 (0, -0.7f, 0));
			w.radius = 0.4f;
			w.suspensionDistance = 0.3f;
			w.tag = "Wheel";
			BoxCollider wheelBox = w.gameObject.AddComponent<BoxCollider> ();
			wheelBox.size = new Vector3 (0.3f, 0.8f, 0.8f);
			WheelBrake brake = w.gameObject.AddComponent<WheelBrake> ();
			brake.aircraftController = c;
			brake.BrakeTorque = 800f;
			c.airplaneWheels[i] = w;
		}
		c.landingGearDoorTransforms = new Transform[] { Node ("LeftDoor", t, new Vector3 (-0.5f, -0.7f, -0.6f)), Node ("RightDoor", t, new Vector3 (0.5f, -0.7f, -0.6f)) };
		c.targetLandingGearDoorTransforms = new Transform[] { Node ("LeftDoorOpen", t, new Vector3 (-0.8f, -0.9f, -0.6f), new Vector3 (0, 0, -80)), Node ("RightDoorOpen", t, new Vector3 (0.8f, -0.9f, -0.6f), new Vector3 (0, 0, 80)) };
		c.exceptionLandingGearDoorTransforms = new Transform[] { Node ("NoseDoor", t, new Vector3 (0, -0.7f, 2.5f)) };
		c.targetExceptionLandingGearDoorTransforms = new Transform[] { Node ("NoseDoorOpen", t, new Vector3 (0.4f, -0.9f, 2.5f), new Vector3 (0, 0, 80)) };

		c.collisionExplosions = new ParticleSystem[] { Particles ("Explosion0", t, new Vector3 (0, 0, 2)), Particles ("Explosion1", t, new Vector3 (0, 1, -2)) };
		c.bodyMaterials = new Material[] { new Material () };
		c.transparentRenderers = new Renderer[] { Add<Renderer> ("Glass", t, new Vector3 (0, 0.6f, 2f)) };
		c.shadowsHolder = Node ("Shadows", t, Vector3.zero).gameObject;
		c.mainShadowTransform = Node ("MainShadow", c.shadowsHolder.transform, new Vector3 (0, -2, 0));
		c.mainShadowProjector = c.mainShadowTransform.gameObject.AddComponent<Projector> ();
		c.fighterJetTailHolders = new Transform[0];

		// Level effects (switched on by the level scripts) and the parts they damage.
		c.levelEffects = new GameObject[6];
		for (int i = 0; i < 6; i++) c.levelEffects[i] = Particles ("LevelEffect" + i, t, new Vector3 (0, 0, i == 1 ? -200f : 1f), false).gameObject;
		layer = 0;
		Transform prefabs = Node ("Prefabs", t, Vector3.zero);
		prefabs.gameObject.SetActive (false);
		GameObject missile = Missile (prefabs);
		layer = 9;
		c.levelCriticalComponents = new GameObject[] {
			Node ("EngineMount", t, new Vector3 (4f, 0.2f, 1.5f)).gameObject,
			Node ("OuterWing", t, new Vector3 (4.5f, 1f, 0)).gameObject,
			Particles ("EngineSmoke0", t, new Vector3 (4f, 0.2f, 0.5f)).gameObject,
			c.engines[Mathf.Max (0, engineCount - 2)].gameObject,
			Node ("Propeller", t, new Vector3 (4f, 0.2f, 2.5f)).gameObject,
			Particles ("EngineSmoke1", t, new Vector3 (-4f, 0.2f, 0.5f)).gameObject,
			c.engines[engineCount - 1].gameObject,
			missile, missile
		};

		if (water) c.bouyancyPoint = Floats (c);
		layer = 0;
		root.SetActive (true);
		return root;
	}

	static T Surface<T> (AircraftController c, string name, Vector3 pos, Vector3 euler, Aerofoil foil, float area) where T : Wing {
		T w = Add<T> (name, c.transform, pos, euler);
		w.aircraftController = c;
		w.aircraftRigidbody = c.thisRigidbody;
		w.aerofoil = foil;
		w.area = area;
		return w;
	}

	static ControlSurface Control (AircraftController c, string name, Vector3 pos, Vector3 euler, Aerofoil foil, float area, ControlSurface.ControlInput input, float maxAngle, bool reverse) {
		ControlSurface s = Surface<ControlSurface> (c, name, pos, euler, foil, area);
		s.controlInput = input;
		s.maxDeflectionAngle = maxAngle;
		s.reverse = reverse;
		return s;
	}

	// The homing missile prefab: a solid box that explodes on contact. Near the aircraft it is
	// slower than chapter 14's and turns slowly, so a climb or a turn as it comes in escapes it.
	static GameObject Missile (Transform parent) {
		MissileControl m = Add<MissileControl> ("Missile", parent, Vector3.zero);
		m.movSpeed = 50f;
		m.rotSpeed = 20f;
		m.thisTransform = m.transform;
		m.thisRigidbody = m.gameObject.AddComponent<Rigidbody> ();
		m.thisRigidbody.isKinematic = true;
		m.thisRigidbody.useGravity = false;
		BoxCollider box = m.gameObject.AddComponent<BoxCollider> ();
		box.size = new Vector3 (3f, 3f, 6f);
		m.thisCollider = box;
		m.thisRenderer = m.gameObject.AddComponent<Renderer> ();
		m.particleHolder = Node ("ParticleHolder", m.transform, new Vector3 (0, 0, -2)).gameObject;
		m.particles = new ParticleSystem[] { Particles ("Trail", m.particleHolder.transform, Vector3.zero), Particles ("Flame", m.particleHolder.transform, Vector3.zero) };
		m.explosionParticles = Particles ("Explosion", m.transform, Vector3.zero, false).gameObject;
		return m.gameObject;
	}

	// Buoyancy at the hull's centre (0.15 below the root, so a root at the water line floats in
	// gently), test points at the hull's ends and sides; it floats about 0.5 deep.
	static BouyancyPoint Floats (AircraftController c) {
		Transform t = c.transform;
		BouyancyPoint b = Add<BouyancyPoint> ("BouyancyPoint", t, Vector3.zero);
		b.aircraftController = c;
		b.aircraftTransform = t;
		b.aircraftRigidbody = c.thisRigidbody;
		b.bouyancyPointTransform = Node ("BouyancyCentre", t, new Vector3 (0, -0.15f, 0));
		b.bouyancyTestPoints = new Transform[] {
			Node ("TestFront", t, new Vector3 (0, -0.6f, 3.5f)), Node ("TestBack", t, new Vector3 (0, -0.6f, -3.5f)),
			Node ("TestLeft", t, new Vector3 (-0.7f, -0.4f, 0)), Node ("TestRight", t, new Vector3 (0.7f, -0.4f, 0))
		};
		b.baseBouyancyForce = 90000f;
		b.baseBouyancyTorque = 3000f;
		b.waterYawMaxTorque = 2000f;
		b.maxBouyancyDepth = 1.5f;
		b.bouyancyForcePID = Pid (b.transform, "BouyancyForcePID", 0.3f);
		b.bouyancyTorquePID = Pid (b.transform, "BouyancyTorquePID", 0.3f);
		b.yawPoint = Node ("YawPoint", t, new Vector3 (0, -0.6f, -3.5f));
		b.waterLevelParticles = new ParticleSystem[] { Particles ("Wake", t, new Vector3 (0, -0.6f, -3f)) };
		b.waterLevelParticlesTransform = new Transform[] { b.waterLevelParticles[0].transform };
		b.sprayParticles = new ParticleSystem[] { Particles ("SprayLeft", t, new Vector3 (-0.7f, -0.6f, 2f)), Particles ("SprayRight", t, new Vector3 (0.7f, -0.6f, 2f)) };
		b.sprayParticlesTransforms = new Transform[] { b.sprayParticles[0].transform, b.sprayParticles[1].transform };
		b.waterLevelParticleMaxEmitRate = 50;
		b.waterSprayParticleMaxEmitRate = 80;
		b.waterSplashSound = b.gameObject.AddComponent<AudioSource> ();
		return b;
	}
}
