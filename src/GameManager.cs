/*
 * Runs one flight level scene: it reads the chosen chapter and level from PlayerPrefs, places the
 * aircraft held by AircraftController, and each frame drives the cockpit instruments, the
 * checkpoint sequence, the per-level scripts and the win or fail handling. Screen changes go
 * through one cross-fade between a previous and a current screen panel, which Update advances
 * through screenFadeFactor, and most button handlers act only after that fade has finished.
 * Medals, progress, rewind counts, the camera choice and flying time are kept in PlayerPrefs, so
 * they survive the scene reloads that restart, continue and menu trigger. Level numbers 1 to 5
 * follow the ChapterData checkpoints, and any higher number runs free flight with a random start
 * point and random weather. Other scripts reach this object through the static manager field,
 * which Awake sets.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
public class GameManager : MonoBehaviour {

    #region Common Class Variables
    int i = 0;
	public ChapterData[] chapters; //chapters

	public InputSlider enginePowerSlider; //thrust slider
	public InputSlider flapsSlider; // flaps slider
	public InputSlider yawSlider; //yaw slider

	public AudioSource crashSound; //crash sound
	public AudioSource notificationSound; //notification sound
	public AudioSource passThroughRingSound; //ring sound

	public Material daySky; // day skybox
	public Material nightSky; //night skybox
	public Transform sunLight; //sunlight directional 
	public Transform moonLight; //moonlight directional
	public ParticleSystem dayClouds; //clouds for day
	public ParticleSystem nightClouds; //clouds for night
    [HideInInspector]
	public float radarScale = 10000f; //radar scale display
	/// <summary>
	/// The speed, altitude and distance labels are rebuilt at most once per this many seconds.
	/// Start sets lastUpdateTime to minus this value so that the very first Update already fills
	/// them.
	/// </summary>
	public float uiUpdateInterval = 0.25f; //ui update interval
    public UILabel headingText; //heading text
    public UILabel speedText; // speed text
	public UILabel altitudeText; //altitude text
    public UILabel notificationText; //notification text
    public UILocalize notificationLocalization; //notification text localization
	public UISprite notificationBG; //notification BG
	public Transform notificationExclamtion; //notification icon
	/// <summary>
	/// Total seconds the notification banner stays open after lastNotificationTime. The opening and
	/// closing animations each take about 0.22 s (1/4.5) of it.
	/// </summary>
	public float notificationShowInterval = 2f; //notification update interval

	public Transform brakesKnob; //brakes, yarpayeh wala
	public Transform landingGearKnob; //landing gear yarpayeh wala
	public UISprite brakesLight; //brakes indicator light on sub display
	public UISprite landingGearLight; //landing gear indicator light on sub display
	public UISprite takeOffLight; //take off indicator light on sub display
	public UISprite stallLight; //stall indicator light on sub display
	public GameObject speedIndicator; //sub display used for speed
	public UISprite radarTargetSprite; //target destination indicator icon
	public Transform radarTargetTransform; //radar target transform
	public Transform radarSweep; //radar sweeper
	public Transform radarBG; //radar background - for this the scale is applied
	/// <summary>
	/// Degrees per second, applied with scaled delta time, so the sweep stands still while
	/// timeScale is 0.
	/// </summary>
	public float radarSweepSpeed = 90f;//speed of radar sweeper
	public float radarRotationSpeed = 10f; //speed of radar background
	/// <summary>
	/// Rate used by the horizon Slerp with unscaled delta time, so the gauge keeps settling while
	/// the game is paused. The calibrate screen preview uses ten times this value as a fixed step.
	/// </summary>
	public float artificialHorizonSpeed = 10f; //speed of artificial horizon
	public Transform artificialHorizonBG; //artificial horizon background bg
	public Transform artificialHorizonScale; // artificial horizon scale object inside bg
	public Transform cSartificialHorizonBG; //artificial horizon background in calibrate screen
	public Transform cSartificialHorizonScale; // artificial horizon scale inside BG in calibrate screen

    public GameObject gameHUD; //game HUD gameObject
	public GameObject pauseScreen; //pause screen gameObject
	public GameObject levelCompleteScreen; //level complete screen gameObject
	public GameObject levelFailedScreen; // level failed screen gameObject
	public GameObject calibrateScreen; // level calibrate screen gameObject
	public GameObject blackScreen; // blackscreen gameObject
    public GameObject rateUsScreen; //rate us panel gameObject
    public GameObject noInternetScreen; //no internet panel gameObject
    public GameObject adsScreen; //ads panel gameObject
    public GameObject noRewindScreen; //no rewind panel gameObject
    public GameObject buyFullGameScreen; //buy full game panel gameObject

	public GameObject throttleHUD; //throttle HUD gameObject - for hiding power relate stuff
	public GameObject yawHUD; //yaw HUD gameObject - for hiding yaw related stuff
	public GameObject landingGearHUD; //landing gear HUD gameObject - for hiding landing gear stuff
	public GameObject radarHUD; //radar HUD gameObject - for hiding radar stuff

    public GameObject restartButton; //restart btn gameObject, this btn and background are in level failed screen
    public GameObject menuButton; //menu btn gameObject, this btn and background are in level failed screen
    public GameObject restartScreenBG; // background of restart btn

    public GameObject buyFullGameLevelWinButton;
    public GameObject buyFullGameLevelFailButton;

    public UIPanel gameHUDPanel; //game hud panel
	public UIPanel pauseScreenPanel; // pause screen panel
	public UIPanel levelCompleteScreenPanel; // level complete panel
	public UIPanel levelFailedScreenPanel; //level failed panel
	public UIPanel calibrateScreenPanel; // calibrate panel
	public UIPanel blackScreenPanel; // black screen panel
	public UIPanel backGroundPanel; //background panel
    public UIPanel rateUsPanel; //rate us panel
    public UIPanel noInternetPanel; //no internet panel
    public UIPanel adsPanel; //ads panel
    public UIPanel noRewindPanel; //no rewind panel
    public UIPanel buyFullGamePanel; //buy full game panel

    public UILabel rewindLabel1; //rewind btn label
    public UILabel rewindLabel2; //rewind btn label in retry screen

    public GameObject skipLevelButton; // gameobject for skip level button
    public UISprite faileScreenBG; //failed screen background
    public Transform failedScreenBGHolder; //failed screen background holder, for controlling position of bg
    public Transform rewindButtonHolder; //palcement holdder for rewind button
    public Transform menuButtonHolder; //placement holder for menu button
    public Transform restartButtonHolder; //placement holder for restart button

    public float screenFadeSpeed; //sueen fade speed
    /// <summary>
    /// The black-screen sequences in chapter 7 levels 4 and 5 and chapter 11 level 5 disable it,
    /// and enable it again once the HUD has faded back in.
    /// </summary>
    public Collider pauseButtonCollider; //collider, to prevent game to be paused during animations - temp fix.
    /// <summary>
    /// Chapter 13 level 5 disables it in LevelCodeStart, and LevelCodeUpdate enables it again on
    /// the step from checkpoint 2 to 3.
    /// </summary>
    public Collider cameraButtonCollider;

	public Transform phoneModel; //phone model for tilt control in emergency landing code

	// transparent sliders introduced
	public Transform thrustTransparentSlider; //used to indicate to player where to touch, only used for level 1.1
	public Transform flapsTrasnaprentSlider; //used to indicate to player where to touch, only used for level 1.1
	public Transform yawTransparentSlider;//used in tutorial level, user has to take some input
	public Transform brakeTransparentSlider; //used in tutorial level, user has to take some input
	public Transform landingGearTransparentSlider;

	public UILocalize levelCompleteModeText; //level complete 
	public UISprite levelCompleteModeSprite; //level complete 

	public GameObject topTimer; //top timer for game
	public UILabel timerLabel; //top timer label
    /// <summary>
    /// Each entry is lifted every frame by FixRunwayZFightAndAirports in proportion to the
    /// aircraft's height above it.
    /// </summary>
    public Transform[] runways; //runways in different chapters, for z-fight
    public Airport[] airports; //airports in different chapters, for z-fight
    public GameObject[] airportMeshes;
    public Transform[] airportMeshTransforms;
    public Transform[] controlTowerRadars; // control towers in game grahpics
    public Transform[] runWayStartPoints; // runway start points to be choosen at random in free flight
    public Transform[] waterStartPoints; // free flight water start points
    public Transform[] dirtRunWayStartPoints;
    /// <summary>
    /// The indexes are shared with radarSpriteTransforms and radarSpriteTargets: sprite i is placed
    /// from target i into transform i, so the three arrays must line up. The free-flight setup for
    /// chapters 6 and 7 enables indexes up to 8, so nine entries are needed there.
    /// </summary>
    public UISprite[] radarSprites; //radar sprites, sweeper, radarbg, targets...
    public Transform[] radarSpriteTransforms; // radar sprite transforms
    public Transform[] radarSpriteTargets; // radar sprite targets in codebased radar systems

    public Material glassMaterial;
    public Shader mobileGlassShader;
    public Lightning lightning;
    public GameObject terrainTrees;

    public Camera uiCamera;
	/// <summary>
	/// Assigned in Awake, so it refers to the most recently awakened GameManager.
	/// </summary>
	public static GameManager manager; 
    #endregion
	/// <summary>
	/// Read from AircraftController.controller in Awake, in Start and again in Update while it is
	/// null. Most methods after Start assume it is set.
	/// </summary>
	private AircraftController craftControl;

	#region Local class Variables
	/// <summary>
	/// The screen being faded out. When screenFadeFactor reaches 1, Update deactivates it and sets
	/// its panel alpha to 0.
	/// </summary>
	GameObject previousScreen;
	UIPanel previousScreenPanel;
	/// <summary>
	/// The screen being faded in. Its panel alpha ends at 1 when the fade completes.
	/// </summary>
	GameObject currentScreen;
	UIPanel currentScreenPanel;
	/// <summary>
	/// Fade progress from 0 to 1 in unscaled time. A value below 1 means a transition is running,
	/// and most click handlers refuse to switch screens until it reaches 1.
	/// </summary>
	float screenFadeFactor;
	float lastUpdateTime;
	/// <summary>
	/// Requests carried out when the running fade finishes. loadMenu loads MainMenu and
	/// levelRestart reloads Game; both first set timeScale back to 1 and save flying time.
	/// </summary>
	bool loadMenu, levelRestart;
    /// <summary>
    /// True until the first calibration ends, so the first OnCalibrateDoneClick goes to the HUD and
    /// starts time, while later ones go back to the pause screen.
    /// </summary>
    bool levelStartCalibration;

    /// <summary>
    /// The two completion flags are one-shots. levelCompleteScreenFlag shows the result screen and
    /// saves progress once; levelCompleteFlag switches the camera and asks for an ad once.
    /// </summary>
    bool levelCompleteFlag = true;
    bool levelCompleteScreenFlag = true;
    /// <summary>
    /// These start at -1 so that the first refresh writes the labels even when the readings round
    /// to 0.
    /// </summary>
    int previousSpeed = -1, previousAlt = -1;
    float previousDistToTarget = -1f;
    /// <summary>
    /// LevelCodeStart sets a finite value only for timed levels. While it stays infinite, the
    /// gameTime &gt;= failTime checks can never pass.
    /// </summary>
    float failTime = float.PositiveInfinity;

    /// <summary>
    /// One-shot latch for the fail handling in Update (storing the camera, switching to overview,
    /// the ad). OnRewindClick sets it back to true, so a later failure repeats that handling.
    /// </summary>
    bool levelFailedFlag = true;
    /// <summary>
    /// Seconds after craftControl.crashTime before the failed screen opens. OnPauseClick after a
    /// crash moves crashTime back 2 s to skip this wait.
    /// </summary>
    public float levelFailWaitTime = 2f;
    /// <summary>
    /// Seconds the final checkpoint must stay triggered before the completion screen opens,
    /// measured from lastCheckTime.
    /// </summary>
    public float levelCompleteWaitTime = 1.5f;

    int chapterNum, levelNum;
    ChapterData currentChapter;
    LevelData currentLevel;
    /// <summary>
    /// currentCheckPoint is the index the player must reach next. previousCheckPoint is copied from
    /// it after LevelCodeUpdate each frame, so a test such as previous 1 and current 2 holds for
    /// exactly the one frame in which Update advanced.
    /// </summary>
    int currentCheckPoint, previousCheckPoint;

    float lastNotificationTime;

    /// <summary>
    /// The rewind count shown while ads are off, and the number of rewinds added per rewarded ad.
    /// </summary>
    int defaultRewindCount = 4;
	/// <summary>
	/// Reset to the current time on every frame the final checkpoint is not triggered, so it marks
	/// when the win condition started holding.
	/// </summary>
	float lastCheckTime;
	/// <summary>
	/// Set by OnCalibrateNowClick. Update then waits for the preview gauge to settle before calling
	/// OnCalibrateDoneClick.
	/// </summary>
	bool calibrationDone;

	Vector3 targetLandingGearKnob, targetBrakesKnob;
    /// <summary>
    /// Delay for the timed checkpoint rules in LevelCodeUpdate, counted from checkPointStartTime.
    /// Each level that uses it sets its own value first.
    /// </summary>
    float checkPointWaitTime = 2f,flagTime;
    /// <summary>
    /// One-shot latches for LevelCodeUpdate, used differently by each level. A scene reload starts
    /// them all at true again.
    /// </summary>
    bool flag1=true,flag2=true,flag3=true,flag4=true,flag5=true;

    /// <summary>
    /// The mask value 1024 is bit 10, so it selects layer 10. That is the same layer number the
    /// contactSurface checks compare against.
    /// </summary>
    LayerMask runwayLayer = 1024;

	/// <summary>
	/// Set by UpdateRadarPos from checkpoint data. While it is null the distance reads 0 and the
	/// radar target icon is not moved.
	/// </summary>
	Transform radarTargetPosition;
    /// <summary>
    /// Seconds of play, advanced only while the aircraft has not crashed. Rewinds subtract the
    /// rewound time, and timed levels subtract deltaTime again at one checkpoint so the clock
    /// stands still there.
    /// </summary>
    float gameTime;
    /// <summary>
    /// The last whole second written to the timer label, so the label string is rebuilt only when
    /// the shown value changes.
    /// </summary>
    int lastTime;
    /// <summary>
    /// levelFailed is set by level rules (timer, altitude, distance), and levelWin once the final
    /// checkpoint is reached. enginesTurnedOffEmergency makes a rewind switch the engines off
    /// again.
    /// </summary>
    bool levelFailed, levelWin,enginesTurnedOffEmergency;
    float checkPointStartTime;
    /// <summary>
    /// The SoundVolume preference divided by 10, so a stored 7 gives a base listener volume of 0.7.
    /// </summary>
    float userVolume;
    string deviceModel = string.Empty;
	ParticleSystem gameClouds;
	/// <summary>
	/// Remaining rewinds. With AdsEnabled at 0 it always reads defaultRewindCount and every write
	/// stores that value instead, so the count never drops. Otherwise it is the saved
	/// RewindAdCounter, and every write is saved at once.
	/// </summary>
	int rewindCounter
	{
		get{
			if(PlayerPrefs.GetInt("AdsEnabled") == 0)
			{
				return defaultRewindCount;
			}
			else
			{
				return PlayerPrefs.GetInt("RewindAdCounter");
			}
		}
		set{
			if(PlayerPrefs.GetInt("AdsEnabled") == 0)
			{
				PlayerPrefs.SetInt("RewindAdCounter",defaultRewindCount);
			}
			else
			{
				PlayerPrefs.SetInt("RewindAdCounter",value);
			}
			PlayerPrefs.Save();
		}
	}

    /// <summary>
    /// 1 for Arcade, 2 for SemiSimulation, 3 for TrueSimulation, set in Start. It stays 0 if the
    /// aircraft reports another mode.
    /// </summary>
    int difficultyType;
    /// <summary>
    /// Set only by the night branch of UpdateDayNight. Runway lights are resized each frame only
    /// while it is true.
    /// </summary>
    bool isNight;

	/// <summary>
	/// The press times tell a tap from a hold: the release handlers act only within 1 s of the
	/// press.
	/// </summary>
	float brakePressStartTime;
	float landingGearPressStartTime;

	/// <summary>
	/// Tilt sensitivities stored by LevelCodeStart for chapter 8 level 5, so that level can scale
	/// them down from their starting values.
	/// </summary>
	float startRollSensitivity;
    float startPitchSensitivity;

	/// <summary>
	/// A particle system whose emission rate a level changes over many frames. The level that uses
	/// it assigns it when it first enables the effect.
	/// </summary>
	ParticleSystem levelTempPS;

	/// <summary>
	/// While true the speed label shows dashes instead of a number. Chapter 10 level 3 sets it and
	/// clears it.
	/// </summary>
	bool speedoMeterMalfunction;
	/// <summary>
	/// Horizontal distance to radarTargetPosition in miles: the distance in world units, rounded to
	/// a whole number, times 0.000621371. For example, 3219 units gives about 2.0.
	/// </summary>
	float distToTarget;
	/// <summary>
	/// Seconds spent with no contactSurface. UpdateExperience adds it to the saved flying
	/// experience when the scene is left.
	/// </summary>
	float airTime;
	/// <summary>
	/// The panel to return to when the no internet screen is dismissed.
	/// </summary>
	UIPanel panelBeforeNoInternetScreen;
    #endregion

    /// <summary>
    /// Runs before Start. It freezes time so the scene opens on the calibrate screen, publishes
    /// manager, and sets up a fade from a fully shown HUD to the calibrate screen. It also applies
    /// the low-memory glass shader, the trees option and the visibility of the buy-full-game
    /// buttons.
    /// </summary>
    void Awake()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // manager variable is now availble in other scripts, precisely as a static reference to itself.
        manager = this;
		// Time stays frozen until OnCalibrateDoneClick sets timeScale to 1 after the first
		// calibration. The fade still runs because it uses unscaled time.
		Time.timeScale = 0;

        // temporarily set the variables for fade, but this itself is a temporary fix, but it works. Scene wont be able to load till the previous scene's audio finish.
        previousScreen = gameHUD;
        previousScreenPanel = gameHUDPanel;
        NGUITools.SetActive(previousScreen, true);
        previousScreenPanel.alpha = 1;

		levelStartCalibration = true;
        currentScreen = calibrateScreen;
        currentScreenPanel = calibrateScreenPanel;
        NGUITools.SetActive(currentScreen, true);
        currentScreenPanel.alpha = 0;
		// Starting at 0 makes Update run the fade into the calibrate screen straight away.
		screenFadeFactor = 0; 

        //Shifting this bool to true every restart and level clear
		flag1 = true;
		flag2 = true;
		flag3 = true;
		flag4 = true;
		flag5 = true;

        userVolume = (PlayerPrefs.GetInt("SoundVolume") / 10f);

        // Devices that report less than 800 MB of memory switch the glass material to
        // mobileGlassShader with a grey colour.
        if(SystemInfo.systemMemorySize < 800)
        {
            glassMaterial.shader = mobileGlassShader;
            glassMaterial.SetColor("_Color",new Color(0.4f, 0.4f, 0.4f, 1));
        }

        RenderSettings.fog = true;

		craftControl = AircraftController.controller;
        if (craftControl != null)
        {
            craftControl.ResetFlightParameters();
        }
        if(PlayerPrefs.GetInt("Trees") == 1)
        {
            NGUITools.SetActive(terrainTrees,true);
        }

        deviceModel = SystemInfo.deviceModel;
        // The buy-full-game buttons on the win and fail screens are shown only when AdsEnabled is
        // 1.
        NGUITools.SetActive(buyFullGameLevelWinButton,PlayerPrefs.GetInt("AdsEnabled") == 1);
        NGUITools.SetActive(buyFullGameLevelFailButton,PlayerPrefs.GetInt("AdsEnabled") == 1);

    }

    /// <summary>
    /// Loads the level stored in PlayerPrefs, shapes the HUD for the difficulty mode, runs
    /// LevelCodeStart, then places the aircraft. Scripted levels use their start data; free flight
    /// uses a random start point, random weather and fixed radar icons. It ends by syncing the
    /// knobs, the rewind labels, the light positions and the camera.
    /// </summary>
    void Start()
    {
        print(SystemInfo.deviceModel);
        levelNum = PlayerPrefs.GetInt("LastLoadedLevel");
        chapterNum = PlayerPrefs.GetInt("LastLoadedChapter");
        // The analytics index has six slots per chapter: chapter 2 level 3 gives (2 - 1) * 6 + 3 =
        // 9.
        RecordAnalytics("Level Started", ((chapterNum - 1) * 6) + levelNum);
        // Levels 1 to 5 are scripted from ChapterData, and any higher number is free flight, where
        // currentChapter and currentLevel stay unset. Both stored numbers are 1-based: chapter 1
        // level 1 reads chapters[0].levelsData[0].
        if (levelNum < 6)
        {
            currentChapter = chapters[chapterNum - 1];
            currentLevel = currentChapter.levelsData[levelNum-1];
            currentCheckPoint = 0;
            previousCheckPoint = 0;
            // Only checkpoint 0 is enabled at the start. Update enables each later checkpoint when
            // the one before it triggers.
            currentLevel.checkPoints[currentCheckPoint].checkPointEnabled = true;
            NGUITools.SetActive(currentLevel.gameObject,true);
        }

        lastUpdateTime = -uiUpdateInterval;
		craftControl = AircraftController.controller;
		if(craftControl != null)
        {
			craftControl.ResetFlightParameters();
			
			// The label is disabled while its key changes and enabled again afterwards, so that it
			// picks up the new key, in the same way as UpdateNotification.
			levelCompleteModeText.enabled = false;
			if(craftControl.difficultyMode == DifficultyMode.Arcade)
            {
				// Easier modes hide the controls they do not simulate. Arcade hides yaw and
				// flaps, SemiSimulation hides flaps only.
				NGUITools.SetActive(yawSlider.gameObject,false);
				NGUITools.SetActive(flapsSlider.gameObject,false);
				levelCompleteModeSprite.spriteName = "Idealistic";
				levelCompleteModeText.key = "_LC_BRONZE";
                difficultyType = 1;
			}
            else if(craftControl.difficultyMode == DifficultyMode.SemiSimulation)
            {
                NGUITools.SetActive(flapsSlider.gameObject, false);
                levelCompleteModeSprite.spriteName = "Semi-Realistic";
				levelCompleteModeText.key = "_LC_SILVER";
                difficultyType = 2;
            }
            else if(craftControl.difficultyMode == DifficultyMode.TrueSimulation)
            {
				levelCompleteModeSprite.spriteName = "Realistic";
				levelCompleteModeText.key = "_LC_GOLD";
                difficultyType = 3;
            }
			levelCompleteModeText.enabled = true;

			// An aircraft with no landing gear transforms hides the whole landing gear control.
			if(craftControl.landingGearTransforms.Length == 0)
            {
				NGUITools.SetActive(landingGearKnob.parent.gameObject,false);
			}
		
			// LevelCodeStart runs before the aircraft is placed, so level changes such as thrust
			// limits, engine states and timers are in place for the first frame.
			LevelCodeStart();

			if(levelNum < 6)
            {
                // The arguments are, in order, the start transform, speed in knots, flaps, engine
                // thrust, brake state and landing gear value, all taken from the level data.
                craftControl.UpdateAircraftPos(
                    currentLevel.startPosition,
                    currentLevel.startSpeedInKnts,
                    currentLevel.startFlapsValue,
                    currentLevel.startEngineThrust,
                    currentLevel.startBrakeValue,
                    currentLevel.startLandingGearValue
                    );
                // A thunderstorm turns on the rain effect and sets fog from 0 to 10000.
                // UpdateDayNight, which is called next, then sets its own fog start distance.
                if (CameraControl.control && currentLevel.isThunderStorm)
                {
                    NGUITools.SetActive(CameraControl.control.rainStormEffect, true);
                    RenderSettings.fogStartDistance = 0;
                    RenderSettings.fogEndDistance = 10000;
                }
                UpdateDayNight(currentLevel.isDay);
            }
			else
            {
                // Random.Range on ints excludes the upper bound, so rolls 0 to 5 are equally
                // likely. A roll of 5 (one in six) gives a night storm, 4 gives a clear night, and
                // 0 to 3 give daytime.
                int weatherRoll = UnityEngine.Random.Range(0, 6);
                if(weatherRoll == 5)
                {
					NGUITools.SetActive(CameraControl.control.rainStormEffect, true);
                    RenderSettings.fogStartDistance = 0;
                    RenderSettings.fogEndDistance = 10000;
                    UpdateDayNight(false);
                }
                else if(weatherRoll == 4)
                {
                    UpdateDayNight(false);
                }
                else
                {
                    UpdateDayNight(true);
				}

                #region FreeRadarInitiation
                //free less. The targeting of landing areas is to be done by the user
                radarTargetSprite.enabled = false;
                //randomly choose statrting points in free flight
                //random radar icon insertions
//                radar destinations inserted in free flight mode
//                0 - airport landing
//                water landing
//                dirt landing
//                ship landing
//                lake landing
//                refuelling
//                search
//                rescue

                //radarSprites array varries in the inspector assigned.
                if (chapterNum == 2)
                {
                    // Chapters 2 and 7 start on water and chapter 6 on a dirt strip; all others
                    // use runways. Every free-flight start has speed, flaps and thrust at 0,
                    // brakes off and landing gear value 1.
                    int r = UnityEngine.Random.Range(0, waterStartPoints.Length);
                    craftControl.UpdateAircraftPos(waterStartPoints[r], 0, 0, 0, false, 1);
                    radarSprites[5].enabled = true;
                    radarSprites[6].enabled = true;
                }
                else if (chapterNum == 6)
                {
                    int r = UnityEngine.Random.Range(0, dirtRunWayStartPoints.Length);
                    craftControl.UpdateAircraftPos(dirtRunWayStartPoints[r], 0, 0, 0, false, 1);
                    radarSprites[0].enabled = true;
                    radarSprites[1].enabled = true;
                    radarSprites[2].enabled = true;
                    radarSprites[3].enabled = true;
                    radarSprites[4].enabled = true;
                    radarSprites[7].enabled = true;
                    radarSprites[8].enabled = true;
                }
                else if (chapterNum == 7)
                {
                    int r = UnityEngine.Random.Range(0, waterStartPoints.Length);
                    craftControl.UpdateAircraftPos(waterStartPoints[r], 0, 0, 0, false, 1);
                    radarSprites[0].enabled = true;
                    radarSprites[1].enabled = true;
                    radarSprites[2].enabled = true;
                    radarSprites[3].enabled = true;
                    radarSprites[4].enabled = true;
                    radarSprites[5].enabled = true;
                    radarSprites[6].enabled = true;
                    radarSprites[7].enabled = true;
                    radarSprites[8].enabled = true;
                }
                else
                {
                    int r = UnityEngine.Random.Range(0, runWayStartPoints.Length);
                    craftControl.UpdateAircraftPos(runWayStartPoints[r], 0, 0, 0, false, 1);
                    radarSprites[0].enabled = true;
                    radarSprites[1].enabled = true;
                    radarSprites[2].enabled = true;
                    radarSprites[3].enabled = true;
                    radarSprites[4].enabled = true;
                }
				// Setting this starts the notification banner animation now.
				lastNotificationTime = Time.time;
				#endregion
            }
            // The knobs and lights are synced to the aircraft's starting gear and brake state
            // before the first frame.
            UpdateLandingGearUI();
            UpdateBrakesUI();

            UpdateRewindButton();
			// Restores the camera that was stored when the previous attempt was won or failed, if
			// one is stored.
			UpdateCameraToLastIndex();

			float lightHeight = craftControl.thisTransform.position.y;
			Vector3 groundPoint = new Vector3(craftControl.thisTransform.position.x,0,craftControl.thisTransform.position.z);
			// The lights follow the aircraft at its height clamped to 2000..3001, directly above
			// its x and z. An aircraft at 500 puts them at 2000, and one at 5000 puts them at
			// 3001.
			lightHeight = Mathf.Clamp(lightHeight,2000f,3001f);
			sunLight.position = groundPoint + (Vector3.up * (lightHeight));
            moonLight.position = groundPoint + (Vector3.up * (lightHeight));
            // Applies the default chase camera to the aircraft before the first frame.
            if (craftControl.airCraft.AircraftCameras != null)
            {
                craftControl.airCraft.UpdateCameraType(AircraftController.CameraType.chase);
            }
		}
	}

    /// <summary>
    /// Switches the skybox, ambient light, fog, sun or moon light and cloud system. The night
    /// branch also sets isNight and turns on runway lights everywhere except chapter 14 level 3. At
    /// the end, cloud emission is scaled by device memory.
    /// </summary>
    public void UpdateDayNight(bool isDay)
    {
        if (isDay)
        {
            RenderSettings.fogStartDistance = 3000;
            RenderSettings.fogEndDistance = 10000;
            RenderSettings.skybox = daySky;
            RenderSettings.ambientLight = new Color(0.2941176470588235f, 0.2941176470588235f, 0.2941176470588235f);
            RenderSettings.fogColor = new Color(0.768627451f, 0.8588235294117647f, 0.9490196078431372f);
            NGUITools.SetActive(sunLight.gameObject, true);
            NGUITools.SetActive(moonLight.gameObject, false);
            gameClouds = dayClouds;
        }
        else
        {
            isNight = true;
            RenderSettings.fogStartDistance = 1000;
            RenderSettings.fogEndDistance = 10000;
            RenderSettings.skybox = nightSky;
            RenderSettings.ambientLight = new Color(0.09803922f, 0.23529412f, 0.39215687f);
            RenderSettings.fogColor = new Color(0.08627451f, 0.14509805f, 0.24313726f);
            NGUITools.SetActive(sunLight.gameObject, false);
            NGUITools.SetActive(moonLight.gameObject, true);

            gameClouds = nightClouds;

            // Sizes the lights for the current distance. The loop below then activates every light
            // with emission on, and the next per-frame UpdateRunwayLights turns emission off for
            // airports beyond 5000 units.
            UpdateRunwayLights();
            if (chapterNum == 14 && levelNum == 3)
            {
                lightning.NoRunwayLightsLevelLighning(true);
            }
            else
            {
                lightning.NoRunwayLightsLevelLighning(false);
                for (int i = 0; i < airports.Length; i++)
                {
                    for (int j = 0; j < airports[i].runwayLights.Length; j++)
                    {
                        NGUITools.SetActive(airports[i].runwayLights[j].gameObject, true);
                        airports[i].runwayLights[j].enableEmission = true;
                    }
                }
            }
        }
        // InverseLerp maps memory to 0..1: 284 MB or less gives 0 (no clouds), 2000 MB or more
        // keeps the full rate, and 1142 MB halves it. The rate is multiplied rather than set, so
        // each call scales the current value again.
        gameClouds.emissionRate *= Mathf.InverseLerp(284f, 2000f, SystemInfo.systemMemorySize);
    }
    #region z-Fight code
    /// <summary>
    /// Called every frame from Update. It lifts each runway and airport mesh with the aircraft's
    /// height above it so that distant surfaces stay above the terrain, shows airport meshes only
    /// within 8000 units, spins the control tower radars and then resizes runway lights.
    /// </summary>
    void FixRunwayZFightAndAirports()
    {
        #region Z-Fight runway vs terrain.
        for (int i = 0; i < runways.Length; i++)
        {
            float heightAbove = craftControl.thisTransform.position.y - runways[i].position.y;
            // For example, 1000 units above a runway lifts it 65 units. From 3000 up the lift
            // stays at 195, and below the runway it is 0.
            heightAbove = Mathf.Clamp(heightAbove, 0f, 3000f);
            runways[i].localPosition = new Vector3(runways[i].localPosition.x, heightAbove * 0.065f, runways[i].localPosition.z);
        }
        for (int i = 0; i < airports.Length; i++)
        {
            ToggleAirport(airports[i].airportMesh, (
                Vector3.SqrMagnitude(airports[i].airportMeshTransform.position - craftControl.thisTransform.position) < 64000000));
            float heightAbove = craftControl.thisTransform.position.y - airports[i].airportMeshTransform.position.y;
            heightAbove = Mathf.Clamp(heightAbove, 0f, 3000f);
            // Airport meshes lift by only 0.01 per unit of height, so at most 30.
            airports[i].airportMeshTransform.localPosition = new Vector3(airports[i].airportMeshTransform.localPosition.x, heightAbove * 0.01f, airports[i].airportMeshTransform.localPosition.z);
        }
        for (int i = 0; i < controlTowerRadars.Length; i++)
        {
            // 100 degrees per second in scaled time, so the radars stop while the game is paused.
            controlTowerRadars[i].Rotate(0, Time.deltaTime * 100f, 0, Space.Self);
        }
        #endregion
        UpdateRunwayLights();
    }

    void UpdateRunwayLights()
    {
        // Chapter 14 level 3 keeps its runway lights dark, so sizes and emission are never touched
        // there.
        if (chapterNum == 14 && levelNum == 3)
        {
            return;
        }
        if (isNight)
        {
            for (int i = 0; i < airports.Length; i++)
            {
                for (int j = 0; j < airports[i].runwayLights.Length; j++)
                {
                    // The distance is measured to the airport's transform, not to each light, so
                    // all lights of one airport share the same size.
                    Vector3 dist = 
                    craftControl.thisTransform.position - airports[i].thisTransform.position;
                    float sqrDistance = dist.sqrMagnitude;
                    // The size rises from 2 at the airport to 25 at 2500 units, then falls back to
                    // 2 at 5000. The first factor grows up to 2500 and the second drops between
                    // 2500 and 5000, both on squared distance. For example, at 1250 units the
                    // first factor is 0.25, giving 7.75.
                    float lightSize = Mathf.Lerp(2f, 25f, Mathf.InverseLerp(0, 2500f * 2500f, sqrDistance) * Mathf.InverseLerp(5000f * 5000f, 2500f * 2500f, sqrDistance));
                    airports[i].runwayLights[j].startSize = lightSize;
                    airports[i].runwayLights[j].enableEmission = sqrDistance < 5000f * 5000f;
                }
            }
        }
    }
    /// <summary>
    /// SetActive is called only when the state differs, so the per-frame check causes no repeated
    /// activation calls.
    /// </summary>
    public void ToggleAirport(GameObject airport, bool state)
    {
        if(airport.activeInHierarchy != state)
        {
            NGUITools.SetActive(airport,state);
        }
    }
    #endregion
    /// <summary>
    /// Each frame runs three stages: either the crashed-or-failed branch or the flying branch for
    /// the instruments, then the screen fade, then checkpoint progress, the level scripts, the
    /// notification banner and the back key.
    /// </summary>
    void Update()
    {
		if(craftControl == null)
        {
			craftControl = AircraftController.controller;
		}
        else if ((craftControl.crashed || levelFailed) && !levelWin)
        {
            FixRunwayZFightAndAirports();
			if (levelFailed && levelFailedScreen.activeInHierarchy)
			{
				//pause action
				Time.timeScale = Mathf.Clamp01(Time.timeScale - (Time.deltaTime * 0.5f));
			}
			// A level-rule failure opens the failed screen at once. A crash waits
			// levelFailWaitTime after crashTime.
			if (levelFailed || Time.time > craftControl.crashTime + levelFailWaitTime)
			{
				//check if ads/buy full/ no internet screens are present then don't do anything,
				//else stop the game and move to level failed screen
				if (!levelFailedScreen.activeInHierarchy && !noInternetScreen.activeInHierarchy && !adsScreen.activeInHierarchy && !buyFullGameScreen.activeInHierarchy && !noRewindScreen.activeInHierarchy)
				{
					// This counts every failure, and a second event marks the ones caused by a
					// crash rather than by a level rule.
					RecordAnalytics("Level Failed", ((chapterNum - 1) * 6) + levelNum);
					if (!levelFailed)
					{
						RecordAnalytics("Level Failed Bcoz Crashed", ((chapterNum - 1) * 6) + levelNum);
					}
					previousScreen = currentScreen;
					previousScreenPanel = currentScreenPanel;
					currentScreen = levelFailedScreen;
					currentScreenPanel = levelFailedScreenPanel;

					NGUITools.SetActive(currentScreen, true);
					currentScreenPanel.alpha = 0;
					screenFadeFactor = 0;

					// When the saved RewindCounter is above 0, a rewind is possible and the
					// chapter is below 12, one RewindCounter is spent and the restart and menu
					// buttons and their background are hidden. This preference is separate from
					// the RewindAdCounter behind rewindCounter.
					if (PlayerPrefs.GetInt("RewindCounter") > 0 && craftControl.IsRewindPossible() && chapterNum<12)
					{
						NGUITools.SetActive(restartButton, false);
						NGUITools.SetActive(menuButton, false);
						NGUITools.SetActive(restartScreenBG, false);
						PlayerPrefs.SetInt("RewindCounter", PlayerPrefs.GetInt("RewindCounter") - 1);
						PlayerPrefs.Save();
					}
					else
					{
						NGUITools.SetActive(restartButton, true);
						NGUITools.SetActive(menuButton, true);
						NGUITools.SetActive(restartScreenBG, true);
					}
				}
			}
            if (levelFailedFlag)
            {
                levelFailedFlag = false;
                // Stores the camera type plus 1, so that 0 can mean nothing stored.
                // UpdateCameraToLastIndex subtracts the 1 and then writes -1.
                PlayerPrefs.SetInt("LastCameraIndex", craftControl.airCraft.GetCameraType() + 1);
                PlayerPrefs.Save();
                // The overview camera is used while the failed screen is up. UpdateCameraToLastIndex
                // restores the stored camera after a rewind or in the next scene.
                craftControl.airCraft.UpdateCameraType(AircraftController.CameraType.overview);
				// The interstitial is requested only for crashes, not for level-rule failures.
				if (PluginManager.manager && !levelFailed)
                {
					if (PluginManager.manager.ShowInterstitialAd(false))
                    {
                        RecordAnalytics("Interstitial Ad Displayed", ((chapterNum - 1) * 6) + levelNum);
                    }
                }
            }
        }
        else if (!craftControl.crashed)
        {
            // Time with no contact surface counts toward the flying experience saved on leaving
            // the scene.
            if (craftControl.contactSurface == null)
            {
                airTime += Time.deltaTime;
            }
            FixRunwayZFightAndAirports();
            float lightHeight = craftControl.thisTransform.position.y;
            Vector3 groundPoint = new Vector3(craftControl.thisTransform.position.x, 0, craftControl.thisTransform.position.z);
            lightHeight = Mathf.Clamp(lightHeight, 2000f, 3001f);
            sunLight.position = groundPoint + (Vector3.up * (lightHeight));
            moonLight.position = groundPoint + (Vector3.up * (lightHeight));

            gameTime += Time.deltaTime;
            // Remaining seconds, rounded and clamped. With failTime 180 and gameTime 59.6 it shows
            // 120, written as 2:00; 65 s shows as 1:05.
            int currentTime = Mathf.Clamp(Mathf.RoundToInt(failTime - gameTime), 0, 100000);
            if (lastTime != currentTime)
            {
                int timeMinutes = currentTime / 60;
                int timeSeconds = currentTime % 60;

                timerLabel.text = timeMinutes + ":" + (timeSeconds < 10f ? "0" : string.Empty) + timeSeconds;
                lastTime = currentTime;
            }

			// Knobs move between local y 53.66 at factor 0 and -45 at factor 1. The lights show
			// only when the factor is exactly 1.
			landingGearLight.enabled = craftControl.landingGearFactor == 1;
            landingGearKnob.localPosition = Vector3.Lerp(new Vector3(9.4f, 53.66f, 0), new Vector3(9.4f, -45f, 0), craftControl.landingGearFactor); 

			brakesLight.enabled = craftControl.brackingFactor == 1;
            brakesKnob.localPosition = Vector3.Lerp(new Vector3(9.4f, 53.66f, 0), new Vector3(9.4f, -45f, 0), craftControl.brackingFactor);

			// Below take-off speed the stall light shows; at or above it the take-off light shows.
			if (craftControl.speedInKnts < craftControl.takingOffSpeedInKnts)
            {
                takeOffLight.enabled = false;
                stallLight.enabled = true;
            }
            else
            {
                takeOffLight.enabled = true;
                stallLight.enabled = false;
            }
            // The number labels are throttled to uiUpdateInterval, and each label is only
            // rewritten when its rounded value changes.
            if (Time.time > lastUpdateTime + uiUpdateInterval)
            {
                lastUpdateTime = Time.time;
                int roundedSpeed = Mathf.RoundToInt(craftControl.speedInKnts);
                int roundedAlt = Mathf.RoundToInt(craftControl.altitudeInFts);
				Vector3 dirVec = Vector3.zero;
				if(radarTargetPosition)
                {
					dirVec = radarTargetPosition.position - craftControl.thisTransform.position;
				}
				// The height difference is dropped, so the distance is measured over the ground.
				dirVec = new Vector3(dirVec.x,0,dirVec.z);
				distToTarget = Mathf.RoundToInt(dirVec.magnitude)*0.000621371f;				
                if (roundedSpeed != previousSpeed)
                {
                    if (speedoMeterMalfunction)
                    {
                        speedText.text = "SPEED : --- ";
                    }
                    else
                    {
                        speedText.text = "SPEED : " + roundedSpeed + " Knots";
                    }
                    previousSpeed = roundedSpeed;
                }
                if (roundedAlt != previousAlt)
                {
                    altitudeText.text = "ALTITUDE : " + roundedAlt + " Ft";
                    previousAlt = roundedAlt;
                }
				if (distToTarget != previousDistToTarget)
				{
					// Shown to two decimals only while the target icon is on, otherwise as a dash.
					// For example, 2.34567 becomes 235 / 100 = 2.35.
					headingText.text = radarTargetSprite.enabled ? (((Mathf.RoundToInt(distToTarget * 100f))/100f) + string.Empty)  : "-" ;
					previousDistToTarget = distToTarget;
				}						
            }
            //rotate compass card as per aircraft current heading
            radarBG.localRotation = Quaternion.Euler(0, 0, craftControl.headingInDegrees);
            //sweep animation
            radarSweep.Rotate(0, 0, Time.deltaTime * radarSweepSpeed);

            artificialHorizonBG.localRotation = Quaternion.Slerp(artificialHorizonBG.localRotation, Quaternion.Euler(0, 0, craftControl.bankAngle), Time.unscaledDeltaTime * artificialHorizonSpeed);
            // The horizon rolls with bankAngle and shifts along its rolled up direction by 66
            // units times the nose angle over 90 degrees. A nose at +45 shifts it 33 units, and a
            // negative angle shifts it the other way.
            artificialHorizonBG.localPosition = Vector3.Slerp(artificialHorizonBG.localPosition, Quaternion.Euler(0, 0, craftControl.bankAngle) * Vector3.up * 66 * Mathf.Sign(craftControl.noseAngle) * Mathf.InverseLerp(0, 90, Mathf.Abs(craftControl.noseAngle)), Time.unscaledDeltaTime * artificialHorizonSpeed);
            // The pitch scale moves 1.9 units per degree of nose angle, so 10 degrees gives 19.
            artificialHorizonScale.localPosition = Vector3.Slerp(artificialHorizonScale.localPosition, new Vector3(0, 1.9f * craftControl.noseAngle, 0), Time.unscaledDeltaTime * artificialHorizonSpeed);

            //radar target is enabled by checkpoints, we have to update the game manager here
            //what target to point out in the radar, on basis on which screen is being displayed on
            //keep a new pair of transform variables which will change over game time. If no update condition remains
            //false, then the target will stick to the previous one.
            if (radarTargetPosition)
            {
                Vector3 radarOffset = (radarTargetPosition.position - craftControl.thisTransform.position);
                //y coords are horizontal
                radarOffset = new Vector3(radarOffset.x, radarOffset.z, 0);
                //rotate this dir vector by radarBg rotation so as to appropriately show it on the radar card
                radarOffset = radarBG.localRotation * radarOffset;
                // At the default scale a target 300000 units away maps to 30. At 1000000 it would
                // be 100 and is clamped to the rim at 98 below.
                radarOffset /= radarScale;
                //clamp the values in a radius of 98 (for a 2d assignment), radar background is 196 units wide
                radarOffset = Vector3.ClampMagnitude(radarOffset, 98);

                radarTargetTransform.localPosition = radarOffset;
            }
            //Radar sprites code here
           
            for (int i = 0; i < radarSprites.Length; i++)
            {
                //        0 - airport landing
                //        1 - water landing
                //        2 - dirt landing
                //        3 - ship landing
                //        4 - lake landing
                //        5 - refuelling
                //        6 - search
                //        7 - rescue
                if(radarSprites[i].enabled)
                {
                    // The same mapping as the main target. Only enabled sprites are moved, so
                    // disabled entries may lack valid targets.
                    Vector3 radarOffset = (radarSpriteTargets[i].position - craftControl.thisTransform.position);
                    radarOffset = new Vector3(radarOffset.x, radarOffset.z, 0);
                    radarOffset = radarBG.localRotation * radarOffset;
                    radarOffset /= radarScale;
                    radarOffset = Vector3.ClampMagnitude(radarOffset, 98);
                    radarSpriteTransforms[i].localPosition = radarOffset;
                }
            }

            //calibrate screen animation update
            if (calibrateScreen.activeInHierarchy)
            {
                // Ten times the in-flight rate, used as a fixed step per second by RotateTowards
                // and MoveTowards rather than as a fraction.
                float previewSpeed = artificialHorizonSpeed * 10;
                // A raw roll input of 1 turns the preview by -90 degrees. A raw pitch of 1 shifts
                // it 120 units and moves the scale 261 units (2.9 * 90); a pitch of 0.5 gives 60
                // and 130.5.
                cSartificialHorizonBG.localRotation = Quaternion.RotateTowards(cSartificialHorizonBG.localRotation, Quaternion.Euler(0, 0, -craftControl.rawRollInput * 90), Time.unscaledDeltaTime * previewSpeed);
                cSartificialHorizonBG.localPosition = Vector3.MoveTowards(cSartificialHorizonBG.localPosition, Quaternion.Euler(0, 0, -craftControl.rawRollInput * 90) * Vector3.up * 120 * Mathf.Sign(craftControl.rawPitchInput) * Mathf.InverseLerp(0, 90, Mathf.Abs(craftControl.rawPitchInput * 90)), Time.unscaledDeltaTime * previewSpeed);
                cSartificialHorizonScale.localPosition = Vector3.MoveTowards(cSartificialHorizonScale.localPosition, new Vector3(0, 2.9f * craftControl.rawPitchInput * 90, 0), Time.unscaledDeltaTime * previewSpeed);

                // Calibration finishes only once the preview scale is back within about 3.9 units
                // of centre (squared length under 15). The flag is cleared first so that this
                // fires once.
                if (calibrationDone && Vector3.SqrMagnitude(cSartificialHorizonScale.localPosition) < 15f)
                {
                    calibrationDone = false;
                    OnCalibrateDoneClick();
                }

            }
        }
        //various screen animations are handeled by this system
        if (screenFadeFactor < 1f)
        {
            // The fade uses unscaled time so that it runs while paused. In the first half the old
            // panel goes from 1 to 0, in the second half the new one goes from 0 to 1; at speed 2
            // a whole transition takes 0.5 s.
            screenFadeFactor += Time.unscaledDeltaTime * screenFadeSpeed;
            if (screenFadeFactor >= 1f)
            {
                // At the end of the fade the old screen is switched off and both alphas snap to
                // their final values. Only then are pending menu loads or restarts carried out, so
                // the black screen is fully shown first.
                NGUITools.SetActive(previousScreen, false);
                previousScreenPanel.alpha = 0;
                currentScreenPanel.alpha = 1;
                if (loadMenu)
                {
                    Time.timeScale = 1;
                    loadMenu = false;
                    if (craftControl)
                    {
                        // The aircraft object is destroyed before MainMenu loads; a restart
                        // instead only resets its flight parameters.
                        Destroy(craftControl.gameObject);
                    }
                    UpdateExperience();
                    Application.LoadLevel("MainMenu");
                }
                if (levelRestart)
                {
                    Time.timeScale = 1;
                    levelRestart = false;
                    if (craftControl)
                    {
                        craftControl.ResetFlightParameters();
                    }
                    UpdateExperience();
                    Application.LoadLevel("Game");
                }
            }
            else
            {
                previousScreenPanel.alpha = Mathf.InverseLerp(0.5f, 0, screenFadeFactor);
                currentScreenPanel.alpha = Mathf.InverseLerp(0.5f, 1f, screenFadeFactor);
            }
        }
        // The background dims as the HUD fades: a HUD alpha of 1 gives 0, and a hidden HUD gives
        // 0.5.
        backGroundPanel.alpha = 0.5f * Mathf.Abs(gameHUDPanel.alpha - 1);
         // With the HUD hidden, for example on the pause screen, the listener drops to a quarter
         // of userVolume.
         AudioListener.volume = Mathf.Clamp(gameHUDPanel.alpha, 0.25f, 1) * userVolume;

        //I have currentCheckPoint as current check point, and since the player is also on a check point
        //This special check point is "0th" check point
        if (levelNum < 6 && !levelFailed && (currentCheckPoint < currentLevel.checkPoints.Length) && currentLevel.checkPoints[currentCheckPoint].checkPointTriggered)
        {
            // The last checkpoint is the goal; earlier ones advance. An advance enables and clears
            // the next checkpoint before LevelCodeUpdate sees the new index in this same frame.
            if (craftControl != null && !craftControl.crashed && currentCheckPoint < (currentLevel.checkPoints.Length - 1))
            {
                // An empty message shows no banner and plays no sound, but the radar update and
                // the advance still happen.
                if (string.Empty != currentLevel.checkPoints[currentCheckPoint].notificationMessage)
                {
                    lastNotificationTime = Time.time;
                    //if notification needed is a prePlanned one, then start with "_"
                    if (currentLevel.checkPoints[currentCheckPoint].notificationMessage.Contains("_"))
                    {
                        UpdateNotification(currentLevel.checkPoints[currentCheckPoint].notificationMessage);
                    }
                    else
                    {
                        notificationText.text = currentLevel.checkPoints[currentCheckPoint].notificationMessage;
                    }
                    notificationSound.Play();
                }
                //enable radar icon on checkpoint trigger
                UpdateRadarPos(
                    currentLevel.checkPoints[currentCheckPoint].updateRadar,
                    currentLevel.checkPoints[currentCheckPoint].radarUpdateTransform
                    );
                currentCheckPoint++;
                currentLevel.checkPoints[currentCheckPoint].checkPointEnabled = true;
                currentLevel.checkPoints[currentCheckPoint].checkPointTriggered = false;
            }
            // A crashed aircraft wins only if the win had started before the crash.
            else if (levelWin || craftControl == null || !craftControl.crashed)
            {
                // boolean to initiate some level win actions
                levelWin = true;
                // The win waits until the final checkpoint has held for levelCompleteWaitTime and
                // no fade is running.
                if (Time.time > lastCheckTime + levelCompleteWaitTime && screenFadeFactor >= 1)
                {
                    //time slower
                    if (levelCompleteScreen.activeInHierarchy || rateUsScreen.activeInHierarchy)
                    {
                        // The same gradual slowdown as on the failed screen, applied while the
                        // result or rate-us screen is shown.
                        Time.timeScale = Mathf.Clamp01(Time.timeScale - (Time.deltaTime * 0.5f));
                    }
					if (levelCompleteScreenFlag)
					{
						levelCompleteScreenFlag = false;
						previousScreen = currentScreen;
						previousScreenPanel = currentScreenPanel;
						RecordAnalytics("Level Completed", ((chapterNum - 1) * 6) + levelNum);
                        ///Post level complete rate us management
                        ///Check if the level is beyond tutorial, sessin counter is greater than 4
                        ///check if game was already rated or not, and check if intertnet is available
                        if (chapterNum > 1 && PlayerPrefs.GetInt("PlayCount") > 4 && PlayerPrefs.GetInt("AlreadyRated") == 0 && Application.internetReachability != NetworkReachability.NotReachable)
                        {
                            currentScreen = rateUsScreen;
                            currentScreenPanel = rateUsPanel;
                            //prevent auto occurance of this screen, user should be able to see it regularly.
                            PlayerPrefs.SetInt("PlayCount",0);
                            PlayerPrefs.Save();
                        }
                        else
                        {
                            currentScreen = levelCompleteScreen;
                            currentScreenPanel = levelCompleteScreenPanel;
                        }
						NGUITools.SetActive(currentScreen, true);
						currentScreenPanel.alpha = 0;
						screenFadeFactor = 0;
                        
						// The medal value: 1 for Arcade, 2 for SemiSimulation, 3 otherwise,
						// matching the bronze, silver and gold keys chosen in Start.
						int diffType = 0;
						if(craftControl.difficultyMode == DifficultyMode.Arcade)
							diffType = 1;
						else if( craftControl.difficultyMode == DifficultyMode.SemiSimulation)
							diffType = 2;
						else
							diffType=3;
						
						// CH<chapter>LV<level> holds the best medal. It is created at 0 and only
						// ever raised, so replaying on an easier mode never lowers it.
						if(!PlayerPrefs.HasKey("CH"+chapterNum+"LV"+levelNum))
						{
							PlayerPrefs.SetInt("CH"+chapterNum+"LV"+levelNum,0);
							PlayerPrefs.Save();
						}
						if( PlayerPrefs.GetInt("CH"+chapterNum+"LV"+levelNum) < diffType)
							PlayerPrefs.SetInt("CH"+chapterNum+"LV"+levelNum,diffType);
                        
                        // prog counts five levels per chapter plus one, so it points at the next
                        // level: chapter 3 level 2 gives 2 * 5 + 2 + 1 = 13. LevelProgress is only
                        // raised, never lowered.
                        int prog = (((chapterNum - 1) * 5) + levelNum + 1);
                        // Each completion adds one play. The rate-us check above needs more than
                        // 4, and showing that screen resets the count to 0.
                        PlayerPrefs.SetInt("PlayCount",PlayerPrefs.GetInt("PlayCount") + 1);
                        if (PlayerPrefs.GetInt("LevelProgress") < prog)
                        {
                            PlayerPrefs.SetInt("LevelProgress", prog);
                        }
						PlayerPrefs.Save();

						// When all five levels of the chapter are stored at 3, the TrueSimulation
						// medal, the chapter's achievement is reported at 100 percent. The
						// callbacks ignore the result, and chapters 13 and 14 report nothing.
						if( PlayerPrefs.GetInt("CH"+chapterNum+"LV1")==3 && PlayerPrefs.GetInt("CH"+chapterNum+"LV2")==3 && PlayerPrefs.GetInt("CH"+chapterNum+"LV3")==3 && PlayerPrefs.GetInt("CH"+chapterNum+"LV4")==3 && PlayerPrefs.GetInt("CH"+chapterNum+"LV5")==3)
						{
							if( chapterNum==1)
							{
								Social.ReportProgress("YOUR_ACHIEVEMENT_ID_CHAPTER_1",100f,(bool success) => {
									return;
								});
							}
							else if( chapterNum==2)
							{
								Social.ReportProgress("YOUR_ACHIEVEMENT_ID_CHAPTER_2",100f,(bool success) => {
									return;
								});
							}
							else if( chapterNum==3)
							{
								Social.ReportProgress("YOUR_ACHIEVEMENT_ID_CHAPTER_3",100f,(bool success) => {
									return;
								});
							}
							else if( chapterNum==4)
							{
								Social.ReportProgress("YOUR_ACHIEVEMENT_ID_CHAPTER_4",100f,(bool success) => {
									return;
								});
							}
							else if( chapterNum==5)
							{
								Social.ReportProgress("YOUR_ACHIEVEMENT_ID_CHAPTER_5",100f,(bool success) => {
									return;
								});
							}
							else if( chapterNum==6)
							{
								Social.ReportProgress("YOUR_ACHIEVEMENT_ID_CHAPTER_6",100f,(bool success) => {
									return;
								});
							}
							else if( chapterNum==7)
							{
								Social.ReportProgress("YOUR_ACHIEVEMENT_ID_CHAPTER_7",100f,(bool success) => {
									return;
								});
							}
							else if( chapterNum==8)
							{
								Social.ReportProgress("YOUR_ACHIEVEMENT_ID_CHAPTER_8",100f,(bool success) => {
									return;
								});
							}
							else if( chapterNum==9)
							{
								Social.ReportProgress("YOUR_ACHIEVEMENT_ID_CHAPTER_9",100f,(bool success) => {
									return;
								});
							}
							else if( chapterNum==10)
							{
								Social.ReportProgress("YOUR_ACHIEVEMENT_ID_CHAPTER_10",100f,(bool success) => {
									return;
								});
							}
							else if( chapterNum==11)
							{
								Social.ReportProgress("YOUR_ACHIEVEMENT_ID_CHAPTER_11",100f,(bool success) => {
									return;
								});
							}
							else if( chapterNum==12)
							{
								Social.ReportProgress("YOUR_ACHIEVEMENT_ID_CHAPTER_12",100f,(bool success) => {
									return;
								});
							}
						}
                    }
				}
				// Runs once per win: it stores the camera and switches to the overview camera, as
				// the fail path does.
				if (levelCompleteFlag)
                {
                    levelCompleteFlag = false;
                    PlayerPrefs.SetInt("LastCameraIndex", craftControl.airCraft.GetCameraType() + 1);
                    PlayerPrefs.Save();
                    craftControl.airCraft.UpdateCameraType(AircraftController.CameraType.overview);

					if(PluginManager.manager)
					{
						// This lets every level of chapter 3 onward, and levels 2 to 5 of chapters
						// 1 and 2, request the ad; level 1 of chapters 1 and 2 never does.
						if(chapterNum > 2 || (chapterNum > 1 && levelNum > 1) || (chapterNum > 0 && levelNum > 1))
						if (PluginManager.manager.ShowInterstitialAd(true))	
						{
							RecordAnalytics("Interstitial Ad Displayed",((chapterNum-1)*6) + levelNum);
						}
					}
                }
            }
        }
        else
        {
            // Keeping lastCheckTime current here means the completion wait always starts counting
            // at the first frame the final checkpoint is triggered.
            lastCheckTime = Time.time;
        }

        ///LevelCodeUpdate is an Update time function for codes of levels. The paramters changing per frame are updated
        ///via this function. Mostly check point triggers happen combined with this function.
        LevelCodeUpdate();

        // Copied after LevelCodeUpdate, so the transition tests there see each advance for exactly
        // one frame.
        previousCheckPoint = currentCheckPoint;
        if(Time.time < lastNotificationTime + notificationShowInterval)
        {
            // openFactor rises over the first 1/4.5 s and closeFactor falls over the last 1/4.5 s,
            // widening the banner from 80 to 457 and back. The text shows only while both are 1:
            // with a 2 s interval, from about 0.22 s to 1.78 s.
            float openFactor = Mathf.Clamp01((Time.time - lastNotificationTime) * 4.5f);
            float closeFactor = Mathf.Clamp01((4.5f) * Mathf.Clamp01(lastNotificationTime + notificationShowInterval - Time.time));
            if(openFactor>0)
            {
                notificationBG.width = Mathf.RoundToInt(Mathf.Lerp(80, 457, openFactor));
            }
            if(closeFactor<1)
            {
                notificationBG.width = Mathf.RoundToInt(Mathf.Lerp(80, 457, closeFactor));
            }
            if(openFactor==1&&closeFactor==1)
            {
                notificationText.enabled = true;
            }
            else
            {
                notificationText.enabled = false;
            }
            notificationExclamtion.localScale = Vector3.one ;
        }
        else
        {
            if(notificationBG.width!=80)
            {
                notificationBG.width = 80;
            }
			// While closed, the icon pulses between scale 0.875 and 1.125, since PingPong runs
			// between 0 and 0.25.
			notificationExclamtion.localScale = Vector3.one * (1.125f - Mathf.PingPong(Time.time,0.25f));
        }
		// The back key acts on the first panel in this order that is fully shown, so it does
		// nothing while a fade is part-way through.
		if(Input.GetKeyUp(KeyCode.Escape))
		{
			if(gameHUDPanel.alpha == 1)
			{
				OnPauseClick();
			}
			else if(pauseScreenPanel.alpha == 1)
			{
				OnResumeClick();
			}
			else if(levelCompleteScreenPanel.alpha == 1)
			{
				OnMenuClick();
			}
			else if(levelFailedScreenPanel.alpha == 1)
			{
				OnMenuClick();
			}
			else if(calibrateScreenPanel.alpha == 1)
			{
				OnCalibrateNowClick();
			}
			else if(rateUsPanel.alpha == 1)
			{
				OnRateUsClick("no");
			}
			else if(noInternetPanel.alpha == 1 || adsPanel.alpha == 1)
			{
				AdNoButtonClick();
			}
		}
    }

    /// <summary>
    /// changeCamera acts as a request that lasts one frame: OnCameraClick sets it and this clears
    /// it after every Update has run.
    /// </summary>
    void LateUpdate()
    {
        if (craftControl)
        {
            craftControl.changeCamera = false;
        }
    }

	/// <summary>
	/// Adds airTime to the saved FlyingExperience string, kept with two decimals, and reports the
	/// total cut to whole units to the leaderboard. Stored "12.50" plus 3.256 becomes "15.76" and
	/// reports 15. If the stored string doesn't parse, nothing is saved and 0 is reported.
	/// </summary>
	void UpdateExperience()
	{
		float expValue = 0f;
		if(PlayerPrefs.HasKey("FlyingExperience"))
		{
			if(float.TryParse(PlayerPrefs.GetString("FlyingExperience"),out expValue))
			{
				expValue += airTime;
				PlayerPrefs.SetString("FlyingExperience",string.Format("{0:0.00}",expValue));
				PlayerPrefs.Save();
			}
		}
		else
		{
			expValue += airTime;
			PlayerPrefs.SetString("FlyingExperience",string.Format("{0:0.00}",expValue));
			PlayerPrefs.Save();
		}

		Social.ReportScore((long)expValue, "YOUR_LEADERBOARD_ID_FLYING_EXPERIENCE", (bool success) => {
			return;
		});
	}

    /// <summary>
    /// Leaving the app pauses the game only while the HUD is fully shown and neither the win nor
    /// the fail handling has started.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus && gameHUDPanel.alpha == 1 && levelCompleteFlag && levelFailedFlag)
        {
            OnPauseClick();
        }
    }

    #region UI functions
    void UpdateNotification(string message)
    {
        // Turning the localizer off and on around the key change makes it apply the new key.
        notificationLocalization.enabled = false;
        notificationLocalization.key = message;
        notificationLocalization.enabled = true;
    }
    /// <summary>
    /// Ignored during a fade. After a crash it does not pause but moves crashTime back 2 s, so with
    /// the default wait the failed screen opens next frame; during a scripted win it skips the rest
    /// of the completion wait; otherwise it freezes time and fades to the pause screen.
    /// </summary>
    public void OnPauseClick()
    {
        if (screenFadeFactor >= 1)
        {
            if(craftControl && craftControl.crashed)
            {
                craftControl.crashTime = Time.time - 2f;
            }
            else if(levelNum<6 && levelWin)
            {
                lastCheckTime = Time.time - levelCompleteWaitTime;
            }
			else
            {
				Time.timeScale = 0;
            	previousScreen = currentScreen;
            	previousScreenPanel = currentScreenPanel;
            	currentScreen = pauseScreen;
            	currentScreenPanel = pauseScreenPanel;
            	NGUITools.SetActive(currentScreen, true);
            	currentScreenPanel.alpha = 0;
            	screenFadeFactor = 0;
            }
        }
    }
    /// <summary>
    /// Restores time and always fades to the HUD, whichever screen is current.
    /// </summary>
    public void OnResumeClick()
    {
        if (screenFadeFactor >= 1)
        {
			Time.timeScale = 1;
			previousScreen = currentScreen;
            previousScreenPanel = currentScreenPanel;
            currentScreen = gameHUD;
            currentScreenPanel = gameHUDPanel;
            NGUITools.SetActive(currentScreen, true);
            currentScreenPanel.alpha = 0;
            screenFadeFactor = 0;
        }
    }
    /// <summary>
    /// Saves the next level and fades to black, and when the fade ends Update reloads Game or loads
    /// MainMenu. After level 5, or level 4 in chapter 14, level 1 of the next chapter is stored,
    /// capped at 14, and the menu opens: chapter 3 level 5 stores chapter 4, while chapter 14 level
    /// 4 stores chapter 14 again.
    /// </summary>
    public void OnContinueClick()
    {
        if (screenFadeFactor >= 1)
        {
			Time.timeScale = 1;
			previousScreen = currentScreen;
            previousScreenPanel = currentScreenPanel;
            currentScreen = blackScreen;
            currentScreenPanel = blackScreenPanel;
            NGUITools.SetActive(currentScreen, true);
            currentScreenPanel.alpha = 0;
            screenFadeFactor = 0;
            // Rewind history is cleared before the scene changes, so a new attempt starts with no
            // rewind data.
            craftControl.ClearRewindData();
            if (levelNum >= 5 || (levelNum >= 4 && chapterNum == 14))
            {
                PlayerPrefs.SetInt("LastLoadedLevel",1);
				PlayerPrefs.SetInt("LastLoadedChapter",Mathf.Min(14,chapterNum+1));
                PlayerPrefs.Save();
                loadMenu = true;
            }
            else
            {
				PlayerPrefs.SetInt("LastLoadedLevel", levelNum + 1);
				PlayerPrefs.SetInt("LastLoadedChapter",Mathf.Min(14,chapterNum));
				PlayerPrefs.Save();
                levelRestart = true;
            }
        }
    }
    /// <summary>
    /// Fades to black and reloads Game once the fade ends; Update restores timeScale to 1 at that
    /// point.
    /// </summary>
    public void OnRestartClick()
    {
        if (screenFadeFactor >= 1)
        {
            previousScreen = currentScreen;
            previousScreenPanel = currentScreenPanel;
            currentScreen = blackScreen;
            currentScreenPanel = blackScreenPanel;
            NGUITools.SetActive(currentScreen, true);
            currentScreenPanel.alpha = 0;
            screenFadeFactor = 0;
            levelRestart = true;
            craftControl.ClearRewindData();
        }
    }
    public void OnCalibrateClick()
    {
        if (screenFadeFactor >= 1)
        {
            previousScreen = currentScreen;
            previousScreenPanel = currentScreenPanel;
            currentScreen = calibrateScreen;
            currentScreenPanel = calibrateScreenPanel;
            NGUITools.SetActive(currentScreen, true);
            currentScreenPanel.alpha = 0;
            screenFadeFactor = 0;
            // Clearing the flag stops an earlier calibration from finishing this one at once.
            calibrationDone = false;
        }
    }
    /// <summary>
    /// Doesn't change screens itself: Update calls OnCalibrateDoneClick once the preview gauge
    /// settles.
    /// </summary>
    public void OnCalibrateNowClick()
    {
        if (craftControl)
        {
            craftControl.Calibration();
            calibrationDone = true;
        }
    }
    public void OnNotificationButtonclick()
    {
		// Reopens the banner only when it is already closed, so clicks while it is open don't
		// restart the animation.
		if(Time.time > lastNotificationTime + notificationShowInterval)
        {
			lastNotificationTime = Time.time;
		}
    }
    public void OnCalibrateDoneClick()
    {
        if (screenFadeFactor >= 1)
        {
            previousScreen = currentScreen;
            previousScreenPanel = currentScreenPanel;
            // The first call goes to the HUD and starts time. Later calls return to the pause
            // screen, where time stays frozen.
            if (levelStartCalibration)
            {
				levelStartCalibration = false;
                currentScreen = gameHUD;
                currentScreenPanel = gameHUDPanel;
				Time.timeScale = 1;
            }
            else
            {
                currentScreen = pauseScreen;
                currentScreenPanel = pauseScreenPanel;
            }
            NGUITools.SetActive(currentScreen, true);
            currentScreenPanel.alpha = 0;
            screenFadeFactor = 0;
        }
    }
    
    /// <summary>
    /// Fades to black; when the fade ends Update destroys the aircraft, saves flying time and loads
    /// MainMenu.
    /// </summary>
    public void OnMenuClick()
    {
        if (screenFadeFactor >= 1)
        {
            previousScreen = currentScreen;
            previousScreenPanel = currentScreenPanel;
            currentScreen = blackScreen;
            currentScreenPanel = blackScreenPanel;
            NGUITools.SetActive(currentScreen, true);
            currentScreenPanel.alpha = 0;
            screenFadeFactor = 0;
            loadMenu = true;

            craftControl.ClearRewindData();
        }
    }

    public void OnCameraClick()
    {
        if (craftControl && !craftControl.crashed)
        {
            craftControl.changeCamera = true;
        }
    }

	public void OnBrakeButtonPress()
	{
		brakePressStartTime = Time.time;
	}
	/// <summary>
	/// A press and release within 1 s counts as a click; a longer hold does nothing here.
	/// </summary>
	public void OnBrakeButtonRelease()
	{
		if(Time.time < (brakePressStartTime + 1f))
		{
			OnBrakesButtonClick();
		}
	}
    public void OnBrakesButtonClick()
    {
        if (craftControl && !craftControl.crashed)
        {
            if (craftControl.takeUserInput)
            {
                craftControl.BrakeButtonClick();
            }
        }
    }
    /// <summary>
    /// Snaps the knob to an end from brakeInput, while the per-frame update in Update lerps it by
    /// brackingFactor.
    /// </summary>
    public void UpdateBrakesUI()
    {
        if(craftControl && !craftControl.crashed)
        {
		    brakesLight.enabled = craftControl.brakeInput;
		    brakesKnob.localPosition = new Vector3(9.4f,brakesLight.enabled ? -45 : 53.66f,0);
        }
    }

	public void OnLGButtonPress()
	{
		landingGearPressStartTime = Time.time;
	}
	/// <summary>
	/// Same tap rule as the brake button: only releases within 1 s of the press toggle the gear.
	/// </summary>
	public void OnLGButtonRelease()
	{
		if(Time.time < (landingGearPressStartTime + 1f))
		{
			OnLandingGearButtonClick();
		}
	}
    public void OnLandingGearButtonClick()
    {
        if (craftControl && !craftControl.crashed)
        {
            if (craftControl.takeUserInput)
            {
                craftControl.LandingGearButtonClick();
            }
        }
    }
    public void UpdateLandingGearUI()
    {
        if(craftControl && !craftControl.crashed)
        {
			landingGearLight.enabled = craftControl.landingGearFactor == 1;
            landingGearKnob.localPosition = Vector3.Lerp(new Vector3(9.4f, 53.66f, 0), new Vector3(9.4f, -45f, 0), craftControl.landingGearFactor);
        }
    }
    /// <summary>
    /// The labels show the remaining count in brackets, for example (3), only when ads are enabled;
    /// otherwise they are blank.
    /// </summary>
    public void UpdateRewindButton()
    {
        if(PlayerPrefs.GetInt("AdsEnabled") == 0)
        {
			rewindLabel1.text = string.Empty;
			rewindLabel2.text = string.Empty;
		}
		else
		{
			rewindLabel1.text = "(" + rewindCounter + ")";
			rewindLabel2.text = "(" + rewindCounter + ")";
		}
    }
    public void OnSkipLevelButtonClick()
    {
		// Shows a rewarded ad. Progress is saved the same way as a completion, but no medal is
		// given (the rating stays at least 0), then the game moves on. When ads are disabled it
		// moves on at once and shows no ad.
		bool rewardedAdAvailable = HZIncentivizedAd.isAvailable("default");
		bool noInternet = false;
		// With no ad ready and ads not disabled, the click does nothing.
		if(rewardedAdAvailable || noInternet || PluginManager.disableAds)
		{
			if(noInternet || PluginManager.disableAds)
			{
				OnContinueClick();
				return;
			}
			// The listener runs when the ad reports a state. Only the complete result saves
			// progress and continues, so an ad closed early leaves the player on the current
			// screen.
			HZIncentivizedAd.AdDisplayListener listener = delegate(string adState, string adTag) {
				//This section is called after incentivized ad is shown
				if (adState.Equals("incentivized_result_complete")) {
					if(!PlayerPrefs.HasKey("CH"+ chapterNum +"LV"+ levelNum))
					{
						PlayerPrefs.SetInt("CH"+ chapterNum +"LV"+ levelNum,0);
						PlayerPrefs.Save();
					}
					if( PlayerPrefs.GetInt("CH"+ chapterNum +"LV"+ levelNum) < 0)
					{
						PlayerPrefs.SetInt("CH"+ chapterNum +"LV"+ levelNum,0);
					}
					// The same next-level progress formula as a normal completion, but the medal
					// key is only created at 0 and never raised.
					int prog = (((chapterNum - 1) * 5) + levelNum + 1);
					
					PlayerPrefs.SetInt("PlayCount",PlayerPrefs.GetInt("PlayCount") + 1);
					if (PlayerPrefs.GetInt("LevelProgress") < prog)
					{
						PlayerPrefs.SetInt("LevelProgress", prog);
					}
					PlayerPrefs.Save();

					//On ad completion, refresh the ad request
					HZIncentivizedAd.fetch("default");
					OnContinueClick();
					//Skip the current scene
				}
			};
			//Set the displaylistener, and show ad
			
			HZIncentivizedAd.setDisplayListener(listener);
			HZIncentivizedAd.show("default");
		}
    }
    /// <summary>
    /// Grants defaultRewindCount more rewinds after a completed rewarded ad, or at once when ads
    /// are disabled, then fades back to the failed screen if the level failed or crashed, else to
    /// the pause screen. With no ad ready it shows the no internet screen and remembers where to
    /// return.
    /// </summary>
    public void AdYesButtonClick()
    {
		bool rewardedAdAvailable = HZIncentivizedAd.isAvailable("default");
		bool noInternet = false;
		if(rewardedAdAvailable || noInternet || PluginManager.disableAds)
		{
			if(noInternet || PluginManager.disableAds)
			{
				// When AdsEnabled is 0 the setter stores defaultRewindCount whatever the sum is.
				rewindCounter += defaultRewindCount;
				UpdateRewindButton();
				previousScreen = currentScreen;
				previousScreenPanel = currentScreenPanel;
				currentScreen = (levelFailed || craftControl.crashed) ? levelFailedScreen : pauseScreen;
				currentScreenPanel = (levelFailed || craftControl.crashed) ? levelFailedScreenPanel : pauseScreenPanel;
				NGUITools.SetActive(currentScreen, true);
				currentScreenPanel.alpha = 0;
				screenFadeFactor = 0;
				return;
			}
			HZIncentivizedAd.AdDisplayListener listener = delegate(string adState, string adTag) {
				//This section is called after incentivized ad is shown
				if (adState.Equals("incentivized_result_complete")) {
					rewindCounter += defaultRewindCount;
					UpdateRewindButton();
					previousScreen = currentScreen;
					previousScreenPanel = currentScreenPanel;
					currentScreen = (levelFailed || craftControl.crashed) ? levelFailedScreen : pauseScreen;
					currentScreenPanel = (levelFailed || craftControl.crashed) ? levelFailedScreenPanel : pauseScreenPanel;
					NGUITools.SetActive(currentScreen, true);
					currentScreenPanel.alpha = 0;
					screenFadeFactor = 0;
					//On ad completion, refresh the ad request
					HZIncentivizedAd.fetch("default");
				}
			};			
			HZIncentivizedAd.setDisplayListener(listener);
			HZIncentivizedAd.show("default");
		}
		else
		{
			previousScreen = currentScreen;
			previousScreenPanel = currentScreenPanel;
			panelBeforeNoInternetScreen = currentScreenPanel;
			currentScreen = noInternetScreen;
			currentScreenPanel = noInternetPanel;
			NGUITools.SetActive(currentScreen, true);
			currentScreenPanel.alpha = 0;
			screenFadeFactor = 0;
		}
    }
    /// <summary>
    /// Closes the ad offer and returns to the failed screen if the level failed or crashed,
    /// otherwise to the pause screen.
    /// </summary>
    public void AdNoButtonClick()
    {
        previousScreen = currentScreen;
        previousScreenPanel = currentScreenPanel;
        currentScreen = (levelFailed || craftControl.crashed) ? levelFailedScreen : pauseScreen;
        currentScreenPanel = (levelFailed || craftControl.crashed) ? levelFailedScreenPanel : pauseScreenPanel;
        NGUITools.SetActive(currentScreen, true);
        currentScreenPanel.alpha = 0;
        screenFadeFactor = 0;
    }
    /// <summary>
    /// Returns to the panel saved by AdYesButtonClick or BuyFullGameYesClick, using that panel's
    /// gameObject as the screen.
    /// </summary>
    public void NoInternetScreenOkButton()
    {
        previousScreen = currentScreen;
        previousScreenPanel = currentScreenPanel;
        currentScreen = panelBeforeNoInternetScreen.gameObject;
        currentScreenPanel = panelBeforeNoInternetScreen;
        NGUITools.SetActive(currentScreen, true);
        currentScreenPanel.alpha = 0;
        screenFadeFactor = 0;
    }
    public void OnRewindClick()
    {
		RecordAnalytics("Rewind Button Clicked",((chapterNum-1)*6) + levelNum);
		// Chapter 13 levels 4 and 5 and chapter 14 level 1 never rewind; they show the no-rewind
		// screen even while a fade is running.
		if((chapterNum == 13 && levelNum == 4) || (chapterNum == 13 && levelNum == 5) || (chapterNum == 14  && levelNum == 1))
		{
			previousScreen = currentScreen;
			previousScreenPanel = currentScreenPanel;
			currentScreen = noRewindScreen;
			currentScreenPanel = noRewindPanel;
			NGUITools.SetActive(currentScreen, true);
			currentScreenPanel.alpha = 0;
			screenFadeFactor = 0;
			return;
		}

		if (craftControl && screenFadeFactor >= 1)
        {
            if (rewindCounter > 0)
            {
                // On a successful rewind the game returns to the HUD, restarts time, winds
                // gameTime back, re-applies an engine-off emergency and clears the fail state so
                // that fail handling can run again.
                if (craftControl.RewindData())
                {
                    previousScreen = currentScreen;
                    previousScreenPanel = currentScreenPanel;
                    currentScreen = gameHUD;
                    currentScreenPanel = gameHUDPanel;
                    NGUITools.SetActive(currentScreen, true);
                    currentScreenPanel.alpha = 0;
                    screenFadeFactor = 0;
                    Time.timeScale = 1;
                    // If GetRewindTime returns 8 at gameTime 100, the timer resumes from 92, so
                    // timed levels get those seconds back.
                    gameTime -= craftControl.GetRewindTime();
                    if (enginesTurnedOffEmergency)
                    {
                        craftControl.UpdateEngineState(Engine.EngineState.Off, -1);
                    }
                    levelFailed = false;
                    levelFailedFlag = true;
					// The decrement goes through the setter, so with ads off the count stays at
					// defaultRewindCount.
					rewindCounter--;
                    UpdateRewindButton();
                    UpdateCameraToLastIndex();
                }
            }
            else
            {
                // With no rewinds left, the ad offer opens instead.
                previousScreen = currentScreen;
                previousScreenPanel = currentScreenPanel;
                currentScreen = adsScreen;
                currentScreenPanel = adsPanel;
                NGUITools.SetActive(currentScreen, true);
                currentScreenPanel.alpha = 0;
                screenFadeFactor = 0;
            }
        }
    }
    /// <summary>
    /// Any button returns to the level complete screen. Only "Rate" opens the store page and sets
    /// AlreadyRated, which stops the prompt from appearing again.
    /// </summary>
    public void OnRateUsClick(string button)
    {
        previousScreen = currentScreen;
        previousScreenPanel = currentScreenPanel;
        currentScreen = levelCompleteScreen;
        currentScreenPanel = levelCompleteScreenPanel;
        NGUITools.SetActive(currentScreen, true);
        currentScreenPanel.alpha = 0;
        screenFadeFactor = 0;

        if (button.Equals("Rate"))
        {
            Application.OpenURL("market://details?id=com.example.avionflightsimulator");
            PlayerPrefs.SetInt("AlreadyRated", 1);
            PlayerPrefs.Save();
        }
    }
    #endregion
    public void PlayPassThroughRingSound()
    {
        passThroughRingSound.Play();
    }
    /// <summary>
    /// Ignored when updateRadar is false, leaving the current target as it is. A null target hides
    /// the icon but keeps radarTargetPosition, so the radar offset keeps tracking the old transform
    /// while the distance label shows a dash.
    /// </summary>
    public void UpdateRadarPos(bool updateRadar, Transform radarTarget)
    {
        if (craftControl && updateRadar)
        {
            if (radarTarget)
            {
                radarTargetSprite.enabled = true;
                radarTargetPosition = radarTarget;
            }
            else
            {
                radarTargetSprite.enabled = false;
            }
        }
    }
    /// <summary>
    /// The stored value is the camera type plus one, so 0 or -1 means none. Using it writes -1 so
    /// that it applies only once; a stored 3 restores camera type 2.
    /// </summary>
    public void UpdateCameraToLastIndex()
    {
        int storedCameraIndex = PlayerPrefs.GetInt("LastCameraIndex");
        if(storedCameraIndex>0)
        {
            PlayerPrefs.SetInt("LastCameraIndex",-1);
            PlayerPrefs.Save();
            craftControl.airCraft.UpdateCameraType(storedCameraIndex-1);
        }
    }

	public void GooglePlusButtonClick()
	{
		Application.OpenURL("http://plus.social.example/studio/");
	}
	public void FacebookButtonClick()
	{
		Application.OpenURL("http://www.social.example/pages/studio");
	}
    public void BuyFullGameButtonClick()
    {
        previousScreen = currentScreen;
        previousScreenPanel = currentScreenPanel;
        currentScreen = buyFullGameScreen;
        currentScreenPanel = buyFullGamePanel;
        NGUITools.SetActive(currentScreen, true);
        currentScreenPanel.alpha = 0;
        screenFadeFactor = 0;
    }
    /// <summary>
    /// Offline, it shows the no internet screen. Online, it starts the purchase through
    /// PluginManager when one exists and fades straight back to the result screen without waiting
    /// for the outcome.
    /// </summary>
    public void BuyFullGameYesClick()
    {
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            previousScreen = currentScreen;
            previousScreenPanel = currentScreenPanel;
			panelBeforeNoInternetScreen = currentScreenPanel;
            currentScreen = noInternetScreen;
            currentScreenPanel = noInternetPanel;
            NGUITools.SetActive(currentScreen, true);
            currentScreenPanel.alpha = 0;
            screenFadeFactor = 0;
        }
        else
        {
            if (PluginManager.manager)
            {
                PluginManager.manager.BuyFullGame();
            }
            BuyFullGameNoClick();
        }
    }
    /// <summary>
    /// Goes back to the level complete screen after a win, otherwise to the failed screen.
    /// </summary>
    public void BuyFullGameNoClick()
    {
        if (levelWin)
        {
            previousScreen = currentScreen;
            previousScreenPanel = currentScreenPanel;
            currentScreen = levelCompleteScreen;
            currentScreenPanel = levelCompleteScreenPanel;
            NGUITools.SetActive(currentScreen, true);
            currentScreenPanel.alpha = 0;
            screenFadeFactor = 0;
        }
        else
        {
            previousScreen = currentScreen;
            previousScreenPanel = currentScreenPanel;
            currentScreen = levelFailedScreen;
            currentScreenPanel = levelFailedScreenPanel;
            NGUITools.SetActive(currentScreen, true);
            currentScreenPanel.alpha = 0;
            screenFadeFactor = 0;
        }
    }
    // level specific code for various levels of code
    private void LevelCodeStart()
    {
		// Every level starts with the full thrust range of 0 to 1; chapter 1 level 4 narrows it
		// later.
		craftControl.UpdatEngineThrustLimits(0,1);

		// Chapters 13 and 14 switch on the level critical components at indexes 2 to 6.
		// LevelCodeUpdate later turns some of them off again in chapter 13 level 4 and chapter 14
		// level 2.
		if(chapterNum == 13 || chapterNum == 14)
		{
			NGUITools.SetActive(craftControl.levelCriticalComponents[4],true);
			craftControl.levelCriticalComponents[3].GetComponent<Engine>().enabled = true;
			craftControl.levelCriticalComponents[6].GetComponent<Engine>().enabled = true;
			craftControl.levelCriticalComponents[2].particleSystem.enableEmission = true;
			craftControl.levelCriticalComponents[5].particleSystem.enableEmission = true;
		}
		if(chapterNum == 1)
		{
			if(levelNum == 1)
            {
                // In TrueSimulation the first checkpoint's message is replaced with a different
                // key.
                if(difficultyType == 3)
                {
                    currentLevel.checkPoints[0].notificationMessage = "_G_C1_L1_N1_SM";
                }
			}
		}
		else if(chapterNum == 3)
        {
            if(levelNum == 3)
            {
				// Chapter 12 level 4 swaps to the same sprite when its brake failure starts.
				brakesLight.spriteName = "Red Light";
            }
            else if( levelNum == 4)
            {
				for (int i = 0; i < craftControl.airplaneWheels.Length; i++)
                {
					WheelBrake wB = craftControl.airplaneWheels[i].GetComponent<WheelBrake>();
					if (wB)
					{
						wB.ResetBrakeTorque();
					}
				}
            }
		}
		else if(chapterNum==4)
        {
            if(levelNum == 4)
            {
                NGUITools.SetActive(topTimer,true);
				// Timed levels show the top timer and set failTime in seconds, so 180 here starts
				// the display at 3:00.
				failTime = 180f;
            }
		}
        else if(chapterNum == 5)
        {
            if(levelNum == 5)
            {
                NGUITools.SetActive(landingGearHUD,false);
            }
        }
		else if(chapterNum == 7)
        {
            if(levelNum == 2 )
            {
			    NGUITools.SetActive(topTimer,true);
				failTime = 190f;
            }
		}
		else if(chapterNum == 8)
        {
            if(levelNum == 3 )
            {
				craftControl.ResetEngines();
				craftControl.UpdateEngineState(Engine.EngineState.Running,1);
				NGUITools.SetActive(topTimer,true);
			    failTime = 150f;
            }
            else if(levelNum == 5)
            {
                // These starting values are the base that LevelCodeUpdate scales down in this
                // level.
                startRollSensitivity = craftControl.tiltRollSensitivity;
                startPitchSensitivity = craftControl.tiltPitchSensitivity;
            }
		}
		else if(chapterNum == 10)
        {
            if(levelNum == 4 )
            {
				NGUITools.SetActive(topTimer,true);
			    failTime = 165f;
            }
		}
		else if(chapterNum == 11)
        {
            if(levelNum == 3)
            {
				craftControl.ResetEngines();
				craftControl.UpdateEngineState(Engine.EngineState.Running,0);
                NGUITools.SetActive(craftControl.jetParticleSystems[1].gameObject,true);
            }
		}
		else if(chapterNum == 12)
        {
			if(levelNum == 4)
            {
                for (int i = 0; i < craftControl.airplaneWheels.Length; i++)
                {
					WheelBrake wB = craftControl.airplaneWheels[i].GetComponent<WheelBrake>();
					if (wB)
					{
						// 35000 is also the torque LevelCodeUpdate restores at the end of this
						// level's brake sequence.
						wB.BrakeTorque = 35000;
					}
				}
            }
			if(levelNum ==5)
            {
                NGUITools.SetActive(topTimer,true);
			    failTime = 365f;
            }
		}
		else if(chapterNum == 13)
        {
			if(levelNum == 1)
            {
				NGUITools.SetActive(topTimer,true);
			    failTime = 180f;
            }
			else if(levelNum == 3)
            {
				NGUITools.SetActive(topTimer,true);
			    failTime = 135f;
            }
            else if(levelNum == 5)
            {
				cameraButtonCollider.enabled = false;
				// Input starts blocked, and LevelCodeUpdate keeps it blocked while checkpoint 0 or
				// 1 is current.
				craftControl.takeUserInput = false;
            }
		}
		else if(chapterNum == 14)
        {
            if(levelNum == 3)
            {
				RenderSettings.ambientLight *= 0.5f;
				moonLight.light.intensity *= 0.5f;
				RenderSettings.fogColor = new Color(0.0859375f, 0.125f, 0.1875f);

				for (int i = 0; i < airports.Length; i++)
				{
					for(int j=0; j<airports[i].runwayLights.Length; j++)
					{
						// The lights stay dark for the whole level because both UpdateDayNight and
						// UpdateRunwayLights skip chapter 14 level 3.
						airports[i].runwayLights[j].enableEmission = false;
						airports[i].runwayLights[j].Clear();
					}
				}

            }
            else if(levelNum == 4)
            {
                NGUITools.SetActive(landingGearHUD,false);
            }
		}
    }

    /// <summary>
    /// Per-frame scripts for individual levels, chosen by chapter and level number. Most rules fire
    /// on a transition (previousCheckPoint to currentCheckPoint, true for one frame) or while a
    /// checkpoint is current, and many set checkPointTriggered themselves when a stop or landing
    /// condition holds, so Update advances or finishes the level on the next frame. One-shot
    /// actions are guarded by flag1 to flag5.
    /// </summary>
    private void LevelCodeUpdate()
    {
		if(chapterNum == 1)
		{
			if(levelNum == 1)
            {
                if(previousCheckPoint==0 && currentCheckPoint==1)
                {
                    NGUITools.SetActive(thrustTransparentSlider.gameObject,true);
                    if (difficultyType == 3)
                    {
                        NGUITools.SetActive(flapsTrasnaprentSlider.gameObject, true);
                    }
                }
                if(currentCheckPoint==1)
                {
				    // The guide slides up once per second: Time.time minus RoundToInt(Time.time -
				    // 0.5) is the fraction of the current second, so at 3.25 s it is a quarter of
				    // the way up.
				    thrustTransparentSlider.localPosition = Vector3.Lerp(new Vector3(10.5f,-120f,0), new Vector3(10.5f,132f,0), Time.time - Mathf.RoundToInt(Time.time - 0.5f));
                    flapsTrasnaprentSlider.localPosition = Vector3.Lerp(new Vector3(0,-108f,0), new Vector3(0,108f,0), Time.time - Mathf.RoundToInt(Time.time - 0.5f));
                }
                if(previousCheckPoint==1 && currentCheckPoint==2)
                {
                    NGUITools.SetActive(phoneModel.gameObject,true);
                    NGUITools.SetActive(thrustTransparentSlider.gameObject,false);
                    if(difficultyType == 3)
                    {
                        NGUITools.SetActive(flapsTrasnaprentSlider.gameObject, false);
                    }
                }
                if(currentCheckPoint==2)
                {
                    phoneModel.localRotation =  Quaternion.Euler(0,-90,90);
                    // The phone rocks between -30 and +30 degrees about x, at 30 degrees per
                    // second, starting each frame from the same base rotation.
                    phoneModel.localRotation =  Quaternion.Euler(Mathf.PingPong(Time.time*30f,60f) - 30f,0 , 0) *phoneModel.localRotation;
                }
                if(currentCheckPoint==2 && currentLevel.checkPoints[currentCheckPoint].checkPointTriggered)
                {
                    NGUITools.SetActive(phoneModel.gameObject,false);
                }
            }
            else if(levelNum == 2)
            {
                if(previousCheckPoint==0 && currentCheckPoint==1)
                {
                    NGUITools.SetActive(phoneModel.gameObject,true);
                }
                if(currentCheckPoint==1)
                {
                    phoneModel.localRotation =  Quaternion.Euler(0,-90,90);
                    // The same rocking, but about z.
                    phoneModel.localRotation =  Quaternion.Euler(0, 0,Mathf.PingPong(Time.time*30f,60f) - 30f ) *phoneModel.localRotation;
                }
                if(previousCheckPoint==1 && currentCheckPoint==2)
                {
                    NGUITools.SetActive(phoneModel.gameObject,false);
                }
            }
			else if(levelNum == 4)
            {
                if(previousCheckPoint==0 && currentCheckPoint==1)
                {
                    NGUITools.SetActive(thrustTransparentSlider.gameObject,true);
					// Thrust is capped at 0.55 from checkpoint 1, and the step from checkpoint 3
					// to 4 restores the full range.
					craftControl.UpdatEngineThrustLimits(0,0.55f);
                }
                if(currentCheckPoint==1)
                {
				    thrustTransparentSlider.localPosition = Vector3.Lerp(new Vector3(10.5f,-120f,0), new Vector3(10.5f,-20f,0), Time.time - Mathf.RoundToInt(Time.time - 0.5f));
                }
                if(previousCheckPoint==1 && currentCheckPoint==2)
                {
                    // Arcade gets one message key and the other modes another, and the yaw hint is
                    // shown as the phone model or the yaw slider to match.
                    if(difficultyType == 1)
                    {
                        UpdateNotification("_G_C1_L4_N2_AR");
                    }
                    else
                    {
                        UpdateNotification("_G_C1_L4_N2_SM");
                    }
                    NGUITools.SetActive(thrustTransparentSlider.gameObject,false);
                    if(difficultyType == 1)
                    {
                        NGUITools.SetActive(phoneModel.gameObject,true);
                    }
                    else
                    {
                        NGUITools.SetActive(yawTransparentSlider.gameObject,true);
                    }
                }
                if(currentCheckPoint==2)
                {
                    if(difficultyType == 1)
                    {
                        phoneModel.localRotation =  Quaternion.Euler(0,-90,90);
                        phoneModel.localRotation =  Quaternion.Euler(0,0, Mathf.PingPong(Time.time*30f,60f) - 30f) * phoneModel.localRotation;
                        // The hint hides once the yaw input goes past 0.1 either way.
                        if(phoneModel.gameObject.activeInHierarchy && Mathf.Abs(craftControl.yawInput)>0.1f)
                        {
                            NGUITools.SetActive(phoneModel.gameObject,false);
                        }
                    }
                    else
                    {
						// The yaw guide slides between x -100 and 100, taking one second each way.
						yawTransparentSlider.localPosition = Vector3.Lerp(new Vector3(-100,009.7f,0), new Vector3(100,9.7f,0), Mathf.PingPong(Time.time,1f));
                        if(yawTransparentSlider.gameObject.activeInHierarchy && Mathf.Abs(craftControl.yawInput)>0.1f)
                        {
                            NGUITools.SetActive(yawTransparentSlider.gameObject,false);
                        }
                    }
                }
                if(previousCheckPoint==2 && currentCheckPoint==3)
                {
                    if(difficultyType == 1)
                    {
                        NGUITools.SetActive(phoneModel.gameObject,false);
                    }
                    else
                    {
                        NGUITools.SetActive(yawTransparentSlider.gameObject,false);
                    }
                }
                if(previousCheckPoint==3 && currentCheckPoint==4)
                {
					craftControl.UpdatEngineThrustLimits(0,1);
                }
            }
			else if(levelNum == 5)
            {
                if(previousCheckPoint == 1 && currentCheckPoint == 2)
                {
                    NGUITools.SetActive(brakeTransparentSlider.gameObject,true);
                }
                if(currentCheckPoint==2)
                {
                    // The brake guide moves along the knob's travel until the braking factor
                    // passes 0.5.
                    brakeTransparentSlider.localPosition = Vector3.Lerp(new Vector3(9.4f, 53.66f, 0), new Vector3(9.4f, -45f, 0), Mathf.PingPong(Time.time,1f));
                    if(brakeTransparentSlider.gameObject.activeInHierarchy && craftControl.brackingFactor > 0.5f)
                    {
                        NGUITools.SetActive(brakeTransparentSlider.gameObject,false);
                    }
                }
            }
		}
		else if(chapterNum == 2)
		{
			if(levelNum == 5)
            {
				if(previousCheckPoint== 1 && currentCheckPoint == 2)
				{
					NGUITools.SetActive(craftControl.levelEffects[0],true);
				}
				if(previousCheckPoint == 2 && currentCheckPoint == 3)
                {
                    // Engines switch off for good, so a rewind has to switch them off again; that
                    // is why enginesTurnedOffEmergency is set.
                    craftControl.UpdateEngineState(Engine.EngineState.Off,-1);
                    enginesTurnedOffEmergency = true;
					NGUITools.SetActive(throttleHUD,false);
                    ParticleSystem engineSmoke = craftControl.levelEffects[0].GetComponent<ParticleSystem>();
                    if (engineSmoke)
                    {
                        engineSmoke.Stop();
                    }
				}
                // Checkpoint 4 completes when the aircraft stops below 5 knots without crashing.
                if(currentCheckPoint == 4 && craftControl.speedInKnts < 5f && !craftControl.crashed)
                {
                    currentLevel.checkPoints[currentCheckPoint].checkPointTriggered = true;
                }
            }
        }
		else if(chapterNum == 3)
        {
            if(levelNum == 2)
            {
                if(previousCheckPoint == 1 && currentCheckPoint == 2 && flag1 )
				{
					flag1 = false;
                    NGUITools.SetActive(craftControl.levelEffects[0],true);
					NGUITools.SetActive(yawHUD,false);

					radarSprites[0].enabled = true;
					radarSprites[1].enabled = true;
					radarSprites[2].enabled = true;
					radarSprites[3].enabled = true;
					radarSprites[4].enabled = true;
				}
				// Layer 10 is the layer that runwayLayer selects, and the stop must happen on it,
				// below 10 knots.
				if(craftControl.contactSurface && craftControl.contactSurface.gameObject.layer == 10 && currentCheckPoint == 2 && craftControl.speedInKnts < 10f && !craftControl.crashed)
                {
                    currentLevel.checkPoints[currentCheckPoint].checkPointTriggered = true;
                }
            }
            else if(levelNum == 3)
            {
                if(previousCheckPoint == 0 && currentCheckPoint == 1 && flag1)
				{
					flag1 = false;
					// At checkpoint 1 the brake torque drops to a tenth and the gear break speed
					// to 11. At checkpoint 2, touching a surface not on layer 10 multiplies the
					// torque by 30, so 1000 becomes 100 and then 3000.
					craftControl.terrainLandingGearBreakSpeed = 11;
					for (int i = 0; i < craftControl.airplaneWheels.Length; i++)
					{
						WheelBrake wB = craftControl.airplaneWheels[i].GetComponent<WheelBrake>();
						if (wB)
						{
							wB.BrakeTorque = wB.BrakeTorque/10f;
						}
					}
				}
				if( currentCheckPoint == 2 && flag2 && craftControl.contactSurface && craftControl.contactSurface.gameObject.layer != 10)
				{
					flag2 = false;
					for (int i = 0; i < craftControl.airplaneWheels.Length; i++)
					{
						WheelBrake wB = craftControl.airplaneWheels[i].GetComponent<WheelBrake>();
						if (wB)
						{
							wB.BrakeTorque = wB.BrakeTorque *30f;
						}
					}
				}
				// A stop below 10 knots off layer 10 swaps the message key and starts a 2 s wait;
				// a stop on layer 10 triggers at once. Once checkPointWaitTime has passed since
				// checkPointStartTime, the rule below triggers on any slow stop.
				if(craftControl.speedInKnts < 10f && currentCheckPoint == 2 && !craftControl.crashed)
                {
                    if(craftControl.contactSurface && craftControl.contactSurface.gameObject.layer != 10 )
                    {
                        currentLevel.checkPoints[currentCheckPoint].checkPointTriggered = true;
                        currentLevel.checkPoints[currentCheckPoint].notificationMessage = "_G_C3_L3_N3_2";
                        checkPointStartTime = Time.time;
                        checkPointWaitTime = 2f;
                    }
                    else if(craftControl.contactSurface && craftControl.contactSurface.gameObject.layer == 10 )
                    {
                        currentLevel.checkPoints[currentCheckPoint].checkPointTriggered = true;
                        checkPointStartTime = Time.time;
                    }
                }
                if(craftControl.speedInKnts < 10f && currentCheckPoint == 2 && Time.time > checkPointStartTime + checkPointWaitTime && !craftControl.crashed)
                {
                    currentLevel.checkPoints[currentCheckPoint].checkPointTriggered = true;
                }
            }
        }
		else if(chapterNum == 4)
        {
            if(levelNum == 4)
            {
                if(currentCheckPoint == 3)
                {
                    // Subtracting deltaTime at checkpoint 3 cancels the addition in Update, so the
                    // timer stands still there.
                    gameTime-= Time.deltaTime;
                }
                // Running out of time sets levelFailed, which Update turns into the failed screen
                // without the crash wait.
                if(!levelWin &&gameTime >= failTime)
                {
                    levelFailed = true;
                }
            }
			else if(levelNum == 5)
            {
				if(levelNum == 5 && previousCheckPoint == 0 && currentCheckPoint == 1 && flag1)
				{
					flag1 = false;
                    NGUITools.SetActive(craftControl.levelEffects[0],true);
                    craftControl.UpdateEngineState(Engine.EngineState.Off,-1);
                    enginesTurnedOffEmergency = true;
					NGUITools.SetActive(throttleHUD,false);
				}
            }
		}
        else if(chapterNum == 5)
        {
            if(levelNum == 2)
            {
                if(previousCheckPoint == 1 && currentCheckPoint == 2 && flag1)
                {
                    flag1 = false;
                    // checkPointStartTime and checkPointWaitTime make checkpoint 2 trigger 5 s
                    // after the transition frame.
                    checkPointStartTime = Time.time;
                    checkPointWaitTime = 5f;//time needed for audio to finish play
                }
                if(currentCheckPoint == 2 && Time.time > checkPointStartTime+checkPointWaitTime)
                {
                    currentLevel.checkPoints[currentCheckPoint].checkPointTriggered = true;
                }
            }
            else if(levelNum == 3)
            {
                // Fails when above 750 ft while the HUD is fully shown, so time on pause screens
                // or during fades doesn't count.
                if(!levelWin && craftControl.altitudeInFts > 750f && gameHUDPanel.alpha > 0.99f)
                {
                    levelFailed = true;
                }
            }
            else if(levelNum == 5)
            {
                if(previousCheckPoint == 0 && currentCheckPoint == 1 && flag1)
				{
					flag1 = false;
					radarSprites[0].enabled = true;
					radarSprites[1].enabled = true;
					radarSprites[2].enabled = true;
					radarSprites[3].enabled = true;
					radarSprites[4].enabled = true;
                    craftControl.levelEffects[0].SetActive(true);
                    levelTempPS = craftControl.levelEffects[0].GetComponent<ParticleSystem>();
                    // The effect starts with no emission; while checkpoint 1 is current the rate
                    // follows ground speed.
                    levelTempPS.emissionRate=0;
				}
				if(currentCheckPoint == 1)
				{
					// Emission grows from 0 at 10 knots to 200 at take-off speed: with a take-off
					// speed of 120, 65 knots gives 100. The ray starts 5 units above the aircraft
					// and is 5 long, so it finds a layer-10 collider only down to the aircraft's
					// origin.
					float speedFactor = Mathf.InverseLerp(10, craftControl.takingOffSpeedInKnts, craftControl.speedInKnts) * 200f;
					if(Physics.Raycast(craftControl.thisTransform.position + Vector3.up*5f,-Vector3.up,5f,runwayLayer.value))
					{
                        if (!craftControl.levelEffects[0].activeInHierarchy)
                        {
                            craftControl.levelEffects[0].SetActive(true);
                        }
						levelTempPS.emissionRate = speedFactor;
					}
					else
					{
						levelTempPS.emissionRate = 0;
					}
				}
                if(currentCheckPoint == 1 && craftControl.speedInKnts < 5f && !craftControl.crashed)
                {
                    currentLevel.checkPoints[currentCheckPoint].checkPointTriggered = true;
                }
            }
        }
		else if(chapterNum == 6)
        {
            if(levelNum == 4)
            {
                if(currentCheckPoint == 2 && craftControl.speedInKnts < 5f && !craftControl.crashed)
                {
                    // The aircraft must stop within 250 units of checkpoint 0's radar transform;
                    // squared lengths are compared to avoid a square root.
                    Vector3 dist = craftControl.thisTransform.position - currentLevel.checkPoints[0].radarUpdateTransform.position;
                    if(dist.sqrMagnitude < 250f*250f)
                    {
                        currentLevel.checkPoints[currentCheckPoint].checkPointTriggered = true;
                    }
                }
            }
            else if(levelNum == 5)
            {
                 if(previousCheckPoint == 1 && currentCheckPoint == 2 && flag1)
                 {
                     flag1 = false;
                     NGUITools.SetActive(craftControl.levelEffects[0],true);
                     NGUITools.SetActive(craftControl.levelEffects[1],true);
                     checkPointStartTime = Time.time;
                     // The two smoke effects stop 12 s after they appear.
                     checkPointWaitTime = 12f;
                 }
                 if(!flag1 && flag2 && Time.time > checkPointStartTime + checkPointWaitTime)
                 {
                     flag2 = false;
                     ParticleSystem engineSmoke = craftControl.levelEffects[0].GetComponent<ParticleSystem>();
                     if (engineSmoke )
                     {
                         engineSmoke.Stop();
                     }
                     engineSmoke = craftControl.levelEffects[1].GetComponent<ParticleSystem>();
                     if (engineSmoke )
                     {
                         engineSmoke.Stop();
                     }
                 }
            }
        }
		else if(chapterNum == 7 && !craftControl.crashed)
        {
             if(levelNum == 2)
             {
                 if(currentCheckPoint == 3)
                 {
                     gameTime-= Time.deltaTime;
                 }
                 if(!levelWin && gameTime >= failTime)
                 {
                     levelFailed = true;
                 }
             }
			 else if(levelNum == 3)
             {
                 if(currentCheckPoint==1 && flag1)
				 {
					flag1 = false;
					craftControl.levelEffects[0].SetActive(true);
					levelTempPS = craftControl.levelEffects[0].GetComponent<ParticleSystem>();
                    levelTempPS.emissionRate = 0;
				 }
				 if(currentCheckPoint==4 && previousCheckPoint == 3)
				 {
					// The leak effect alternates: emission 50 on entering checkpoints 4, 6 and 8,
					// and 0 on entering 5, 7 and 9, where the particle system of the previous
					// checkpoint's first enabled object is stopped.
					levelTempPS.emissionRate = 50;
				 }
				 if(currentCheckPoint==5 && previousCheckPoint == 4)
				 {
					levelTempPS.emissionRate = 0;
					ParticleSystem leakSmoke = currentLevel.checkPoints[previousCheckPoint].enableObjectsOnTrigger[0].GetComponent<ParticleSystem>();
					leakSmoke.Stop();
				 }
				 if(currentCheckPoint==6 && previousCheckPoint == 5)
				 {
					levelTempPS.emissionRate = 50;
				 }
				 if(currentCheckPoint==7 && previousCheckPoint == 6)
				 {
					levelTempPS.emissionRate = 0;
					ParticleSystem leakSmoke = currentLevel.checkPoints[previousCheckPoint].enableObjectsOnTrigger[0].GetComponent<ParticleSystem>();
					leakSmoke.Stop();
				 }
				 if(currentCheckPoint==8 && previousCheckPoint == 7)
				 {
					levelTempPS.emissionRate = 50;
				 }
				 if(currentCheckPoint==9 && previousCheckPoint == 8)
				 {
					levelTempPS.emissionRate = 0;
					ParticleSystem leakSmoke = currentLevel.checkPoints[previousCheckPoint].enableObjectsOnTrigger[0].GetComponent<ParticleSystem>();
					leakSmoke.Stop();
				 }
             }
             else if(levelNum == 4)
             {
                 // Stopping within 250 units of checkpoint 0's first enabled object triggers the
                 // checkpoint, locks the pause button and fades to black. Update then advances to
                 // checkpoint 3, where the HUD returns after 1.5 s.
                 if(currentCheckPoint == 2 && craftControl.speedInKnts < 5f && Vector3.SqrMagnitude(currentLevel.checkPoints[0].enableObjectsOnTrigger[0].transform.position - craftControl.thisTransform.position) < 250f*250f)
                 {
                     currentLevel.checkPoints[currentCheckPoint].checkPointTriggered = true;
					 checkPointStartTime = Time.time;
					 pauseButtonCollider.enabled = false;
					previousScreen = currentScreen;
					previousScreenPanel = currentScreenPanel;
					currentScreen = blackScreen;
					currentScreenPanel = blackScreenPanel;
					NGUITools.SetActive(currentScreen, true);
					currentScreenPanel.alpha = 0;
					screenFadeFactor = 0;
                 }
				 if(currentCheckPoint == 3)
				 {
					//after 1.5 sec, do the following things
					if(Time.time > checkPointStartTime + 1.5f && screenFadeFactor >= 1 && flag1)
					{
						flag1 = false;
						previousScreen = currentScreen;
						previousScreenPanel = currentScreenPanel;
						currentScreen = gameHUD;
						currentScreenPanel = gameHUDPanel;
						NGUITools.SetActive(currentScreen, true);
						currentScreenPanel.alpha = 0;
						screenFadeFactor = 0;
					}
					//when screenFadeFactor>=1, enable control, bool false, set the check point triggred, and release the buttons
					else if(!flag1 && flag2 && screenFadeFactor >= 1)
					{
						currentLevel.checkPoints[currentCheckPoint].checkPointTriggered = true;
						pauseButtonCollider.enabled = true;
						craftControl.brakeInput = false;
						UpdateBrakesUI();
					}
				 }
             }
			 else if(levelNum == 5)
             {
                 // The step from 2 to 3 triggers checkpoint 3 at once and fades to black;
                 // checkpoint 4 then runs the same return sequence as level 4.
                 if(currentCheckPoint == 3 && previousCheckPoint == 2)
                 {
                     currentLevel.checkPoints[currentCheckPoint].checkPointTriggered = true;
					 checkPointStartTime = Time.time;
					 pauseButtonCollider.enabled = false;
					previousScreen = currentScreen;
					previousScreenPanel = currentScreenPanel;
					currentScreen = blackScreen;
					currentScreenPanel = blackScreenPanel;
					NGUITools.SetActive(currentScreen, true);
					currentScreenPanel.alpha = 0;
					screenFadeFactor = 0;
                 }
				 if(currentCheckPoint == 4)
				 {
					//after 1.5 sec, do the following things
					if(Time.time > checkPointStartTime + 1.5f && screenFadeFactor >= 1 && flag1)
					{
						flag1 = false;
						previousScreen = currentScreen;
						previousScreenPanel = currentScreenPanel;
						currentScreen = gameHUD;
						currentScreenPanel = gameHUDPanel;
						NGUITools.SetActive(currentScreen, true);
						currentScreenPanel.alpha = 0;
						screenFadeFactor = 0;
					}
					//when screenFadeFactor>=1, enable control, bool false, set the check point triggred, and release the buttons
					else if(!flag1 && flag2 && screenFadeFactor >= 1)
					{
						currentLevel.checkPoints[currentCheckPoint].checkPointTriggered = true;
						pauseButtonCollider.enabled = true;
						craftControl.brakeInput = false;
						UpdateBrakesUI();
					}
				 }
             }
        }
		else if(chapterNum == 8 && craftControl != null && !craftControl.crashed)
        {
            if(levelNum == 2)
            {
                if(currentCheckPoint==2)
                {
                    if(!craftControl.levelEffects[0].activeInHierarchy)
                    {
                        NGUITools.SetActive(craftControl.levelEffects[0],true);
				    }
				    if(flag1)
				    {
					    flag1 = false;
					    // The engine at index 1 is switched off and the engines array is rebuilt
					    // with only engines[0], so later engine calls see a single engine.
					    craftControl.UpdateEngineState(Engine.EngineState.Off,1);
					    craftControl.engines = new Engine[]{craftControl.engines[0]};

					    radarSprites[0].enabled = true;
					    radarSprites[1].enabled = true;
					    radarSprites[2].enabled = true;
					    radarSprites[3].enabled = true;
					    radarSprites[4].enabled = true;
				    }
                }
                if(currentCheckPoint==2 && craftControl.speedInKnts < 5f)
                {
                    currentLevel.checkPoints[currentCheckPoint].checkPointTriggered = true;
                }
            }
            else if(levelNum == 3)
            {
                if(currentCheckPoint == 3)
                {
                    gameTime-= Time.deltaTime;
                }
                if(!levelWin && gameTime >= failTime)
                {
                    levelFailed = true;
                }
            }
            else if(levelNum == 4)
            {
                if(currentCheckPoint == 2 && previousCheckPoint == 1)
                {
                    NGUITools.SetActive(radarHUD,false);
                }
                if(currentCheckPoint == 3 && craftControl.speedInKnts < 5f)
                {
                    currentLevel.checkPoints[currentCheckPoint].checkPointTriggered = true;
                }
            }
            else if(levelNum == 5)
            {
                if(previousCheckPoint == 0 && currentCheckPoint == 1 && flag1)
				{
					flag1 = false;
					radarSprites[0].enabled = true;
					radarSprites[1].enabled = true;
					radarSprites[2].enabled = true;
                }
                if(previousCheckPoint == 1 && currentCheckPoint == 2)
				{
					checkPointStartTime = Time.time;
				}
                if( currentCheckPoint == 2 || currentCheckPoint == 3)
				{
					// Tilt sensitivity falls linearly over 40 s to a floor of 20 percent: after 20
					// s it is half the starting values, and from 32 s on it stays at 0.2.
					float factor = Mathf.Clamp(Mathf.InverseLerp(40f,0,Time.time - checkPointStartTime), 0.2f,1);
                    craftControl.tiltPitchSensitivity = startPitchSensitivity * factor;
                    craftControl.tiltRollSensitivity = startRollSensitivity * factor;
				}
                if(currentCheckPoint == 3 && craftControl.speedInKnts < 5f)
                {
                    currentLevel.checkPoints[currentCheckPoint].checkPointTriggered = true;
                }
            }
        }
		else if(chapterNum == 9 && craftControl != null && !craftControl.crashed)
        {
            if(levelNum == 2)
            {
                // Checkpoint 2 is completed by going faster than 300 knots.
                if(craftControl.speedInKnts > 300f && currentCheckPoint == 2)
                {
                    currentLevel.checkPoints[currentCheckPoint].checkPointTriggered = true;
                }
            }
            else if(levelNum == 3)
            {
                // The level fails once the radar target is more than 1 mile away.
                if(!levelWin && distToTarget > 1f)
                {
                    levelFailed = true;
                }
            }
            else if(levelNum == 4)
            {
                if(currentCheckPoint == 2 && flag1)
                {
                    flag1 = false;
                    NGUITools.SetActive(craftControl.levelEffects[0],true);
                }
            }
            else if(levelNum == 5)
            {
                if(currentCheckPoint == 2 && flag1)
                {
                    flag1 = false;
                    craftControl.UpdateEngineState(Engine.EngineState.Off,0);
                    enginesTurnedOffEmergency = true;
				    NGUITools.SetActive(throttleHUD,false);

					radarSprites[0].enabled = true;
					radarSprites[1].enabled = true;
					radarSprites[2].enabled = true;
					radarSprites[3].enabled = true;
					radarSprites[4].enabled = true;
                }
                if(currentCheckPoint == 2 && craftControl.speedInKnts < 5f)
                {
                    currentLevel.checkPoints[currentCheckPoint].checkPointTriggered = true;
                }
            }
        }
		else if(chapterNum == 10 && craftControl != null && !craftControl.crashed)
        {
            if(levelNum == 2)
            {
                // Checkpoint 4 is completed by climbing above 200 ft.
                if(craftControl.altitudeInFts > 200f && currentCheckPoint == 4)
                {
                    currentLevel.checkPoints[currentCheckPoint].checkPointTriggered = true;
                }
            }
            else if(levelNum == 3)
            {
                if(currentCheckPoint == 2 && flag1)
				{
					flag1 = false;
					speedoMeterMalfunction = true;
					radarSprites[0].enabled = true;
					radarSprites[1].enabled = true;
					radarSprites[2].enabled = true;
					radarSprites[3].enabled = true;
					radarSprites[4].enabled = true;
					NGUITools.SetActive(speedIndicator,false);
                }
				// Stopping ends the malfunction and completes checkpoint 2.
				if(currentCheckPoint == 2 && craftControl.speedInKnts < 5f)
				{
					speedoMeterMalfunction = false;
                    currentLevel.checkPoints[currentCheckPoint].checkPointTriggered = true;
                }
            }
            else if(levelNum == 4)
            {
                if(currentCheckPoint == 3)
                {
                    gameTime-= Time.deltaTime;
                }
                if(!levelWin && gameTime >= failTime)
                {
                    levelFailed = true;
                }
            }
        }
		else if(chapterNum == 11 && craftControl != null && !craftControl.crashed)
        {
            if(levelNum == 2)
            {
                if(currentCheckPoint==2)
				{
                    if(!craftControl.levelEffects[0].activeInHierarchy)
                    {
                        NGUITools.SetActive(craftControl.levelEffects[0],true);
					    NGUITools.SetActive(craftControl.jetParticleSystems[1].gameObject,false);
                    }
					if( flag1)
					{
						flag1 = false;
                        craftControl.UpdateEngineState(Engine.EngineState.Off,0);
						// The engine at index 0 is switched off and only engines[1] is kept in the
						// array.
						craftControl.engines = new Engine[]{craftControl.engines[1]};
					    
					    radarSprites[0].enabled = true;
					    radarSprites[1].enabled = true;
					    radarSprites[2].enabled = true;
					    radarSprites[3].enabled = true;
					    radarSprites[4].enabled = true;
					}
                }
                if(currentCheckPoint==2 && craftControl.speedInKnts < 5f)
                {
                    currentLevel.checkPoints[currentCheckPoint].checkPointTriggered = true;
                }
            }
            else if(levelNum == 4)
            {
                if(flag1 && currentCheckPoint == 3)
                {
                    flag1 = false;
                    craftControl.UpdateEngineState(Engine.EngineState.Off,-1);
                    enginesTurnedOffEmergency = true;
				    NGUITools.SetActive(throttleHUD,false);
                    // Both jet particle systems are hidden along with the throttle HUD.
                    NGUITools.SetActive(craftControl.jetParticleSystems[0].gameObject,false);
				    NGUITools.SetActive(craftControl.jetParticleSystems[1].gameObject,false);

					radarSprites[0].enabled = true;
					radarSprites[1].enabled = true;
					radarSprites[2].enabled = true;
					radarSprites[3].enabled = true;
					radarSprites[4].enabled = true;
				}
                if(currentCheckPoint == 3 && craftControl.speedInKnts < 5f && !craftControl.crashed)
                {
                    currentLevel.checkPoints[currentCheckPoint].checkPointTriggered = true;
                }
            }
            else if(levelNum == 5)
            {
                if(currentCheckPoint == 3 && previousCheckPoint == 2)
                {
                    currentLevel.checkPoints[currentCheckPoint].checkPointTriggered = true;
					checkPointStartTime = Time.time;
					pauseButtonCollider.enabled = false;
					previousScreen = currentScreen;
					previousScreenPanel = currentScreenPanel;
					currentScreen = blackScreen;
					currentScreenPanel = blackScreenPanel;
					NGUITools.SetActive(currentScreen, true);
					currentScreenPanel.alpha = 0;
					screenFadeFactor = 0;
                }
				 if(currentCheckPoint == 4)
				 {
					//after 1.5 sec, do the following things
					//move the aircraft to the stored position and show the game hud again
					if(Time.time > checkPointStartTime + 1.5f && screenFadeFactor >= 1 && flag1)
					{
						flag1 = false;
						// While the screen is black, the aircraft is moved to the pose of the
						// previous checkpoint's first enabled object.
						craftControl.thisTransform.position = currentLevel.checkPoints[currentCheckPoint-1].enableObjectsOnTrigger[0].transform.position;
						craftControl.thisTransform.rotation = currentLevel.checkPoints[currentCheckPoint-1].enableObjectsOnTrigger[0].transform.rotation;
						previousScreen = currentScreen;
						previousScreenPanel = currentScreenPanel;
						currentScreen = gameHUD;
						currentScreenPanel = gameHUDPanel;
						NGUITools.SetActive(currentScreen, true);
						currentScreenPanel.alpha = 0;
						screenFadeFactor = 0;
					}
					//when screenFadeFactor>=1, enable control, bool false, set the check point triggred, and release the buttons
					else if(!flag1 && flag2 && screenFadeFactor >= 1)
					{
						currentLevel.checkPoints[currentCheckPoint].checkPointTriggered = true;
						pauseButtonCollider.enabled = true;
						craftControl.brakeInput = false;
						UpdateBrakesUI();
					}
				 }
            }
        }
		else if(chapterNum == 12 && craftControl != null && !craftControl.crashed)
        {
            if(levelNum == 2)
            {
                if(previousCheckPoint == 1 && currentCheckPoint == 2 && flag1)
                {
                    flag1 = false;
                    NGUITools.SetActive(yawHUD,false);

					radarSprites[0].enabled = true;
					radarSprites[1].enabled = true;
					radarSprites[2].enabled = true;
					radarSprites[3].enabled = true;
					radarSprites[4].enabled = true;
				}
				if(craftControl.contactSurface && craftControl.contactSurface.gameObject.layer == 10 && currentCheckPoint == 2 && craftControl.speedInKnts < 10f && !craftControl.crashed)
                {
                    currentLevel.checkPoints[currentCheckPoint].checkPointTriggered = true;
                }
            }
            else if(levelNum == 4)
            {
                if(currentCheckPoint == 2 && flag1)
                {
					flag1 = false;
					for (int i = 0; i < craftControl.airplaneWheels.Length; i++)
					{
						WheelBrake wB = craftControl.airplaneWheels[i].GetComponent<WheelBrake>();
						if (wB)
						{
							// Brake failure: torque 2000 at checkpoint 2, raised to 70000 below
							// 120 knots on a surface not on layer 10, then reset to 35000, the
							// value LevelCodeStart set, once stopped below 10 knots.
							wB.BrakeTorque = 2000;
						}
					}
                    brakesLight.spriteName = "Red Light";
				}
				if(currentCheckPoint == 2 && craftControl.speedInKnts < 120f && !craftControl.crashed && craftControl.contactSurface && craftControl.contactSurface.gameObject.layer != 10 && flag2)
                {
					flag2=false;
					for (int i = 0; i < craftControl.airplaneWheels.Length; i++)
					{
						WheelBrake wB = craftControl.airplaneWheels[i].GetComponent<WheelBrake>();
						if (wB)
						{
							wB.BrakeTorque = 70000;
						}
					}
				}
				if(currentCheckPoint == 2 && craftControl.speedInKnts < 10f && !craftControl.crashed)
                {
                    currentLevel.checkPoints[currentCheckPoint].checkPointTriggered = true;
					for (int i = 0; i < craftControl.airplaneWheels.Length; i++)
					{
						WheelBrake wB = craftControl.airplaneWheels[i].GetComponent<WheelBrake>();
						if (wB)
						{
							wB.BrakeTorque = 35000;
						}
					}
                }
            }
            else if(levelNum == 5)
            {
                if(currentCheckPoint == 5)
                {
                    gameTime-= Time.deltaTime;
                    if (flag1)
                    {
                        flag1 = false;
                        // ShowGameComplete is saved once, on the first frame at checkpoint 5.
                        PlayerPrefs.SetInt("ShowGameComplete", 1);
                        PlayerPrefs.Save();
                    }
                }
                if(!levelWin && gameTime >= failTime)
                {
                    levelFailed = true;
                }
            }
        }
		else if(chapterNum == 13 && craftControl != null && !craftControl.crashed)
        {
			if(levelNum == 1)
            {
                if(currentCheckPoint == 3)
                {
                    gameTime-= Time.deltaTime;
                }
                if(!levelWin && gameTime >= failTime)
                {
                    levelFailed = true;
                }
            }
			else if(levelNum == 2)
            {
                if(currentCheckPoint==2 && flag1)
                {
                    flag1 = false;
                    GameObject missile = craftControl.levelCriticalComponents[8];
                    // The missile appears 2000 units to the right of and 1750 ahead of the
                    // camera's flattened view, 300 below the aircraft, facing left.
                    Vector3 flatForwardDir = Vector3.ProjectOnPlane(CameraControl.control.thisTransform.forward,Vector3.up).normalized;
                    Vector3 flatRightDir = Vector3.ProjectOnPlane(CameraControl.control.thisTransform.right,Vector3.up).normalized;

                    Vector3 position = 
                        craftControl.thisTransform.position + 
                          (flatRightDir * (2000f))+
                         (flatForwardDir * (1750f)) - 
                         ( Vector3.up * 300);
                    Instantiate(missile,position,Quaternion.LookRotation(-flatRightDir));
                }
            }
			else if(levelNum == 3)
            {
                if(previousCheckPoint == 1 && currentCheckPoint == 2 && flag1 )
				{
					flag1 = false;
					radarSprites[0].enabled = true;
					radarSprites[1].enabled = true;
					radarSprites[2].enabled = true;
					radarSprites[3].enabled = true;
					radarSprites[4].enabled = false;
				}
				// The stop must be more than 1500 units from airports[4], so stopping at that
				// airport doesn't count.
				if(currentCheckPoint == 3 && craftControl.speedInKnts < 5f && Vector3.SqrMagnitude(craftControl.thisTransform.position - airports[4].thisTransform.position) > 1500f*1500f)
                {
                    currentLevel.checkPoints[currentCheckPoint].checkPointTriggered = true;
                }
				if(currentCheckPoint == 4)
                {
                    gameTime-= Time.deltaTime;
                }
                if(!levelWin && gameTime >= failTime)
                {
                    levelFailed = true;
                }
            }
			else if(levelNum == 4)
            {
                if(currentCheckPoint == 2 && flag1)
                {
                    flag1 = false;
                    NGUITools.SetActive(craftControl.levelEffects[1],true);
                }
                if(currentCheckPoint == 2)
                {
                    // The effect moves 100 units per second along its local z until z passes -10,
                    // then checkpoint 2 triggers and effect 1 is swapped for effect 2.
                    craftControl.levelEffects[1].transform.localPosition += Vector3.forward*100f*Time.deltaTime;
                    if(craftControl.levelEffects[1].transform.localPosition.z > -10 )
					{
						currentLevel.checkPoints[currentCheckPoint].checkPointTriggered = true;
                        NGUITools.SetActive(craftControl.levelEffects[1],false);
                        NGUITools.SetActive(craftControl.levelEffects[2],true);
                    }
                }
				if(currentCheckPoint == 3 && flag2)
                {
					flag2 = false;
                    NGUITools.SetActive(craftControl.levelEffects[3],true);
					Transform engineTr = craftControl.levelCriticalComponents[0].transform;
					Transform wingTr = craftControl.levelCriticalComponents[1].transform;
					
					craftControl.levelCriticalComponents[2].particleSystem.enableEmission = false;
					craftControl.levelCriticalComponents[3].GetComponent<Engine>().enabled = false;
					NGUITools.SetActive(craftControl.levelCriticalComponents[4],false);

					//Create rigidbody on the components and apply some initial drag
					engineTr.parent = null;
					wingTr.SetParent(engineTr);

					Rigidbody rb = engineTr.gameObject.AddComponent<Rigidbody>();
					rb.useGravity = true;
					rb.isKinematic = false;
					rb.mass = 1000f;
					rb.drag = 0.1f;
					rb.angularDrag = 0.1f;
					rb.velocity = craftControl.rigidbody.velocity - Vector3.up*50f;
					rb.interpolation = RigidbodyInterpolation.Interpolate;

					rb.AddForce( -craftControl.thisTransform.up * (2000f),ForceMode.Force);

					radarSprites[0].enabled = true;
					radarSprites[1].enabled = true;
					radarSprites[2].enabled = true;
					radarSprites[3].enabled = true;
					radarSprites[4].enabled = true;

				}
				if(currentCheckPoint == 4 && craftControl.speedInKnts < 5f)
				{
					currentLevel.checkPoints[currentCheckPoint].checkPointTriggered = true;
				}
            }
			else if(levelNum == 5)
            {
                // Input stays blocked while checkpoint 0 or 1 is current and is enabled from
                // checkpoint 2 on.
                if( currentCheckPoint == 0 || currentCheckPoint == 1)
                {
					craftControl.takeUserInput = false;
				}
				else
				{
					craftControl.takeUserInput = true;
				}
                if(previousCheckPoint == 2 && currentCheckPoint == 3 && flag1 )
				{
					flag1 = false;
					radarSprites[0].enabled = true;
					radarSprites[1].enabled = true;
					radarSprites[2].enabled = true;
					radarSprites[3].enabled = true;
					radarSprites[4].enabled = true;
					cameraButtonCollider.enabled = true;
				}
				if( currentCheckPoint == 3 && craftControl.speedInKnts < 5f)
                {
                    currentLevel.checkPoints[currentCheckPoint].checkPointTriggered = true;
                }
            }
		}
		else if(chapterNum == 14 && craftControl != null && !craftControl.crashed)
        {
            if(levelNum == 1)
            {
                // Each step from 1→2 through 5→6 launches one missile, and each step has its own
                // flag.
                if(previousCheckPoint == 1 && currentCheckPoint == 2 && flag1)
				{
					flag1 = false;
					LaunchMissile();
				}
				else if(previousCheckPoint == 2 && currentCheckPoint == 3 && flag2)
				{
					flag2 = false;
					LaunchMissile();
				}
				else if(previousCheckPoint == 3 && currentCheckPoint == 4 && flag3)
				{
					flag3 = false;
					LaunchMissile();
				}
				else if(previousCheckPoint == 4 && currentCheckPoint == 5 && flag4)
				{
					flag4 = false;
					LaunchMissile();
				}
				else if(previousCheckPoint == 5 && currentCheckPoint == 6 && flag5)
				{
					flag5 = false;
					LaunchMissile();
				}
            }
			else if(levelNum == 2)
            {
                if(previousCheckPoint == 2 && currentCheckPoint == 3 && flag1)
                {
                    flag1 = false;

					radarSprites[0].enabled = true;
					radarSprites[1].enabled = true;
					radarSprites[2].enabled = true;
					radarSprites[3].enabled = true;
					radarSprites[4].enabled = true;

					// Both engines stop: the particle systems at indexes 2 and 5 stop emitting and
					// the Engine components at 3 and 6 are disabled.
					craftControl.levelCriticalComponents[2].particleSystem.enableEmission = false;
					craftControl.levelCriticalComponents[3].GetComponent<Engine>().enabled = false;
					craftControl.levelCriticalComponents[5].particleSystem.enableEmission = false;
					craftControl.levelCriticalComponents[6].GetComponent<Engine>().enabled = false;
					craftControl.levelEffects[5].SetActive(true);
				}
				if(currentCheckPoint == 3 && !craftControl.levelEffects[5].activeInHierarchy)
                {
					craftControl.levelEffects[5].SetActive(true);
				}
				if(currentCheckPoint == 4 && craftControl.speedInKnts < 5f && !craftControl.crashed)
                {
                    currentLevel.checkPoints[currentCheckPoint].checkPointTriggered = true;
                }
            }
			else if(levelNum == 3)
            {
				// The fog colour is applied again every frame in this level.
				RenderSettings.fogColor = new Color(0.0859375f, 0.125f, 0.1875f);
				if(currentCheckPoint == 2 && craftControl.speedInKnts < 5f && !craftControl.crashed)
				{
					currentLevel.checkPoints[currentCheckPoint].checkPointTriggered = true;
				}
            }
			else if(levelNum == 4)
            {
                if(previousCheckPoint == 0 && currentCheckPoint == 1 && flag1)
				{
					flag1 = false;
					radarSprites[0].enabled = true;
					radarSprites[1].enabled = true;
					radarSprites[2].enabled = true;
					radarSprites[3].enabled = true;
					radarSprites[4].enabled = true;
					craftControl.levelEffects[4].SetActive(true);
                    levelTempPS = craftControl.levelEffects[4].GetComponent<ParticleSystem>();
                    levelTempPS.emissionRate=0;
				}
				if(currentCheckPoint == 1)
				{
					float speedFactor = Mathf.InverseLerp(10, craftControl.takingOffSpeedInKnts, craftControl.speedInKnts) * 200f;
					if(Physics.Raycast(craftControl.thisTransform.position + Vector3.up*5f,-Vector3.up,5f,runwayLayer.value))
					{
						if (!craftControl.levelEffects[4].activeInHierarchy)
						{
							craftControl.levelEffects[4].SetActive(true);
						}
						levelTempPS.emissionRate = speedFactor;
					}
					else
					{
						levelTempPS.emissionRate = 0;
					}
				}
                if(currentCheckPoint == 1 && craftControl.speedInKnts < 5f && !craftControl.crashed)
                {
                    currentLevel.checkPoints[currentCheckPoint].checkPointTriggered = true;
                }
				if(currentCheckPoint == 2 && flag2)
                {
                    flag2 = false;
                    // ShowGameComplete is saved once, on the first frame at checkpoint 2.
                    PlayerPrefs.SetInt("ShowGameComplete", 1);
                    PlayerPrefs.Save();
                }
            }
        }
    }
	/// <summary>
	/// Spawns a copy of levelCriticalComponents[7] 1000 to 1002 units ahead along the flattened
	/// heading, up to 10 to the side and 5 up or down, and passes the aircraft transform to its
	/// MissileControl.
	/// </summary>
	void LaunchMissile() {
		GameObject missile = craftControl.levelCriticalComponents[7];
		Vector3 flatForwardDir = Vector3.ProjectOnPlane(craftControl.thisTransform.forward,Vector3.up).normalized;
		Vector3 flatRightDir = Vector3.ProjectOnPlane(craftControl.thisTransform.right,Vector3.up).normalized;
		
		Vector3 position = 
			craftControl.thisTransform.position + 
				(flatForwardDir * (UnityEngine.Random.Range(1000f,1002f)))+ 
				(flatRightDir * UnityEngine.Random.Range(-10f,10f))+ 
				UnityEngine.Random.Range(-5f,5f) * Vector3.up;
		GameObject launchedMissile = Instantiate(missile,position,Quaternion.identity) as GameObject;
		MissileControl control = launchedMissile.GetComponent<MissileControl>();
		control.ConfigureMissileParams(craftControl.thisTransform);
	}

	/// <summary>
	/// Six slots per chapter: chapter 3 level 2 gives 14, the same index the analytics events use.
	/// </summary>
	public int GetIntegratedLevelNo()
	{
		return ((chapterNum-1)*6) + levelNum;
	}
	
	/// <summary>
	/// True from the frame the final checkpoint starts the win.
	/// </summary>
	public bool GetIntegratedGameState()
	{
		return levelWin;
	}
	
	/// <summary>
	/// Sends a custom event carrying the index twice: as a quoted string such as '14' and as an
	/// int.
	/// </summary>
	void RecordAnalytics(string analyticsIdentifier, int levelIndex)
	{
		var parameters = new Dictionary<string, object>();
		parameters.Add("Level Number",("'" + levelIndex.ToString() + "'"));
		parameters.Add("Level_Num_int",levelIndex);
		UnityEngine.Cloud.Analytics.UnityAnalytics.CustomEvent (analyticsIdentifier, parameters);
	}
}
