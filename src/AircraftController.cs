/*
 * Flies one player aircraft on a Unity Rigidbody. Each frame, Update reads tilt or keyboard input,
 * works out speed, heading, altitude and ground contact, and shapes thrust, flaps, pitch, roll and
 * yaw for the selected difficulty mode. FixedUpdate turns those inputs into forces, torques and
 * direct velocity edits. Arcade mode flies the body with PID torques toward target bank and pitch
 * angles, semi-simulation passes the stick through PIDs that hold bank and nose angles, and true
 * simulation leaves flight to the part components. Every quarter second a snapshot goes into a
 * shared newest-first list that RewindData restores from, and collisions check impact speed
 * against mode-scaled limits to set off the one-time crash that ResetFlightParameters undoes.
 */
using UnityEngine;
using System.Collections.Generic;

public class AircraftController : MonoBehaviour {

    /// <summary>
    /// Awake reads this from PlayerPrefs unless the scene is named Game. Update applies the
    /// matching per-mode setup once, on its first run.
    /// </summary>
    public DifficultyMode difficultyMode;
    public Aircraft airCraft;

    public ControlSurface[] controlSurfaces;
    public Engine[] engines;
    public AircraftAttachment[] aircraftAttachments;
    public ControlSurface[] tailFins;
    /// <summary>
    /// Arcade lift and drag come from this aerofoil's CL and CD curves, sampled at the reference
    /// wing's angle of attack. Start also samples CL at arcadeModeLiftEvaluatingFactor to size
    /// totalPlaneSurfaceArea.
    /// </summary>
    public Aerofoil arcadeAeroFoil;
    public Wing aracadeReferenceWing;
    public Transform thisTransform;
    public Rigidbody thisRigidbody;
    public Material[] bodyMaterials;
    public Renderer[] transparentRenderers;

    /// <summary>
    /// Reference speed for most scaling. Auto flaps fade out between it and twice it, arcade
    /// control authority reaches full at it, and crash checks multiply it by pureSpeedCrashFactor.
    /// </summary>
    public float takingOffSpeedInKnts;

    public PID arcadeRollPID;
    public PID arcadePitchPID;
    public PID semiSimRollPID;
    public PID semiSimPitchPID;

    public Transform cockpitStick;
    public float cockpitStickMaxAngle;

    public LandingGearType landingGearType;
    public Transform[] landingGearTransforms;
    public Transform[] landingGearDoorTransforms;
    public Transform[] exceptionLandingGearDoorTransforms;
    /// <summary>
    /// UpdateLandingGear indexes each target array with the same index as its moving array, so each
    /// must be at least as long. A target gives the pose at factor 0.
    /// </summary>
    public Transform[] targetLandingGearTransforms;
    public Transform[] targetLandingGearDoorTransforms;
    public Transform[] targetExceptionLandingGearDoorTransforms;
    /// <summary>
    /// If any of these wheels is grounded, isGrounded is set, and LandingGearButtonClick refuses to
    /// move the gear.
    /// </summary>
    public WheelCollider[] airplaneWheels;
    /// <summary>
    /// Optional. When it is absent, isFloating stays false and the water rudder and water drag
    /// terms never apply.
    /// </summary>
    public BouyancyPoint bouyancyPoint;

    public ParticleSystem[] collisionExplosions;

    public bool hasJetExhaust;
    public ParticleSystem[] jetParticleSystems;

    public GameObject shadowsHolder;
    public Transform mainShadowTransform;
    public Projector mainShadowProjector;

    public bool hasTailWheel;
    public Transform tailCompensationTransform;

    /// <summary>
    /// Turns on the speed-dependent sideways wheel stiffness and the dirt-runway contact spherecast
    /// in Update.
    /// </summary>
    public bool isTerrainLanding;

    public bool isFighterJet;
    public Transform[] fighterJetTailHolders;
    public Transform fighterJetCanardHolder;

    public GameObject[] levelEffects;
    public GameObject[] levelCriticalComponents;

	// Airplane Controller script to handle basic aircraft mechanics and calculations
    public static AircraftController controller;
    /// <summary>
    /// Static, so it is shared by every controller instance. Start creates or empties it. Index 0
    /// is always the newest snapshot.
    /// </summary>
    public static List<FlightData> flightData;

    // Various float and vector fields to tweak aircraft behavior
	public Vector3 arcadeControlFactors = 0.03f * Vector3.one;
	/// <summary>
	/// The z and x components are the bank and pitch angles, in degrees, that full stick targets in
	/// arcade mode. With 45, full roll input asks for a 45 degree bank.
	/// </summary>
	public Vector3 arcadeMaxAngles = 45f * Vector3.one;
    /// <summary>
    /// Cap per world axis that ClampAngularVelocity applies after every arcade physics step.
    /// </summary>
    public Vector3 arcadeMaxAngularVelocity = 0.5f * Vector3.one;
    /// <summary>
    /// CL is sampled at this input in Start, and the result sets the lift the arcade wing area must
    /// produce at take-off speed.
    /// </summary>
    public float arcadeModeLiftEvaluatingFactor = 2.5f;
    /// <summary>
    /// Update clamps engineThrust each frame between engineThrustMinLimit (default 0) and this
    /// value. UpdatEngineThrustLimits replaces both limits.
    /// </summary>
    private float engineThrustMaxLimit = 1f;
    public float semiSimModeMultiplier = 1.5f;
    /// <summary>
    /// Amount of local yaw rate added per 0.02 s step at full yaw input in semi-simulation.
    /// semiSimMaxYawAngVelocity then caps the world y rate.
    /// </summary>
    public float semiSimYawControlFactor = 0.015f;
    public float semiSimMaxYawAngVelocity = 0.015f;
    /// <summary>
    /// Lets UpdateLandingGear skip transform writes on frames when landingGearFactor has not
    /// changed.
    /// </summary>
    private float previousLandingGearFactor = 1f;
    /// <summary>
    /// At one snapshot per 0.25 s and a cap of 400 entries, the rewind history covers about 100
    /// seconds.
    /// </summary>
    private float dataRecordingInterval = 0.25f;
    public float arcadeKpPIDValue = 5f;
    public float arcadeKdPIDValue = 0.25f;
    public float semiSimKpPIDValue = 1f;
    public float semiSimKdPIDValue = 0.25f;
    public float baseDrag = 0.02f;
    public float coefficientOfDrag = 0.00001f;
    /// <summary>
    /// Impact-speed limits along the contact normal. Landing gear ones apply to colliders tagged
    /// Wheel, structural ones to every other part. The first pair is used against layer 10 and the
    /// terrain pair against everything else.
    /// </summary>
    public float landingGearBreakSpeed = 20f;
    public float structuralBreakSpeed = 10f;
    public float terrainLandingGearBreakSpeed = 5f;
    public float terrainStructuralBreakSpeed = 2f;
    /// <summary>
    /// Any counted contact above this multiple of take-off speed crashes the aircraft whatever the
    /// impact speed. At 2.5 and 150 knots take-off, that is anything above 375 knots.
    /// </summary>
    public float pureSpeedCrashFactor = 2.5f;
    /// <summary>
    /// Base tilt sensitivities. Awake rescales both from the player's saved settings, and the
    /// keyboard path reuses them as multipliers.
    /// </summary>
    public float tiltRollSensitivity = 2.5f;
    public float tiltPitchSensitivity = 0.01f;
    public Vector3 cockpitRotationAxis = Vector3.forward;
    public float landingGearSpeed = 1f;
    /// <summary>
    /// Local pitch rate at which a fast fighter jet's pitch input is damped to zero. Input stays
    /// undamped up to half of it.
    /// </summary>
    public float pitchMaxAngVel = 0.35f;
    public float airbrakesDrag = 0.25f;
    public float maxPitchDiffAngle = 10f;
    public float tailMaxRotation = 25f;
    public float canardMaxRotation = 20f;

	// Boolean fields
	[HideInInspector]
    public bool takeUserInput;
    public bool printSpeed;

    // Flight parameters to reflect on HUD
    [HideInInspector]
    public float engineThrust;
    [HideInInspector]
    public float yawInput;
    [HideInInspector]
    public float pitchInput;
    [HideInInspector]
    public float rollInput;
    [HideInInspector]
    public float flapsInput;
    [HideInInspector]
    public float speedInMts;
    [HideInInspector]
    public float speedInKnts;
    [HideInInspector]
    public bool brakeInput;
    [HideInInspector]
    public bool changeCamera;
    [HideInInspector]
    public bool isGrounded;
    [HideInInspector]
    public bool isFloating;
    [HideInInspector]
    public bool isNearTerrain;
    [HideInInspector]
    public bool crashed;
    [HideInInspector]
    public bool isTouchDevice;

    /// <summary>
    /// 1 puts gear and doors at the poses recorded in Awake and 0 at the target transforms. Update
    /// moves it toward landingGearFactorTarget at landingGearSpeed per second, so with the default
    /// speed a full swing takes one second.
    /// </summary>
    [HideInInspector]
    public float landingGearFactor = 1f;
    /// <summary>
    /// Holds 0 or 1 while LandingGearButtonClick flips it. An instant UpdateLandingGear sets it to
    /// the rounded gear value.
    /// </summary>
    [HideInInspector]
    public float landingGearFactorTarget = 1f;
    /// <summary>
    /// Root transform of what the wheels or a dirt runway stand on. It is cleared while crashed and
    /// for one second after a rewind.
    /// </summary>
    [HideInInspector]
    public Transform contactSurface;
    [HideInInspector]
    public Transform waterContactSurface;
    [HideInInspector]
    public float altitudeInFts;
	[HideInInspector]
	public float headingInDegrees;
    [HideInInspector]
    public float bankAngle;
    [HideInInspector]
    public float noseAngle;
    [HideInInspector]
    public float crashTime;
    [HideInInspector]
    public float rawPitchInput;
    [HideInInspector]
    public float rawRollInput;
    /// <summary>
    /// Eases toward 1 while brakeInput is set and toward 0 otherwise, three times as fast as the
    /// gear moves.
    /// </summary>
    [HideInInspector]
    public float brackingFactor;


    // Private variables for internal calculations
    private int rewindSteps = 40;
	/// <summary>
	/// A loop counter shared by most methods here. A loop over i must not call another method that
	/// also loops with it. OnCollisionEnter declares its own.
	/// </summary>
	private int i;
    private bool isCalibrated;
    /// <summary>
    /// Device acceleration captured by Calibration as the neutral hold. Touch pitch is measured as
    /// the angle away from it.
    /// </summary>
    private Vector3 calibrationAcceleration;
    private Quaternion calibrationAccRotation;
    private Quaternion calibrationGyroRotation;
    private bool calibrateAfterLoad;
	private bool gotFirstValue;
	private float pitchAngle;
	private float rollAngle;
	private float yawAngle;
    /// <summary>
    /// Keyboard thrust rate in units per second: +1 while Space was last pressed, -1 for
    /// LeftControl, 0 after either is released.
    /// </summary>
    private float engineThrustInputFactor;
    private float engineThrustMinLimit;
	private float prevRollEulerAngle;
	private float prevPitchEulerAngle;
    private Vector3[] landingGearStartPos;
    private Quaternion[] landingGearStartRot;
    private Vector3[] landingDoorStartPos;
    private Quaternion[] landingDoorStartRot;
    private Vector3[] exceptionLandingDoorStartPos;
    private Quaternion[] exceptionLandingDoorStartRot;
    private bool updateDifficultyFlag;
    /// <summary>
    /// Masks built by shifting 1 by a layer index. This one selects layers 4, 8 and 10, and the
    /// next two select layers 11 and 12.
    /// </summary>
    private LayerMask terrainLayer = (1 << 4) | (1 << 8) | (1 << 10);
    private LayerMask seaPortLayer = 1 << 11;
    private LayerMask dirtRunwayLayer = 1 << 12;
    /// <summary>
    /// Wing area that makes arcade lift equal weight at take-off speed. It is computed in Start and
    /// used for both lift and drag in FixedUpdate.
    /// </summary>
    private double totalPlaneSurfaceArea;
    /// <summary>
    /// Smallest principal inertia of the body. Arcade mode sets all three axes to it so the same
    /// torque turns every axis equally, and it scales the arcade PID torques.
    /// </summary>
    private float tensorBaseValue;
    private float liftForceToWeightRatio;
    /// <summary>
    /// Copy of pitchInput taken in Update before the semi-simulation PID can replace it. Arcade
    /// pitch torque uses this copy.
    /// </summary>
    private float antiStallPitchInput;
    private float lastFlightDataRecordedTime;
    /// <summary>
    /// Per-system base values cached in Start. UpdateJetExhaustParticles always scales from these,
    /// so scaling never compounds across frames.
    /// </summary>
    private float[] jetExhaustStartSpeeds;
    private float[] jetExhaustemmisionRates;
    /// <summary>
    /// Projector size and aspect at spawn. The shadow is reshaped from these by aircraft attitude.
    /// </summary>
    private float baseShadowSize;
    private float baseShadowAspectRatio;
    private float previousSpeedInKnts;
    /// <summary>
    /// Update uses this to ignore surface contacts for one second after a rewind.
    /// </summary>
    private float lastRewindTime;
    /// <summary>
    /// Holds the engines array reference from Awake so ResetEngines can put it back.
    /// </summary>
    private Engine[] startEngines;

    /// <summary>
    /// One rewind snapshot, with enough body and control state for RewindData to resume flight from
    /// it.
    /// </summary>
    public struct FlightData
    {
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float engineThrust;
        public float flapsValue;
        public bool isBraking;
        public float landingGearFactor;
    }

	/// <summary>
	/// Caches the rest poses of gear and doors, configures the PIDs, sensitivities and difficulty,
	/// and puts the aircraft into its running, uncrashed state. It also sets the one-time flags
	/// that Start and Update consume.
	/// </summary>
	void Awake () {
        // Only an active instance registers as the static controller, so an inactive duplicate in
        // the scene cannot take over.
        if (this.gameObject.activeInHierarchy) controller = this;
        calibrateAfterLoad = true;
        updateDifficultyFlag = true;

        // These local poses are the factor-1 ends of the gear lerps. Null slots keep default
        // values and are skipped by the same null check in UpdateLandingGear.
        landingGearStartPos = new Vector3[landingGearTransforms.Length];
        landingGearStartRot = new Quaternion[landingGearTransforms.Length];
        for (i = 0 ; i < landingGearTransforms.Length ; i++)
        {
            if (landingGearTransforms[i] != null)
            {
                landingGearStartPos[i] = landingGearTransforms[i].localPosition;
                landingGearStartRot[i] = landingGearTransforms[i].localRotation;
            }
        }

        landingDoorStartPos = new Vector3[landingGearDoorTransforms.Length];
        landingDoorStartRot = new Quaternion[landingGearDoorTransforms.Length];
        for (i = 0 ; i < landingGearDoorTransforms.Length ; i++)
        {
            if (landingGearDoorTransforms[i] != null)
            {
                landingDoorStartPos[i] = landingGearDoorTransforms[i].localPosition;
                landingDoorStartRot[i] = landingGearDoorTransforms[i].localRotation;
            }
        }

        exceptionLandingDoorStartPos = new Vector3[exceptionLandingGearDoorTransforms.Length];
        exceptionLandingDoorStartRot = new Quaternion[exceptionLandingGearDoorTransforms.Length];
        for (i = 0 ; i < exceptionLandingGearDoorTransforms.Length ; i++)
        {
            if (exceptionLandingGearDoorTransforms[i] != null)
            {
                exceptionLandingDoorStartPos[i] = exceptionLandingGearDoorTransforms[i].localPosition;
                exceptionLandingDoorStartRot[i] = exceptionLandingGearDoorTransforms[i].localRotation;
            }
        }

        // Gains come from the inspector floats. PID state is otherwise left as assigned.
        arcadeRollPID.Kp = arcadeKpPIDValue;
        arcadePitchPID.Kp = arcadeKpPIDValue;
        arcadeRollPID.Kd = arcadeKdPIDValue;
        arcadePitchPID.Kd = arcadeKdPIDValue;

        semiSimRollPID.Kp = semiSimKpPIDValue;
        semiSimPitchPID.Kp = semiSimKpPIDValue;
        semiSimRollPID.Kd = semiSimKdPIDValue;
        semiSimPitchPID.Kd = semiSimKdPIDValue;

        // Read before the possible Destroy below, so the projector must be assigned even when
        // shadows are turned off.
        baseShadowSize = mainShadowProjector.orthographicSize;
        baseShadowAspectRatio = mainShadowProjector.aspectRatio;

        // Saved settings run 0 to 10 and map linearly from half to one and a half times the base.
        // Setting 5 with base 2.5 gives 2.5, and a missing key reads 0, which halves it.
        tiltPitchSensitivity = Mathf.Lerp(tiltPitchSensitivity * 0.5f , tiltPitchSensitivity * 1.5f , PlayerPrefs.GetInt("PitchSensitivity") / 10f);
        tiltRollSensitivity = Mathf.Lerp(tiltRollSensitivity * 0.5f , tiltRollSensitivity * 1.5f , PlayerPrefs.GetInt("RollSensitivity") / 10f);

        // In the Game scene the inspector value is kept. Elsewhere 0, 1 and 2 select the three
        // modes, and any other value leaves the inspector value.
        if (Application.loadedLevelName != "Game")
        {
            int difficultyModeInt = PlayerPrefs.GetInt("DifficultyMode");
            if (difficultyModeInt == 0) difficultyMode = DifficultyMode.Arcade;
            else if (difficultyModeInt == 1) difficultyMode = DifficultyMode.SemiSimulation;
            else if (difficultyModeInt == 2) difficultyMode = DifficultyMode.TrueSimulation;
        }

        // Zeroes velocities and restores engines, wheels, materials and effects, the same routine
        // RewindData uses after a crash.
        ResetFlightParameters();

        // Destroy takes effect at the end of the frame. Update and the crash code null-check
        // shadowsHolder and mainShadowProjector afterwards.
        if (PlayerPrefs.GetInt("Shadows") == 0) Destroy(shadowsHolder);

        // The same array reference is kept, so ResetEngines restores the assignment made here.
        startEngines = engines;

        takeUserInput = true;
    }

    /// <summary>
    /// Update applies the new limits on its next input pass, clamping engineThrust between them
    /// each frame.
    /// </summary>
    public void UpdatEngineThrustLimits (float newMinLimit , float newMaxLimit)
    {
        engineThrustMinLimit = newMinLimit;
        engineThrustMaxLimit = newMaxLimit;
    }

	// Use this for initialization
	void Start () {

        // Forced on here, so the keyboard branch in Update only runs if other code clears this
        // flag.
        isTouchDevice = true;
        if (SystemInfo.supportsGyroscope) Input.gyro.enabled = true;

        // The list is static and may survive from an earlier scene, so it is emptied rather than
        // recreated.
        if (flightData == null) flightData = new List<FlightData>();
        else flightData.Clear();

        // Knots to metres per second.
        float targetSpeed = takingOffSpeedInKnts * 0.514444f;
        // Solves weight = CL * 0.5 * 1.29 * v squared * area for area. FixedUpdate's arcade lift
        // uses 0.645 = 0.5 * 1.29, so at take-off speed, with the wing's angle of attack giving
        // the same CL and thrust at 2/3 (liftFactor 1), lift exactly equals weight.
        totalPlaneSurfaceArea = thisRigidbody.mass * Mathf.Abs(Physics.gravity.y) / (arcadeAeroFoil.CL.Evaluate(arcadeModeLiftEvaluatingFactor) * 0.5 * 1.29 * targetSpeed * targetSpeed);

        // The yaw slider's midpoint 0.5 maps to zero yaw through the *2 - 1 in Update.
        if (GameManager.manager) {
            GameManager.manager.enginePowerSlider.SetValueInstant (0f);
            GameManager.manager.flapsSlider.SetValueInstant (0f);
            GameManager.manager.yawSlider.SetValueInstant (0.5f);
        }

        // Base values must be cached before UpdateJetExhaustParticles runs below, because that
        // method reads these arrays whenever hasJetExhaust is set.
        if (hasJetExhaust)
        {
            jetExhaustStartSpeeds = new float[jetParticleSystems.Length];
            jetExhaustemmisionRates = new float[jetParticleSystems.Length];
            for (i = 0 ; i < jetParticleSystems.Length ; i++)
            {
                jetExhaustStartSpeeds[i] = jetParticleSystems[i].startSpeed;
                jetExhaustemmisionRates[i] = jetParticleSystems[i].emissionRate;
            }
        }

        UpdateJetExhaustParticles();

        // The flag is set in Awake, so the first Start takes the current device tilt as neutral.
        if (calibrateAfterLoad)
        {
            calibrateAfterLoad = false;
            Calibration();
        }
	}

	/// <summary>
	/// Per frame: derive flight data, detect contacts, apply the one-time difficulty setup and
	/// drag, then read and shape input that FixedUpdate and the control parts consume.
	/// </summary>
	void Update () {

		// Speed must be fresh before the drag, flaps, friction and PID gates below read it.
		CalculateSpeed ();
        CalculateFlightParameters();

        if (printSpeed) print (speedInKnts);

        isFloating = false;
        if (bouyancyPoint) isFloating = bouyancyPoint.touchingWater;

        isGrounded = false;
        contactSurface = null;

        // isGrounded becomes true if any wheel touches. contactSurface keeps the shared root of
        // the grounded wheels and is dropped when two roots differ. Because the else branch clears
        // it for any wheel not grounded, it stays set only when the last wheel is grounded.
        bool sameParent = true;
        for (i = 0 ; i < airplaneWheels.Length ; i++)
        {
            isGrounded = isGrounded || airplaneWheels[i].isGrounded;
            WheelHit wheelHit;
            airplaneWheels[i].GetGroundHit(out wheelHit);
            if (isGrounded && sameParent && airplaneWheels[i].isGrounded)
            {
                if (contactSurface == null) contactSurface = wheelHit.collider.transform.root;
                else if (contactSurface != wheelHit.collider.transform.root)
                {
                    sameParent = false;
                    contactSurface = null;
                }
                // Sideways stiffness fades from 40000 at standstill to 8000 at 10 knots. At 5
                // knots it is 24000, so the aircraft resists sliding sideways while taxiing slowly
                // on rough ground.
                if (isTerrainLanding)
                {
                    WheelFrictionCurve fFriction = new WheelFrictionCurve();
                    fFriction.asymptoteSlip = airplaneWheels[i].sidewaysFriction.asymptoteSlip;
                    fFriction.asymptoteValue = airplaneWheels[i].sidewaysFriction.asymptoteValue;
                    fFriction.extremumSlip = airplaneWheels[i].sidewaysFriction.extremumSlip;
                    fFriction.extremumValue = airplaneWheels[i].sidewaysFriction.extremumValue;
                    fFriction.stiffness = airplaneWheels[i].sidewaysFriction.stiffness;
                    if (airplaneWheels[i].isGrounded) fFriction.stiffness = Mathf.Lerp(40000f , 8000f , Mathf.InverseLerp(0f , 10f , speedInKnts));
                    else fFriction.stiffness = 8000f;
                    airplaneWheels[i].sidewaysFriction = fFriction;
                }
            }
            else contactSurface = null;
        }

        // Looks for a seaport object within about 5 m above or below the buoyancy point while
        // floating.
        waterContactSurface = null;
        RaycastHit seaPortHit;
        if (bouyancyPoint && isFloating && Physics.SphereCast(bouyancyPoint.bouyancyPointTransform.position + Vector3.up * 5f , 1f , -Vector3.up , out seaPortHit , 10f , seaPortLayer.value)) waterContactSurface = seaPortHit.collider.transform.root;

        RaycastHit dirtTerrainHit;
        // A dirt runway found up to about 10 m below the aircraft replaces whatever the wheel loop
        // chose.
        if (isTerrainLanding && Physics.SphereCast(thisTransform.position + Vector3.up * 10f , 1f , -Vector3.up , out dirtTerrainHit , 20f , dirtRunwayLayer.value)) contactSurface = dirtTerrainHit.collider.transform.root;

        isNearTerrain = false;
        // True when any of the terrain layers lies less than about 5 m below the aircraft origin.
        // This blocks gear retraction.
        if (Physics.Raycast(thisTransform.position + Vector3.up * 5f , -Vector3.up , 10f , terrainLayer.value)) isNearTerrain = true;

        RaycastHit altitudeHit;
        // When the ray hits, this height above ground replaces the world-height value that
        // CalculateFlightParameters wrote this frame. The extra metre the ray starts above the
        // aircraft is subtracted first.
        if (Physics.Raycast(thisTransform.position + Vector3.up * 1f , -Vector3.up , out altitudeHit , Mathf.Infinity , terrainLayer.value))
        {
            altitudeInFts = (altitudeHit.distance - 1f) * 32f / 9.8f;
            altitudeInFts = Mathf.Clamp(altitudeInFts , 0f , 100000f);
        }

        // The shadow keeps only the aircraft's heading and shrinks as the body pitches or rolls.
        // Pitching 30 degrees gives 1 - 30/180, about 0.83 of the base size, and a 90 degree roll
        // halves the aspect ratio.
        if ((null != shadowsHolder) && shadowsHolder.activeInHierarchy)
        {
            mainShadowTransform.rotation = Quaternion.Euler(0f  , thisTransform.eulerAngles.y , 0f);

            float rightAngle = 1f - Vector3.Angle(mainShadowTransform.rotation * Vector3.right , thisTransform.right) / 180f;
            float forwardAngle = 1f - Vector3.Angle(mainShadowTransform.rotation * Vector3.forward , thisTransform.forward) / 180f;
            mainShadowProjector.orthographicSize = baseShadowSize * forwardAngle;
            mainShadowProjector.aspectRatio = baseShadowAspectRatio * rightAngle;
        }

        // The flag is set only in Awake, so the multipliers below are applied once per component
        // lifetime.
        if (updateDifficultyFlag)
        {
            updateDifficultyFlag = false;
            if (difficultyMode == DifficultyMode.Arcade)
            {
                // Arcade lets FixedUpdate supply lift and torques directly, so attachments and
                // engines stop adding their own forces. A uniform inertia tensor makes every axis
                // respond equally. The terrain break speeds are not scaled in any mode.
                for (i = 0 ; i < aircraftAttachments.Length ; i++) aircraftAttachments[i].SetContributeForce(false);
                for (i = 0 ; i < engines.Length ; i++) engines[i].SetContributeForce(false);
                Vector3 originalTensor = thisRigidbody.inertiaTensor;
                tensorBaseValue = Mathf.Min(originalTensor.x , originalTensor.y , originalTensor.z);
                thisRigidbody.inertiaTensor = tensorBaseValue * Vector3.one;
                landingGearBreakSpeed *= 1.5f;
                structuralBreakSpeed *= 1.5f;
                pureSpeedCrashFactor *= 1.15f;
            }
            // Semi-simulation strengthens the control surfaces and removes tail-fin forces.
            // Fighter jet fins also ignore input, since their visuals are posed in Update.
            if (difficultyMode == DifficultyMode.SemiSimulation)
            {
                for (i = 0 ; i < controlSurfaces.Length ; i++) controlSurfaces[i].semiSimModeMultiplier = semiSimModeMultiplier;
                for (i = 0 ; i < tailFins.Length ; i++)
                {
                    tailFins[i].SetContributeForce(false);
                    if (isFighterJet) tailFins[i].SetDisregardInput(true);
                }
            }
            // True simulation halves both impact limits and lowers the pure-speed crash limit.
            if (difficultyMode == DifficultyMode.TrueSimulation)
            {
                landingGearBreakSpeed *= 0.5f;
                structuralBreakSpeed *= 0.5f;
                pureSpeedCrashFactor *= 0.85f;
            }
        }

        // Drag is the sum of a gear term (0.02 at gear factor 1, never below half of it), a
        // speed-squared term (0.1 at 100 m/s), water braking, water sideslip (up to +2 when moving
        // backwards, +1 at 90 degrees) and fighter airbrakes in the air.
        thisRigidbody.drag = (baseDrag * Mathf.Clamp(landingGearFactor , 0.5f , 1f) + coefficientOfDrag * thisRigidbody.velocity.sqrMagnitude + ((isFloating && brakeInput) ? 0.15f : 0f) + (isFloating ? 2f * Vector3.Angle(thisTransform.forward , thisRigidbody.velocity) / 180f : 0f) + ((isFighterJet && brakeInput && !isGrounded) ? airbrakesDrag : 0f));

        // Input is also read while the calibration panel is almost fully visible, so the player
        // can tilt the device to test it.
        if (takeUserInput || (GameManager.manager != null && GameManager.manager.calibrateScreenPanel.alpha > 0.95f))
        {
            if (GameManager.manager != null)
            {
                GameManager.manager.enginePowerSlider.sliderEnabled = true;
                GameManager.manager.yawSlider.sliderEnabled = true;
                GameManager.manager.flapsSlider.sliderEnabled = true;
            }

            if (isTouchDevice)
            {
                if (gotFirstValue)
                {
                    // Both vectors are projected onto the device's plane normal to x, so only
                    // fore-aft tilt counts. The cross-product test gives the signed pitch angle
                    // from the calibrated hold.
                    Vector3 axisCorrectedAcceleration = Vector3.ProjectOnPlane(Input.acceleration , Vector3.right);
                    Vector3 calibratedAcceleration = Vector3.ProjectOnPlane(calibrationAcceleration , Vector3.right);

                    pitchAngle = Vector3.Angle(calibratedAcceleration , axisCorrectedAcceleration);
                    if (Vector3.Dot (Vector3.Cross (calibratedAcceleration , axisCorrectedAcceleration) , Vector3.right) < 0) pitchAngle = -pitchAngle;
                }

                // Roll comes from raw sideways acceleration. With sensitivity 2.5, an x value of
                // 0.008 already reaches full input, and anything beyond is clamped to 1.
                rollInput = Input.acceleration.x * tiltRollSensitivity * 50f;
                pitchInput = TreatEulerAngle (pitchAngle) * tiltPitchSensitivity;
                rollInput = Mathf.Clamp (rollInput , -1f , 1f);
                pitchInput = Mathf.Clamp (pitchInput , -1f , 1f);

                if (GameManager.manager)
                {
                    engineThrust = GameManager.manager.enginePowerSlider.GetValue ();
                    flapsInput = GameManager.manager.flapsSlider.GetValue ();
                    // Slider 0 to 1 becomes yaw -1 to 1.
                    yawInput = GameManager.manager.yawSlider.GetValue () * 2f - 1f;
                }
            }
            else
            {
                // Thrust ramps at one unit per second while a key is held, so idle to full takes
                // one second.
                if (Input.GetKeyDown (KeyCode.Space)) engineThrustInputFactor = 1f;
                else if (Input.GetKeyDown (KeyCode.LeftControl)) engineThrustInputFactor = -1f;
                else if (Input.GetKeyUp (KeyCode.LeftControl) || Input.GetKeyUp (KeyCode.Space))  engineThrustInputFactor = 0f;
                
                engineThrust = Mathf.Clamp01 (engineThrust + engineThrustInputFactor * Time.deltaTime);
                yawInput = Input.GetAxis ("Yaw");

                // Dividing by 0.04 makes the keyboard gain track the saved sensitivity. A pitch
                // sensitivity of 0.01 gives axis * 0.25. Unlike the touch branch, these values are
                // not clamped here.
                pitchInput = Input.GetAxis ("Pitch") * tiltPitchSensitivity / 0.04f;
                rollInput = Input.GetAxis ("Roll") * tiltRollSensitivity / 0.04f;
                flapsInput = Mathf.Clamp01 (Input.GetAxis ("Flaps"));

                if (Input.GetKeyUp (KeyCode.B)) {BrakeButtonClick();}
                if (Input.GetKeyUp (KeyCode.G)) {LandingGearButtonClick();}
            }
            // HUD copies taken before arcade yaw coupling, fighter damping and the semi-simulation
            // PID change the inputs.
            rawRollInput = rollInput;
            rawPitchInput = pitchInput;
            if (difficultyMode == DifficultyMode.Arcade)
            {
                // In arcade mode rolling also yaws, so the aircraft turns with the bank.
                yawInput = rollInput;
            }
            landingGearFactor = Mathf.MoveTowards (landingGearFactor , landingGearFactorTarget , Time.deltaTime * landingGearSpeed);
            brackingFactor = Mathf.MoveTowards (brackingFactor , brakeInput ? 1f : 0f , Time.deltaTime * landingGearSpeed * 3f);

            // Arcade and semi-simulation set flaps automatically: full at or below take-off speed,
            // none at twice it. With take-off at 100 knots, flying at 150 knots gives flaps 0.5.
            if (difficultyMode == DifficultyMode.Arcade || difficultyMode == DifficultyMode.SemiSimulation) flapsInput = Mathf.InverseLerp (takingOffSpeedInKnts * 2f , takingOffSpeedInKnts , speedInKnts);

            engineThrust = Mathf.Clamp (engineThrust , engineThrustMinLimit , engineThrustMaxLimit);

            // Non-instant, so poses are rewritten only on frames where the gear factor moved.
            UpdateLandingGear (false , landingGearFactor);

            if (cockpitStick)
            {
                cockpitStick.localRotation = Quaternion.RotateTowards (cockpitStick.localRotation , Quaternion.Euler (cockpitRotationAxis * rollInput * cockpitStickMaxAngle) , Time.deltaTime * 100f);
            }

            // For one second after a rewind, contacts are dropped so the aircraft is not treated
            // as resting on a surface it has just jumped away from.
            if (Time.time < lastRewindTime + 1f)
            {
                contactSurface = null;
                waterContactSurface = null;
            }

            if (crashed)
            {
                engineThrust = 0f;
                yawInput = 0f;
                pitchInput = 0f;
                rollInput = 0f;
                contactSurface = null;
                waterContactSurface = null;
            }

            // Above take-off speed, a fighter jet skips the semi-simulation pitch PID and flies on
            // the damped direct pitch input.
            bool vtolcontrolPossible = false;
            if (isFighterJet && difficultyMode != DifficultyMode.Arcade)
            {
                if (speedInKnts > takingOffSpeedInKnts)
                {
                    // Damping authority grows from 0 at take-off speed to 1 at twice it. With
                    // pitchMaxAngVel 0.35, input is untouched while the scaled local pitch rate is
                    // at most 0.175 and is cut to zero at 0.35.
                    float quickControlMultiplier = Mathf.InverseLerp(takingOffSpeedInKnts * 1f , takingOffSpeedInKnts * 2f , speedInKnts);
                    Vector3 localAngularVelocity = thisTransform.InverseTransformDirection(thisRigidbody.angularVelocity);
                    pitchInput *= Mathf.InverseLerp(pitchMaxAngVel , pitchMaxAngVel * 0.5f , Mathf.Abs(localAngularVelocity.x) * quickControlMultiplier);
                    vtolcontrolPossible = true;
                }
                for (i = 0 ; i < fighterJetTailHolders.Length ; i++)
                {
                    // Tail holders deflect opposite to the canard. Full pitch input gives -25 and
                    // +20 degrees with the defaults.
                    if (fighterJetTailHolders[i] != null) fighterJetTailHolders[i].localRotation = Quaternion.Euler(-pitchInput * tailMaxRotation , 0f , 0f);
                }
                if (fighterJetCanardHolder != null)
                {
                    fighterJetCanardHolder.localRotation = Quaternion.Euler(pitchInput * canardMaxRotation , 0f , 0f);
                }
            }

            // The PIDs below run once per frame but are given the fixed physics step as their time
            // delta.
            float fixedUpdateSmoothDeltaTime = Time.fixedDeltaTime;

            antiStallPitchInput = pitchInput;

            // Only when upright and above 20 knots does the stick command an attitude rather than
            // a rate. Upside down or slow, the raw input passes straight to the surfaces.
            if (difficultyMode == DifficultyMode.SemiSimulation)
            {
                if (thisTransform.up.y > 0f && speedInKnts > 20f)
                {
                    if (!vtolcontrolPossible)
                    {
                        Vector3 refForward = Vector3.ProjectOnPlane(thisTransform.forward , Vector3.up);
                        // Signed nose angle above the horizon, positive or negative according to
                        // the right vector.
                        float refPitch = GetAngleBetween(refForward , thisTransform.forward , thisTransform.right);
                        float targetPitch = pitchInput * 90f;
                        float pitchError = targetPitch - refPitch;
                        // Full stick asks for 90 degrees. Input 0.5 targets 45 degrees, so with
                        // the nose at 10 degrees the PID sees (45 - 10) / 90, about 0.39.
                        pitchInput = semiSimPitchPID.GetOutput(pitchError / 90f , fixedUpdateSmoothDeltaTime);
                    }
                    Vector3 refRight = Vector3.ProjectOnPlane(thisTransform.right , Vector3.up);
                    float refRoll = -GetAngleBetween(refRight , thisTransform.right , thisTransform.forward);
                    float targetRoll = rollInput * 90f;
                    float rollError = targetRoll - refRoll;
                    rollInput = semiSimRollPID.GetOutput(rollError / 90f , fixedUpdateSmoothDeltaTime);
                }
            }

            // Snapshots stop while crashed and while time is slowed or paused, so a rewind never
            // lands in a crash or a slow-motion stretch.
            if (!crashed && Time.time > lastFlightDataRecordedTime + dataRecordingInterval && Time.timeScale > 0.99f)
            {
                lastFlightDataRecordedTime = Time.time;
                FlightData dat = new FlightData();
                dat.position = thisTransform.position;
                dat.rotation = thisTransform.rotation;
                dat.velocity = thisRigidbody.velocity;
                dat.angularVelocity = thisRigidbody.angularVelocity;
                dat.engineThrust = engineThrust;
                dat.flapsValue = flapsInput;
                dat.isBraking = brakeInput;
                dat.landingGearFactor = landingGearFactor;
                // The newest entry goes in at index 0. Removing index 400 keeps the list at 400
                // entries.
                flightData.Insert(0 , dat);
                if (flightData.Count > 400) flightData.RemoveAt(400);
            }

            // On the ground without brakes, the tail transform tilts by up to -12 degrees at full
            // thrust, turning at 5 degrees per second.
            if (hasTailWheel) tailCompensationTransform.localRotation = Quaternion.RotateTowards(tailCompensationTransform.localRotation , (isGrounded && !brakeInput) ? Quaternion.Euler(-12f * engineThrust , 0f , 0f) : Quaternion.identity , Time.deltaTime * 5f);
        }
        else {
            // Without input control the stick is centred, but thrust, yaw and flaps keep their
            // last values.
            rollInput = 0f;
            pitchInput = 0f;
            if (GameManager.manager != null)
            {
                GameManager.manager.enginePowerSlider.sliderEnabled = false;
                GameManager.manager.yawSlider.sliderEnabled = false;
                GameManager.manager.flapsSlider.sliderEnabled = false;
            }
        }

        UpdateJetExhaustParticles();
	}

    /// <summary>
    /// Applies the forces for the current mode. Arcade flight and semi-simulation yaw write
    /// velocity and angular velocity directly, and the water rudder acts through the buoyancy
    /// point.
    /// </summary>
    void FixedUpdate()
    {
        CalculateSpeed();
        // Only the speed along the nose counts for arcade lift, drag and the speed-scaled factors,
        // so sideslip adds no lift.
        Vector3 localVelocity = Vector3.Project(thisRigidbody.velocity , thisTransform.forward);
        float localForwardSpeedInKnts = localVelocity.magnitude * 1.94385f;

        // Plane physics calculations
        if (difficultyMode == DifficultyMode.Arcade && !crashed)
        {
            float fixedUpdateTime = Time.fixedDeltaTime;
            // Control authority rises from 0 at rest to 1 at take-off speed.
            float arcadeFactor = Mathf.InverseLerp (0f , takingOffSpeedInKnts , localForwardSpeedInKnts);

            // In arcade mode engines no longer push through their own components, so their thrust
            // vectors are applied here.
            for (i = 0 ; i < engines.Length ; i++)
            {
                thisRigidbody.AddForce(engines[i].Thrust, ForceMode.Force);
            }

            // Thrust adds lift: 0.5 at idle, 1 at two thirds thrust, 1.25 at full.
            float liftFactor = 0.5f + engineThrust * 0.75f;
            float arcadeLift = (0.645f * (float)totalPlaneSurfaceArea * localVelocity.sqrMagnitude * liftFactor * arcadeAeroFoil.CL.Evaluate(aracadeReferenceWing.AngleOfAttack));
            if (arcadeLift > 1e-2f) thisRigidbody.AddForce(thisTransform.up * arcadeLift, ForceMode.Force);
            liftForceToWeightRatio = Mathf.Abs(Vector3.Dot(thisTransform.up * arcadeLift, Vector3.up)) / (thisRigidbody.mass * Mathf.Abs(Physics.gravity.y));

            float arcadeDrag = (0.645f * (float)totalPlaneSurfaceArea * localVelocity.sqrMagnitude * arcadeAeroFoil.CD.Evaluate(aracadeReferenceWing.AngleOfAttack));
            // Dividing the velocity by its length makes arcadeDrag the force magnitude against the
            // motion. Drag is zero when speed is zero, so the threshold also keeps this division
            // from running at standstill.
            if (arcadeDrag > 1e-2f) thisRigidbody.AddForce (-thisRigidbody.velocity * arcadeDrag / speedInMts , ForceMode.Force);

            // Angular drag doubles from 1 at rest to 2 at take-off speed.
            thisRigidbody.angularDrag = 1f + 1f * arcadeFactor;

            if (speedInKnts > 10f)
            {
                // On ground or water the target bank is level, so stick roll only steers through
                // the yaw term below.
                float targetRollAngle = (isFloating || isGrounded) ? 0f : rollInput;

                // Targets are built from the horizontal direction of travel, so they measure bank
                // and pitch relative to the flight path.
                Quaternion refUpwardRotation = Quaternion.LookRotation (new Vector3 (thisRigidbody.velocity.x , 0f , thisRigidbody.velocity.z).normalized , Vector3.up);
                Quaternion targetRollRotation = Quaternion.AngleAxis (-targetRollAngle * arcadeMaxAngles.z , thisTransform.forward) * refUpwardRotation;
                Quaternion targetPitchRotation = Quaternion.AngleAxis (antiStallPitchInput * arcadeMaxAngles.x , thisTransform.right) * refUpwardRotation;
                Vector3 refUp = thisTransform.up;

                // Vector3.Angle is unsigned. The axis from the cross product of current and target
                // up supplies the direction of the torque.
                float rollError = Vector3.Angle(refUp , targetRollRotation * Vector3.up);
                rollError = arcadeRollPID.GetOutput (rollError , fixedUpdateTime);
                Vector3 rollTorqueVector = Vector3.Cross (refUp , targetRollRotation * Vector3.up);

                thisRigidbody.AddTorque (arcadeControlFactors.z * rollError * tensorBaseValue * arcadeFactor * rollTorqueVector);

                float pitchError = Vector3.Angle(refUp , targetPitchRotation * Vector3.up);
                pitchError = arcadePitchPID.GetOutput (pitchError , fixedUpdateTime);
                Vector3 pitchTorqueVector = Vector3.Cross (refUp , targetPitchRotation * Vector3.up);

                thisRigidbody.AddTorque (arcadeControlFactors.x * pitchError * tensorBaseValue * arcadeFactor * pitchTorqueVector);

                // Yaw rate is added around world up, flipped when inverted. It grows with both
                // roll input and the remaining roll PID output, so the turn eases as the bank is
                // reached.
                thisRigidbody.angularVelocity += Mathf.Sign(thisTransform.up.y) * Vector3.up * 0.5f * rollInput * arcadeControlFactors.y * rollError;

                // Sideways velocity is rotated onto the nose with its length kept, while the part
                // along up stays. The aircraft therefore goes where it points and cannot slip.
                Vector3 localUpVelocity = Vector3.Project (thisRigidbody.velocity , thisTransform.up);
                Vector3 localForwardVelocity = Vector3.ProjectOnPlane (thisRigidbody.velocity , thisTransform.up);
                localForwardVelocity = localForwardVelocity.magnitude * thisTransform.forward;
                thisRigidbody.velocity = localUpVelocity + localForwardVelocity;
            }
            // Runs even below 10 knots so taxiing rotation is capped too.
            ClampAngularVelocity (arcadeMaxAngularVelocity);
        }

        // Semi-simulation yaw only acts above 20 knots and with yaw input, ramping from 0.75 times
        // to twice take-off speed.
        if (difficultyMode == DifficultyMode.SemiSimulation && !crashed && speedInKnts > 20f && yawInput != 0f)
        {
            float yawFactor = Mathf.InverseLerp (takingOffSpeedInKnts * 0.75f , takingOffSpeedInKnts * 2f , localForwardSpeedInKnts);

            Vector3 localAngularVelocity = thisTransform.InverseTransformDirection(thisRigidbody.angularVelocity);
            // Inside FixedUpdate deltaTime equals the fixed step, so dividing by 0.02 makes the
            // change equal semiSimYawControlFactor at a 0.02 s step.
            localAngularVelocity += Vector3.up * yawInput * yawFactor * semiSimYawControlFactor * Time.deltaTime / 0.02f;
            thisRigidbody.angularVelocity = thisTransform.TransformDirection(localAngularVelocity);

            Vector3 localUpVelocity = Vector3.Project(thisRigidbody.velocity , thisTransform.up);
            Vector3 localForwardVelocity = Vector3.ProjectOnPlane(thisRigidbody.velocity , thisTransform.up);
            localForwardVelocity = localForwardVelocity.magnitude * thisTransform.forward;
            thisRigidbody.velocity = localUpVelocity + localForwardVelocity;

            // Only the world y rate is capped; 100 leaves the other axes effectively unclamped.
            ClampAngularVelocity (new Vector3 (100f, semiSimMaxYawAngVelocity , 100f));
        }
        if (bouyancyPoint && isFloating)
        {
            // On water the rudder's yaw force rises from zero at standstill to full at half take-off
            // speed, where both factors give 1, and falls back to zero at take-off speed.
            float rudderFactor = Mathf.InverseLerp (0f , takingOffSpeedInKnts / 2f , localForwardSpeedInKnts) * Mathf.InverseLerp (takingOffSpeedInKnts , takingOffSpeedInKnts / 2f , localForwardSpeedInKnts);
            // High angular drag on water damps spinning from waves and rudder.
            thisRigidbody.angularDrag = 5f;
            bouyancyPoint.ApplyWaterYawForce (-rudderFactor * yawInput);
        }
        else if (difficultyMode != DifficultyMode.Arcade)
        {
            // Semi and true simulation rely on the part forces for rotational damping, so body
            // angular drag is removed out of the water.
            thisRigidbody.angularDrag = 0f;
        }
    }

    /// <summary>
    /// Checks each contact until the aircraft crashes. The impact speed along the contact normal,
    /// or the aircraft's overall speed, is compared with the wheel or structure limits for the
    /// struck layer.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        int i;
        for (i = 0 ; i < collision.contacts.Length && !crashed ; i++)
        {
            GameObject thisCollider = collision.contacts[i].thisCollider.gameObject;
            GameObject otherCollider = collision.contacts[i].otherCollider.gameObject;
            Vector3 normalRelativeVelocity = collision.relativeVelocity;

            // Contacts between two parts of the same root hierarchy are ignored.
            if (thisCollider.transform.root == otherCollider.transform.root)                    // If collision between same aircraft then continue
            {
                continue;
            }
            else
            {
                // Orients every contact so thisCollider is on this aircraft. The relative velocity
                // is negated to match the swapped sides.
                if (otherCollider.transform.root == thisTransform || thisCollider.transform.root != thisTransform)
                {
                    GameObject temp = thisCollider;
                    thisCollider = otherCollider;
                    otherCollider = temp;
                    normalRelativeVelocity = -normalRelativeVelocity;
                }

                // Only the closing speed along the contact normal counts, so a shallow scrape on a
                // runway does less than a vertical drop.
                normalRelativeVelocity = Vector3.Project(normalRelativeVelocity, collision.contacts[i].normal);

                if (otherCollider.CompareTag ("NoCollision")) continue;                // If collision object is not to detect collision, continue
                else if (thisCollider.CompareTag("Wheel"))
                {
                    if (otherCollider.layer == 10)
                    {
                        // Squared speeds are compared. With the default limit of 20 a wheel breaks
                        // above 400, which becomes 900 after arcade's 1.5x scaling and 100 after
                        // true simulation's halving.
                        if (normalRelativeVelocity.sqrMagnitude > landingGearBreakSpeed * landingGearBreakSpeed || speedInKnts > pureSpeedCrashFactor * takingOffSpeedInKnts)
                        {
                            print ("landing gear fail " + normalRelativeVelocity.sqrMagnitude);
                            AirplaneCrash();
                        }
                    }
                    else
                    {
                        if (normalRelativeVelocity.sqrMagnitude > terrainLandingGearBreakSpeed * terrainLandingGearBreakSpeed || speedInKnts > pureSpeedCrashFactor * takingOffSpeedInKnts)
                        {
                            print ("terrain crash " + normalRelativeVelocity.sqrMagnitude);
                            AirplaneCrash();
                        }
                    }
                }
                else
                {
                    if (otherCollider.layer == 10)
                    {
                        if (normalRelativeVelocity.sqrMagnitude > structuralBreakSpeed * structuralBreakSpeed || speedInKnts > pureSpeedCrashFactor * takingOffSpeedInKnts)
                        {
                            print ("structurual fail " + normalRelativeVelocity.sqrMagnitude);
                            AirplaneCrash();
                        }
                    }
                    else
                    {
                        if (normalRelativeVelocity.sqrMagnitude > terrainStructuralBreakSpeed * terrainStructuralBreakSpeed || speedInKnts > pureSpeedCrashFactor * takingOffSpeedInKnts)
                        {
                            print ("terrain crash " + normalRelativeVelocity.sqrMagnitude);
                            AirplaneCrash();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Emission follows thrust and particle speed follows airspeed, both floored at 10 percent of
    /// the base. Exhaust drops to zero whenever the first engine is null or off.
    /// </summary>
    void UpdateJetExhaustParticles ()
    {
        if (hasJetExhaust)
        {
            float engineOff = 1f;
            if (engines[0] == null || engines[0].CurrentEngineState == Engine.EngineState.Off) engineOff = 0f;
            for (i = 0 ; i < jetParticleSystems.Length ; i++)
            {
                jetParticleSystems[i].emissionRate = engineOff * jetExhaustemmisionRates[i] * Mathf.Clamp(engineThrust , 0.1f , 1f);
                jetParticleSystems[i].startSpeed = engineOff * jetExhaustStartSpeeds[i] * Mathf.Clamp(speedInKnts / takingOffSpeedInKnts , 0.1f , 1f);
            }
        }
    }

    /// <summary>
    /// Takes the current device acceleration as the neutral hold for touch pitch. A zero reading
    /// keeps the previous calibration, but gotFirstValue is still set so tilt reading starts.
    /// </summary>
    public void Calibration ()
    {
        gotFirstValue = true;
        if (Input.acceleration != Vector3.zero)
        {
            calibrationAcceleration = Input.acceleration;
            calibrationAccRotation = Quaternion.LookRotation (calibrationAcceleration);
        }
    }

    Quaternion ConvertRotation(Quaternion q)
    {
        return new Quaternion(q.x, q.y, -q.z, -q.w);
    }

    /// <summary>
    /// Wraps an angle into -180 to 180: 370 gives 10, 200 gives -160, and -190 gives 170.
    /// </summary>
    float TreatEulerAngle (float angle)
    {
        if (Mathf.Abs(angle) > 360f) angle = Mathf.Sign(angle) * (Mathf.Abs(angle) % 360f);
        if (angle > 180f) angle -= 360f;
        else if (angle < -180f) angle += 360f;
        return angle;
    }
    
    /// <summary>
    /// 1.94385 converts metres per second to knots, so 10 m/s reads about 19.4 knots.
    /// </summary>
    void CalculateSpeed ()
    {
        speedInMts = thisRigidbody.velocity.magnitude;
        speedInKnts = speedInMts * 1.94385f;
    }

    /// <summary>
    /// Fills the HUD values. Altitude here is world height scaled by 32/9.8, which Update
    /// overwrites with height above ground when its raycast hits.
    /// </summary>
    void CalculateFlightParameters ()
    {
        // ALTITUDE IN FEET
        altitudeInFts = thisTransform.position.y * 32f / 9.8f;

        // HEADING
        Vector3 referenceHeading = Vector3.ProjectOnPlane (thisTransform.forward , Vector3.up);
        // Heading is the angle of the level nose from world +Z, signed by the cross product and
        // wrapped to 0 to 360. Facing +X gives 90, and facing -X gives -90, which wraps to 270.
        headingInDegrees = Vector3.Angle (referenceHeading , Vector3.forward);
        if (Vector3.Dot (Vector3.Cross (referenceHeading , Vector3.forward) , -Vector3.up) < 0) headingInDegrees = headingInDegrees * (-1f);
        if (headingInDegrees < 0f) headingInDegrees = headingInDegrees + 360f;

        Vector3 referenceNose = Vector3.ProjectOnPlane(thisTransform.forward , Vector3.up);
        // Multiplying by the sign of up.y keeps the nose-up reading positive when inverted.
        noseAngle = Mathf.Sign(thisTransform.up.y) * GetAngleBetween(referenceNose , thisTransform.forward , thisTransform.right);

        // The level reference flips when inverted so bank keeps a consistent sign.
        Vector3 referenceRight = Mathf.Sign(thisTransform.up.y) * Vector3.ProjectOnPlane(thisTransform.right , Vector3.up);
        bankAngle = -GetAngleBetween(referenceRight , thisTransform.right , thisTransform.forward);
    }

    /// <summary>
    /// Clamps each world-axis component of angular velocity on its own and keeps its sign. With
    /// limit 0.5, (0.8, -0.2, -0.9) becomes (0.5, -0.2, -0.5). The parameter hides the field of the
    /// same name.
    /// </summary>
    void ClampAngularVelocity (Vector3 arcadeMaxAngularVelocity)
    {
        Vector3 localAngularVel = thisRigidbody.angularVelocity;

        if (Mathf.Abs(localAngularVel.x) > arcadeMaxAngularVelocity.x) localAngularVel = new Vector3 (Mathf.Sign (localAngularVel.x) * arcadeMaxAngularVelocity.x , localAngularVel.y , localAngularVel.z);

        if (Mathf.Abs(localAngularVel.y) > arcadeMaxAngularVelocity.y) localAngularVel = new Vector3 (localAngularVel.x , Mathf.Sign (localAngularVel.y) * arcadeMaxAngularVelocity.y , localAngularVel.z);

        if (Mathf.Abs(localAngularVel.z) > arcadeMaxAngularVelocity.z) localAngularVel = new Vector3 (localAngularVel.x , localAngularVel.y , Mathf.Sign (localAngularVel.z) * arcadeMaxAngularVelocity.z);

        thisRigidbody.angularVelocity = localAngularVel;
    }

    /// <summary>
    /// Unsigned angle from Vector3.Angle, made negative when the cross product of v1 and v2 points
    /// against crossVector.
    /// </summary>
    float GetAngleBetween (Vector3 v1, Vector3 v2 , Vector3 crossVector)
    {
        float angle = Vector3.Angle(v1, v2);
        if (Vector3.Dot(Vector3.Cross(v1 , v2) , crossVector) < 0)
        {
            angle *= -1f;
        }
        return angle;
    }

    /// <summary>
    /// Splits one gear value into stages. TwoStage moves the doors over 0 to 0.5 and the gear over
    /// 0.5 to 1. ThreeStage moves the doors over the first third, the gear over the middle third,
    /// and swings the main doors back over the last third. At 0.8, the gear is 1, the main doors
    /// 0.6 and the exception doors 1.
    /// </summary>
    public void UpdateLandingGear (bool instant , float landingGearValue)
    {
        float landingDoorValue = 0f;
        float exceptionDoorValue = 0f;
        float gearValue = 0f;

        if (landingGearType == LandingGearType.TwoStage)
        {
            landingDoorValue = 2f * Mathf.Clamp (landingGearValue , 0f , 0.5f);
            gearValue = 2f * Mathf.Clamp (landingGearValue - 0.5f , 0f , 0.5f);
        }
        else if (landingGearType == LandingGearType.ThreeStage)
        {
            gearValue = 3f * Mathf.Clamp (landingGearValue - 1f / 3f , 0f , 1f / 3f);

            exceptionDoorValue = landingDoorValue = 3f * Mathf.Clamp(landingGearValue , 0f , 1f/3f);
            if (landingGearValue < 0.5f) landingDoorValue = 3f * Mathf.Clamp(landingGearValue , 0f , 1f/3f);
            else landingDoorValue = 1f - 3f * Mathf.Clamp(landingGearValue - 2f / 3f , 0f , 1f / 3f);
        }

        // Instant updates jump the animation, snap the target to the nearer end and force the pose
        // write below.
        if (instant)
        {
            landingGearFactor = landingGearValue;
            landingGearFactorTarget = Mathf.RoundToInt(landingGearValue);
            previousLandingGearFactor = landingGearValue;
        }
        // A non-instant call compares the member factor, not landingGearValue, so it only writes
        // poses when Update has moved the factor.
        if (landingGearFactor != previousLandingGearFactor || instant)
        {
            previousLandingGearFactor = landingGearFactor;

            for (i = 0 ; i < landingGearTransforms.Length ; i++)
            {
                if (landingGearTransforms[i])
                {
                    landingGearTransforms[i].localPosition = Vector3.Lerp (targetLandingGearTransforms[i].localPosition , landingGearStartPos[i] , gearValue);
                    landingGearTransforms[i].localRotation = Quaternion.Lerp (targetLandingGearTransforms[i].localRotation , landingGearStartRot[i] , gearValue);
                }
            }
            for (i = 0 ; i < landingGearDoorTransforms.Length ; i++)
            {
                if (landingGearDoorTransforms[i])
                {
                    landingGearDoorTransforms[i].localPosition = Vector3.Lerp (targetLandingGearDoorTransforms[i].localPosition , landingDoorStartPos[i] , landingDoorValue);
                    landingGearDoorTransforms[i].localRotation = Quaternion.Lerp (targetLandingGearDoorTransforms[i].localRotation , landingDoorStartRot[i] , landingDoorValue);
                }
            }
            for (i = 0 ; i < exceptionLandingGearDoorTransforms.Length ; i++)
            {
                if (exceptionLandingGearDoorTransforms[i])
                {
                    exceptionLandingGearDoorTransforms[i].localPosition = Vector3.Lerp (targetExceptionLandingGearDoorTransforms[i].localPosition , exceptionLandingDoorStartPos[i] , exceptionDoorValue);
                    exceptionLandingGearDoorTransforms[i].localRotation = Quaternion.Lerp (targetExceptionLandingGearDoorTransforms[i].localRotation , exceptionLandingDoorStartRot[i] , exceptionDoorValue);
                }
            }
        }
    }

    /// <summary>
    /// Flips the gear target only when no wheel is grounded and no terrain is within about 5 m. It
    /// returns false when the change is refused, so a caller can react.
    /// </summary>
    public bool LandingGearButtonClick ()
    {
        bool buttonChangeAllowed = false;
        bool allowInGround = true;
        for (i = 0 ; i < airplaneWheels.Length ; i++) buttonChangeAllowed = buttonChangeAllowed || airplaneWheels[i].isGrounded;
        buttonChangeAllowed = buttonChangeAllowed || isNearTerrain;
        if (!buttonChangeAllowed) landingGearFactorTarget = Mathf.Abs(landingGearFactorTarget - 1f);
        else allowInGround = false;
        return allowInGround;
    }

    public void BrakeButtonClick ()
    {
        brakeInput = !brakeInput;
    }

    /// <summary>
    /// 40 steps of 0.25 s gives 10 seconds, matching how far back RewindData jumps.
    /// </summary>
    public float GetRewindTime ()
    {
        return dataRecordingInterval * rewindSteps;
    }

    /// <summary>
    /// An engineNo of -1 applies the state to every engine.
    /// </summary>
    public void UpdateEngineState (Engine.EngineState engState , int engineNo)
    {
        for (i = 0 ; i < engines.Length ; i++)
        {
            if (engineNo == i || engineNo == -1) engines[i].UpdateEngineState (engState);
        }
    }

    public void ResetEngines ()
    {
        engines = startEngines;
    }

    public void ResetWheelBrakes ()
    {
    }

    /// <summary>
    /// Runs only on the first call: records crashTime, fires explosions, disables wheels, stops
    /// engines and exhaust, darkens the body, hides transparent parts and the shadow, and plays the
    /// crash feedback.
    /// </summary>
    public void AirplaneCrash ()
    {
        if (!crashed)
        {
            crashed = true;
            crashTime = Time.time;
            thisRigidbody.drag = 0.25f;
            thisRigidbody.angularDrag = 0f;
            for (i = 0 ; i < collisionExplosions.Length ; i++)
            {
                // Each explosion starts after a random delay of up to 1.5 s, so the blasts are
                // staggered.
                collisionExplosions[i].startDelay = Random.Range (0f , 1.5f);
                collisionExplosions[i].Play ();
            }
            for (i = 0 ; i < airplaneWheels.Length ; i++)
            {
                airplaneWheels[i].enabled = false;
            }
            for (i = 0 ; i < engines.Length ; i++)
            {
                engines[i].CurrentEngineState = Engine.EngineState.Off;
            }
            for (i = 0 ; i < jetParticleSystems.Length ; i++)
            {
                jetParticleSystems[i].Stop ();
            }
            for (i = 0 ; i < bodyMaterials.Length ; i++)
            {
                bodyMaterials [i].SetColor ("_Color" , new Color (0.1f , 0.1f , 0.1f));
            }
            for (i = 0 ; i < transparentRenderers.Length ; i++)
            {
                transparentRenderers[i].enabled = false;
            }
            if (PlayerPrefs.GetInt("Shadows") == 1)
            {
                if (mainShadowProjector != null) mainShadowProjector.enabled = false;
            }
            if (GameManager.manager) GameManager.manager.crashSound.Play ();
            if (VibrationManager.HasVibrator() && PlayerPrefs.GetInt("Vibration") == 1)
            {
                // Pattern array passed to VibrationManager.Vibrate, only when the device has a
                // vibrator and vibration is switched on in the saved settings.
                long[] vibrationLength = {100 , 500 , 100};
                VibrationManager.Vibrate(vibrationLength , 0 , 0);
            }
        }
    }

    public void ClearRewindData ()
    {
        if (flightData != null && flightData.Count > 0)  flightData.Clear();
    }

    /// <summary>
    /// Needs more than 40 snapshots, so the entry RewindData restores always exists. A new flight
    /// needs just over 10 seconds of uncrashed real-time flight first.
    /// </summary>
    public bool IsRewindPossible ()
    {
        if (flightData.Count > rewindSteps) return true;
        else return false;
    }

    /// <summary>
    /// Restores index 39, the snapshot about 10 seconds before the newest, and un-crashes the
    /// aircraft first if needed. It then drops the 40 newest entries so a second rewind goes
    /// further back, and returns false when too little history exists.
    /// </summary>
    public bool RewindData()
    {
        bool rewindPossible = true;
        if (flightData.Count > rewindSteps)
        {
            lastRewindTime = Time.time;
            if (crashed)
            {
                crashed = false;
                ResetFlightParameters();
            }
            int refDataIndex = rewindSteps - 1;
            thisTransform.position = flightData [refDataIndex].position;
            thisTransform.rotation = flightData [refDataIndex].rotation;
            thisRigidbody.velocity = flightData [refDataIndex].velocity;
            thisRigidbody.angularVelocity = flightData [refDataIndex].angularVelocity;
            flapsInput = flightData [refDataIndex].flapsValue;
            engineThrust = flightData [refDataIndex].engineThrust;
            brakeInput = flightData[refDataIndex].isBraking;
            landingGearFactor = flightData[refDataIndex].landingGearFactor;
            // Instant so the gear pose and target match the restored factor at once instead of
            // animating.
            UpdateLandingGear(true , landingGearFactor);
            if (GameManager.manager)
            {
                GameManager.manager.enginePowerSlider.SetValueInstant (flightData [refDataIndex].engineThrust);
                GameManager.manager.flapsSlider.SetValueInstant (flightData [refDataIndex].flapsValue);
                GameManager.manager.UpdateBrakesUI();
                GameManager.manager.UpdateLandingGearUI ();
            }
            flightData.RemoveRange (0 , rewindSteps);
            UpdateJetExhaustParticles();
            // Speed and HUD values are refreshed immediately so UI read before the next Update
            // shows the restored state.
            CalculateSpeed();
            CalculateFlightParameters();
        }
        else rewindPossible = false;
        return rewindPossible;
    }

    /// <summary>
    /// Brings the aircraft back to a running, stationary, uncrashed state: velocities zeroed,
    /// materials white, explosions cleared, wheels enabled, engines running with RPM reset, exhaust
    /// and shadow back, and level effects turned off.
    /// </summary>
    public void ResetFlightParameters ()
    {
        crashed = false;
        thisRigidbody.velocity = Vector3.zero;
        thisRigidbody.angularVelocity = Vector3.zero;
        previousSpeedInKnts = 0f;
        for (int i = 0 ; i < bodyMaterials.Length ; i++)
        {
            bodyMaterials [i].SetColor ("_Color" , Color.white);
        }
        for (int i = 0 ; i < collisionExplosions.Length ; i++)
        {
            collisionExplosions[i].Clear();
            collisionExplosions[i].Stop();
        }
        for (int i = 0 ; i < airplaneWheels.Length ; i++)
        {
            airplaneWheels[i].enabled = true;
        }
        for (int i = 0 ; i < engines.Length ; i++)
        {
            engines[i].CurrentEngineState = Engine.EngineState.Running;
            engines[i].ResetCurrentRPM();
        }
        for (int i = 0 ; i < jetParticleSystems.Length ; i++)
        {
            jetParticleSystems[i].Play ();
        }
        for (int i = 0 ; i < bodyMaterials.Length ; i++)
        {
            bodyMaterials [i].SetColor ("_Color" , Color.white);
        }
        for (int i = 0 ; i < transparentRenderers.Length ; i++)
        {
            transparentRenderers[i].enabled = true;
        }
        if (PlayerPrefs.GetInt("Shadows") == 1)
        {
            if (mainShadowProjector != null) mainShadowProjector.enabled = true;
        }
        for (int i = 0 ; i < levelEffects.Length ; i++)
        {
            NGUITools.SetActive(levelEffects[i] , false);
        }
        if (GameManager.manager)
        {
            GameManager.manager.crashSound.Stop();
        }
    }

    /// <summary>
    /// Places the aircraft at refTransform. The speed argument is in knots and is converted to a
    /// velocity along its forward axis, and the gear and UI are set instantly. The parameters hide
    /// the fields, hence the this prefixes.
    /// </summary>
    public void UpdateAircraftPos (Transform refTransform , float speed , float flapsValue , float engineThrust , bool isBraking , float landingGearFactor)
    {
        thisTransform.position = refTransform.position;
        thisTransform.rotation = refTransform.rotation;
        thisRigidbody.velocity = speed * refTransform.forward / 1.94385f;
        speedInKnts = speed;
        this.flapsInput = flapsValue;
        this.engineThrust = engineThrust;
        this.brakeInput = isBraking;
        this.landingGearFactor = landingGearFactor;
        UpdateLandingGear(true , this.landingGearFactor);
        if (GameManager.manager)
        {
            GameManager.manager.enginePowerSlider.SetValueInstant(engineThrust);
            GameManager.manager.flapsSlider.SetValueInstant(flapsValue);
            GameManager.manager.UpdateBrakesUI();
            GameManager.manager.UpdateLandingGearUI();
        }
    }

    // Indices into Aircraft.AircraftCameras. GameManager shows overview after a crash or a win.
    public static class CameraType
    {
        public const int chase = 0, cockPit = 1, wing = 2, overview = 3;
    }
}
