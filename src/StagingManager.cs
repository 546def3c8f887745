/*
 * Drives a test scene for trying aircraft, landing surfaces and difficulty modes. Awake activates
 * only the airplane at the stored TryAirplane index and caches its controller. Start places that
 * airplane on the runway or on water and applies the stored difficulty. OnGUI buttons cycle each
 * choice by saving the next value to PlayerPrefs and reloading the scene, so Awake and Start apply
 * it again. The tweaking panel edits the cached controller's fields in place without saving them,
 * and the public click handlers forward UI events to the static AircraftController.controller.
 */
using UnityEngine;

public class StagingManager : MonoBehaviour {
    public GameObject[] Airplanes;
    /// <summary>
    /// Loop index kept as a field; it holds Airplanes.Length after Awake.
    /// </summary>
    private int i;
    /// <summary>
    /// Controller of the active airplane, set in Awake and read by Start and by the tweaking panel.
    /// </summary>
    private AircraftController craftControl;

    void Awake() {

        // A missing key reads as 0, so the first airplane is tried by default; craftControl is
        // assigned only when this index falls inside Airplanes.
        int tryAirplane = PlayerPrefs.GetInt("TryAirplane");
        for (i = 0; i < Airplanes.Length; i++) {
            if (tryAirplane == i) {
                TogglePlane(Airplanes[i], true);
                craftControl = Airplanes[i].GetComponent<AircraftController>();
            } else {
                TogglePlane(Airplanes[i], false);
            }
        }
    }

    void TogglePlane(GameObject plane, bool state) {
        // Skips the call when the plane is already in the wanted state.
        if (plane.activeInHierarchy != state)
            NGUITools.SetActive(plane, state);
    }

    void Start() {
        if (PlayerPrefs.GetInt("WaterLanding") == 1) {
            // The water start passes 0 to the gear update and places the plane at (-80, 0.1, 0);
            // the runway start below passes 1 and places it 4.5 units up.
            craftControl.UpdateLandingGear(true, 0f);
            craftControl.thisTransform.position = new Vector3(-80f, 0.1f, 0f);
        } else {
            craftControl.UpdateLandingGear(true, 1f);
            craftControl.thisTransform.position = new Vector3(0f, 4.5f, 0f);
        }

        // The mapping follows the codes documented in SetupPlayerDate; any other stored value
        // leaves the controller's difficultyMode unchanged.
        if (PlayerPrefs.GetInt("DifficultyMode") == 0) {
            craftControl.difficultyMode = DifficultyMode.Arcade;
        } else if (PlayerPrefs.GetInt("DifficultyMode") == 1) {
            craftControl.difficultyMode = DifficultyMode.SemiSimulation;
        } else if(PlayerPrefs.GetInt("DifficultyMode") == 2){
            craftControl.difficultyMode = DifficultyMode.TrueSimulation;
        }
    }

    void Update() {

    }

    void LateUpdate() {
        // Runs after every Update, so the flag set by OnCameraClick lasts only until the end of
        // the frame it was set in and acts as a one-frame request.
        AircraftController.controller.changeCamera = false;
    }

    void OnGUI() {
        // Each branch draws one button whose label names the option that loads next; pressing it
        // saves the new value and reloads the current scene so Awake and Start pick it up.
        if (PlayerPrefs.GetInt("WaterLanding") == 0) {
            if (GUI.Button(new Rect(0, 10, 100, 50), "Try Water")) {
                PlayerPrefs.SetInt("WaterLanding", 1);
                PlayerPrefs.Save();
                Application.LoadLevel(Application.loadedLevelName);
            }
        } else {
            if (GUI.Button(new Rect(0, 10, 100, 50), "Try Runway")) {
                PlayerPrefs.SetInt("WaterLanding", 0);
                PlayerPrefs.Save();
                Application.LoadLevel(Application.loadedLevelName);
            }
        }
        // Difficulty cycles 2 → 0 → 1 → 2: true simulation to arcade, arcade to semi simulation,
        // semi simulation to true simulation.
        if (PlayerPrefs.GetInt("DifficultyMode") == 2) {
            if (GUI.Button(new Rect(110, 10, 140, 60), "Try Arcade")) {
                PlayerPrefs.SetInt("DifficultyMode", 0);
                PlayerPrefs.Save();
                Application.LoadLevel(Application.loadedLevelName);
            }

        } else if (PlayerPrefs.GetInt("DifficultyMode") == 0) {
            if (GUI.Button(new Rect(110, 10, 140, 60), "Try Semi Simulation")) {
                PlayerPrefs.SetInt("DifficultyMode", 1);
                PlayerPrefs.Save();
                Application.LoadLevel(Application.loadedLevelName);
            }
        } else if (PlayerPrefs.GetInt("DifficultyMode") == 1) {
            if (GUI.Button(new Rect(110, 10, 140, 60), "Try True Simulation")) {
                PlayerPrefs.SetInt("DifficultyMode", 2);
                PlayerPrefs.Save();
                Application.LoadLevel(Application.loadedLevelName);
            }
        }

        // The airplane index cycles 0 → 1 → … → 11 → 0, so Airplanes needs at least 12 entries for
        // every choice to have a plane; a stored value outside 0–11 draws no airplane button.
        if (PlayerPrefs.GetInt("TryAirplane") == 0) {
            if (GUI.Button(new Rect(260, 10, 220, 50), "Canadair CL215")) {
                PlayerPrefs.SetInt("TryAirplane", 1);
                PlayerPrefs.Save();
                Application.LoadLevel(Application.loadedLevelName);
            }
        } else if (PlayerPrefs.GetInt("TryAirplane") == 1) {
            if (GUI.Button(new Rect(260, 10, 220, 50), "Boeing 777")) {
                PlayerPrefs.SetInt("TryAirplane", 2);
                PlayerPrefs.Save();
                Application.LoadLevel(Application.loadedLevelName);
            }
        } else if (PlayerPrefs.GetInt("TryAirplane") == 2) {
            if (GUI.Button(new Rect(260, 10, 220, 50), "Beechcraft King Air")) {
                PlayerPrefs.SetInt("TryAirplane", 3);
                PlayerPrefs.Save();
                Application.LoadLevel(Application.loadedLevelName);
            }
        } else if (PlayerPrefs.GetInt("TryAirplane") == 3) {
            if (GUI.Button(new Rect(260, 10, 220, 50), "ATR 42")) {
                PlayerPrefs.SetInt("TryAirplane", 4);
                PlayerPrefs.Save();
                Application.LoadLevel(Application.loadedLevelName);
            }
        } else if (PlayerPrefs.GetInt("TryAirplane") == 4) {
            if (GUI.Button(new Rect(260, 10, 220, 50), "DeHavilland DHC6 Twin Otter")) {
                PlayerPrefs.SetInt("TryAirplane", 5);
                PlayerPrefs.Save();
                Application.LoadLevel(Application.loadedLevelName);
            }
        } else if (PlayerPrefs.GetInt("TryAirplane") == 5) {
            if (GUI.Button(new Rect(260, 10, 220, 50), "Piper PA46 Malibu Meridian")) {
                PlayerPrefs.SetInt("TryAirplane", 6);
                PlayerPrefs.Save();
                Application.LoadLevel(Application.loadedLevelName);
            }
        } else if (PlayerPrefs.GetInt("TryAirplane") == 6) {
            if (GUI.Button(new Rect(260, 10, 220, 50), "Dehaviland Beaver")) {
                PlayerPrefs.SetInt("TryAirplane", 7);
                PlayerPrefs.Save();
                Application.LoadLevel(Application.loadedLevelName);
            }
        } else if (PlayerPrefs.GetInt("TryAirplane") == 7) {
            if (GUI.Button(new Rect(260, 10, 220, 50), "A10 Thunderbolt II")) {
                PlayerPrefs.SetInt("TryAirplane", 8);
                PlayerPrefs.Save();
                Application.LoadLevel(Application.loadedLevelName);
            }
        } else if (PlayerPrefs.GetInt("TryAirplane") == 8) {
            if (GUI.Button(new Rect(260, 10, 220, 50), "Sukhoi SU 37")) {
                PlayerPrefs.SetInt("TryAirplane", 9);
                PlayerPrefs.Save();
                Application.LoadLevel(Application.loadedLevelName);
            }
        } else if (PlayerPrefs.GetInt("TryAirplane") == 9) {
            if (GUI.Button(new Rect(260, 10, 220, 50), "F16 Fighting Falcon")) {
                PlayerPrefs.SetInt("TryAirplane", 10);
                PlayerPrefs.Save();
                Application.LoadLevel(Application.loadedLevelName);
            }
        } else if (PlayerPrefs.GetInt("TryAirplane") == 10) {
            if (GUI.Button(new Rect(260, 10, 220, 50), "FA 18 Super Hornet")) {
                PlayerPrefs.SetInt("TryAirplane", 11);
                PlayerPrefs.Save();
                Application.LoadLevel(Application.loadedLevelName);
            }
        } else if (PlayerPrefs.GetInt("TryAirplane") == 11) {
            if (GUI.Button(new Rect(260, 10, 220, 50), "Cesna 182")) {
                PlayerPrefs.SetInt("TryAirplane", 0);
                PlayerPrefs.Save();
                Application.LoadLevel(Application.loadedLevelName);
            }
        }


        // Tweaking toggles without a reload; the label shows the current state, and the panel
        // appears from the next OnGUI pass.
        if (PlayerPrefs.GetInt("Tweaking") == 0) {
            if (GUI.Button(new Rect(490, 10, 180, 50), "Tweaking Off")) {
                PlayerPrefs.SetInt("Tweaking", 1);
                PlayerPrefs.Save();
            }
        } else if (PlayerPrefs.GetInt("Tweaking") == 1) {
            if (GUI.Button(new Rect(490, 10, 180, 50), "Tweaking On")) {
                PlayerPrefs.SetInt("Tweaking", 0);
                PlayerPrefs.Save();
            }
        }

        // Fields are redrawn on every OnGUI call from the controller's current values and written
        // straight back. Edits therefore take effect at once, but they are lost on any scene
        // reload because nothing is saved to PlayerPrefs.
        if (PlayerPrefs.GetInt("Tweaking") == 1) {

            // A field that holds no number yet (empty, "-" or ".") keeps the value it had.
            float typed;
            GUI.Label(new Rect(10, 50, 200, 30), "Arcade control factors");
            GUI.Label(new Rect(10, 70, 10, 30), "X");
            // The text shown is regenerated from the stored float on each pass, so the field
            // displays the parsed value rather than the raw keystrokes.
            craftControl.arcadeControlFactors.x = float.TryParse(GUI.TextField(new Rect(30, 70, 60, 20), craftControl.arcadeControlFactors.x.ToString()), out typed) ? typed : craftControl.arcadeControlFactors.x;
            GUI.Label(new Rect(100, 70, 10, 30), "Y");
            craftControl.arcadeControlFactors.y = float.TryParse(GUI.TextField(new Rect(120, 70, 60, 20), craftControl.arcadeControlFactors.y.ToString()), out typed) ? typed : craftControl.arcadeControlFactors.y;
            GUI.Label(new Rect(190, 70, 10, 30), "Z");
            craftControl.arcadeControlFactors.z = float.TryParse(GUI.TextField(new Rect(200, 70, 60, 20), craftControl.arcadeControlFactors.z.ToString()), out typed) ? typed : craftControl.arcadeControlFactors.z;
            GUI.Label(new Rect(10, 90, 200, 30), "Arcade Max angels");
            GUI.Label(new Rect(10, 110, 10, 30), "X");
            // Only X and Z of the maximum angles are editable.
            craftControl.arcadeMaxAngles.x = float.TryParse(GUI.TextField(new Rect(30, 110, 30, 20), craftControl.arcadeMaxAngles.x.ToString()), out typed) ? typed : craftControl.arcadeMaxAngles.x;
            GUI.Label(new Rect(130, 110, 10, 30), "Z");
            craftControl.arcadeMaxAngles.z = float.TryParse(GUI.TextField(new Rect(150, 110, 30, 20), craftControl.arcadeMaxAngles.z.ToString()), out typed) ? typed : craftControl.arcadeMaxAngles.z;
            GUI.Label(new Rect(10, 130, 250, 30), "Arcade Max angular velocity");
            GUI.Label(new Rect(10, 150, 10, 30), "X");
            craftControl.arcadeMaxAngularVelocity.x = float.TryParse(GUI.TextField(new Rect(30, 150, 30, 20), craftControl.arcadeMaxAngularVelocity.x.ToString()), out typed) ? typed : craftControl.arcadeMaxAngularVelocity.x;
            GUI.Label(new Rect(70, 150, 10, 30), "Y");
            craftControl.arcadeMaxAngularVelocity.y = float.TryParse(GUI.TextField(new Rect(90, 150, 30, 20), craftControl.arcadeMaxAngularVelocity.y.ToString()), out typed) ? typed : craftControl.arcadeMaxAngularVelocity.y;
            GUI.Label(new Rect(130, 150, 10, 30), "Z");
            craftControl.arcadeMaxAngularVelocity.z = float.TryParse(GUI.TextField(new Rect(150, 150, 30, 20), craftControl.arcadeMaxAngularVelocity.z.ToString()), out typed) ? typed : craftControl.arcadeMaxAngularVelocity.z;

            GUI.Label(new Rect(10, 180, 150, 30), "Semi Sim Mode Multiplier");
            // The semi-simulation and tilt values are single floats, edited the same way as the
            // vector components above.
            craftControl.semiSimModeMultiplier = float.TryParse(GUI.TextField(new Rect(10, 200, 30, 30), craftControl.semiSimModeMultiplier.ToString()), out typed) ? typed : craftControl.semiSimModeMultiplier;
            GUI.Label(new Rect(10, 230, 180, 30), "Semi Sim Yaw Control Factor");
            craftControl.semiSimYawControlFactor = float.TryParse(GUI.TextField(new Rect(10, 250, 60, 30), craftControl.semiSimYawControlFactor.ToString()), out typed) ? typed : craftControl.semiSimYawControlFactor;
            GUI.Label(new Rect(10, 280, 220, 30), "Semi Sim Max angular velocity");
            craftControl.semiSimMaxYawAngVelocity = float.TryParse(GUI.TextField(new Rect(10, 300, 30, 30), craftControl.semiSimMaxYawAngVelocity.ToString()), out typed) ? typed : craftControl.semiSimMaxYawAngVelocity;

            GUI.Label(new Rect(10, 330, 150, 30), "Tilt sensitivity");
            craftControl.tiltRollSensitivity = float.TryParse(GUI.TextField(new Rect(10, 350, 30, 30), craftControl.tiltRollSensitivity.ToString()), out typed) ? typed : craftControl.tiltRollSensitivity;

            GUI.Label(new Rect(10, 380, 180, 30), "Pitch Sensitivity");
            craftControl.tiltPitchSensitivity = float.TryParse(GUI.TextField(new Rect(10, 400, 30, 30), craftControl.tiltPitchSensitivity.ToString()), out typed) ? typed : craftControl.tiltPitchSensitivity;
        }

    }

    public void OnCameraClick() {
        AircraftController.controller.changeCamera = true;
    }

    public void OnBrakesButtonClick() {
        AircraftController.controller.BrakeButtonClick();
    }

    public void OnLandingGearButtonClick() {
        AircraftController.controller.LandingGearButtonClick();
    }

    /// <summary>
    /// Reloads the current scene, reapplying the stored choices and discarding any tweaked values.
    /// </summary>
    public void OnRestartClick() {
        Application.LoadLevel(Application.loadedLevelName);
    }
}
