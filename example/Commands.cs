/*
 * Runs one text command at a time: Execute splits a line into words, switches on the first word
 * and either drives the engine host (wait, frame, pause, load) or sets the input state the game's
 * scripts read (tilt, touch, keys, axes, screen size, keyboard mode). Click and Slider reach game
 * objects by reflection, calling a public method or setting a named slider field as a UI event
 * would. Show prints a snapshot of what is on screen: open panels, menu, loading and HUD state,
 * world, aircraft and water effects, and a fixed list of prefs read through Pref.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using UnityEngine;

/// <summary>
/// One typed command a line: it feeds the input the scripts read (time, tilt, touches, keys, axes,
/// button clicks, sliders, GUI) and prints what a player would see (show, prefs).
/// </summary>
public static class Commands {

	public const string Usage = "commands: wait <s> | frame [n] | tilt <x> <y> <z> | touch <x> <y> [began|moved|stationary|ended] | untouch"
		+ " | key|keydown|keyup <KeyCode> | axis <name> <value> | click <Method> [args] | slider <field> <value>"
		+ " | gui <text> | type <n> <text> | screen <w> <h> | pause on|off | keyboard on|off | load <scene> | show | prefs <key>";

	/// <summary>
	/// Show prints these keys in this order, each through Pref.
	/// </summary>
	static readonly string[] ShownPrefs = {
		"LevelProgress", "DifficultyMode", "LastLoadedChapter", "LastLoadedLevel", "AdsEnabled", "RewindCounter",
		"RewindAdCounter", "PitchSensitivity", "RollSensitivity", "SoundVolume", "Language"
	};

	static float F (string s) { return float.Parse (s, CultureInfo.InvariantCulture); }

	public static void Execute (string line) {
		// A null separator splits on any whitespace, and RemoveEmptyEntries drops runs of it, so
		// "tilt  0 1 0" gives four words.
		string[] a = line.Trim ().Split ((char[]) null, StringSplitOptions.RemoveEmptyEntries);
		if (a.Length == 0 || a[0].StartsWith ("#")) return;
		// The text after the first word with its inner spacing kept; gui and type take their label
		// or text from it, so it may hold spaces.
		string rest = a.Length > 1 ? line.Trim ().Substring (a[0].Length).Trim () : "";
		// A one-word line matches no case, and so prints Usage, unless it is show, frame or
		// untouch; "wait" alone prints Usage.
		switch (a.Length > 1 || a[0] == "show" || a[0] == "frame" || a[0] == "untouch" ? a[0] : "") {
		case "wait": EngineHost.Run (F (a[1])); break;
		// With no count one frame runs; a count of 0 or less runs none.
		case "frame": for (int n = a.Length > 1 ? int.Parse (a[1]) : 1; n > 0; n--) EngineHost.Frame (); break;
		case "tilt": Input.acceleration = new Vector3 (F (a[1]), F (a[2]), F (a[3])); break;
		case "touch":
			// The phase name is matched ignoring case; without one the touch begins.
			TouchPhase phase = a.Length > 3 ? (TouchPhase) Enum.Parse (typeof (TouchPhase), a[3], true) : TouchPhase.Began;
			Touch touch = new Touch ();
			touch.fingerId = 0;
			touch.position = new Vector2 (F (a[1]), F (a[2]));
			touch.phase = phase;
			Input.SetTouches (touch);
			Input.mousePosition = new Vector3 (F (a[1]), F (a[2]), 0);
			// The mouse mirrors the single touch, with button 0 held in every phase but Ended and
			// Canceled.
			Input.SetMouseButton (0, phase != TouchPhase.Ended && phase != TouchPhase.Canceled);
			break;
		case "untouch": Input.SetTouches (); Input.SetMouseButton (0, false); break;
		// The key is held for one frame and released for the next, so scripts see it go down and
		// then come up.
		case "key": Input.PressKey (Key (a[1])); EngineHost.Frame (); Input.ReleaseKey (Key (a[1])); EngineHost.Frame (); break;
		case "keydown": Input.PressKey (Key (a[1])); break;
		case "keyup": Input.ReleaseKey (Key (a[1])); break;
		case "axis": Input.SetAxis (a[1], F (a[2])); break;
		case "click": Click (a); break;
		case "slider": Slider (a[1], F (a[2])); break;
		case "gui": GUI.Click (rest); break;
		// The text drops the first argument from rest: "type 2 hello world" types "hello world"
		// into field 2.
		case "type": GUI.Type (int.Parse (a[1]), rest.Substring (a[1].Length).Trim ()); break;
		case "screen": Screen.width = int.Parse (a[1]); Screen.height = int.Parse (a[2]); break;
		// Any word but "on" unpauses.
		case "pause": EngineHost.Pause (a[1] == "on"); break;
		// A device without a touch screen: the aircraft reads the keys and axes instead of the tilt.
		case "keyboard": AircraftController.controller.isTouchDevice = a[1] != "on"; break;
		case "load": EngineHost.LoadScene (a[1]); break;
		case "show": Show (); break;
		case "prefs": Console.WriteLine (a[1] + " = " + Pref (a[1])); break;
		default: Console.WriteLine (Usage); break;
		}
	}

	static KeyCode Key (string name) { return (KeyCode) Enum.Parse (typeof (KeyCode), name, true); }

	// Calls the named public method of the game's behaviour that has it, as an NGUI button's
	// notify does. Arguments: strings as typed, numbers parsed, "self" for the behaviour's own
	// object and a field name for what that field holds; a missing one is null.
	static void Click (string[] a) {
		foreach (MonoBehaviour b in UnityEngine.Object.FindObjectsOfType<MonoBehaviour> ()) {
			foreach (MethodInfo m in b.GetType ().GetMethods (BindingFlags.Public | BindingFlags.Instance)) {
				ParameterInfo[] ps = m.GetParameters ();
				// Methods declared in Unity's own assembly are skipped, as are methods with fewer
				// parameters than words given; a method with more parameters gets defaults for the
				// rest.
				if (m.Name != a[1] || m.DeclaringType.Assembly == typeof (MonoBehaviour).Assembly || ps.Length < a.Length - 2) continue;
				object[] args = new object[ps.Length];
				for (int i = 0; i < ps.Length; i++) args[i] = Arg (b, ps[i].ParameterType, i + 2 < a.Length ? a[i + 2] : null);
				Console.WriteLine ("click " + b.GetType ().Name + "." + m.Name);
				// Unwrapping the reflection wrapper rethrows the method's own exception with its
				// stack trace kept.
				try { m.Invoke (b, args); } catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture (e.InnerException).Throw (); }
				// Only the first matching method of the first behaviour found is called.
				return;
			}
		}
		Console.WriteLine ("no method " + a[1]);
	}

	static object Arg (MonoBehaviour b, Type t, string s) {
		// A missing argument becomes the type's default: 0, false or null.
		if (s == null) return t.IsValueType ? Activator.CreateInstance (t) : null;
		if (t == typeof (string)) return s;
		if (t.IsEnum) return Enum.Parse (t, s, true);
		if (t.IsPrimitive) return Convert.ChangeType (s, t, CultureInfo.InvariantCulture);
		// A word that names no public instance field of the behaviour gives null.
		object o = s == "self" ? b.gameObject : b.GetType ().GetField (s)?.GetValue (b);
		// A GameObject parameter given a field holding a component gets that component's object.
		if (t == typeof (GameObject) && o is Component c) return c.gameObject;
		return t.IsInstanceOfType (o) ? o : null;
	}

	// A menu slider or toggle changes as NGUI's OnValueChange reports it; the game's touch sliders
	// are put at the value.
	static void Slider (string field, float value) {
		// The menu is tried first; the `is` test fails when the control is absent, the field is
		// unknown or it holds no slider of that kind.
		if (MainMenuControl.control && typeof (MainMenuControl).GetField (field)?.GetValue (MainMenuControl.control) is UISlider s) {
			s.value = value;
			// Setting the value alone does not apply it; UpdateSettingsScreen is what acts on the
			// change.
			MainMenuControl.control.UpdateSettingsScreen (s);
		} else if (GameManager.manager && typeof (GameManager).GetField (field)?.GetValue (GameManager.manager) is InputSlider i) {
			i.SetValueInstant (value);
		} else {
			Console.WriteLine ("no slider " + field);
		}
	}

	public static string Pref (string key) {
		if (!PlayerPrefs.HasKey (key)) return "(none)";
		string s = PlayerPrefs.GetString (key);
		if (s != "") return s;
		int i = PlayerPrefs.GetInt (key);
		float f = PlayerPrefs.GetFloat (key);
		// A non-zero int is printed as an int; otherwise a non-zero float is printed in invariant
		// form, and when both are zero the result is "0". A stored 0.5 gives "0.5", a stored 3
		// gives "3".
		return i != 0 || f == 0 ? i.ToString () : f.ToString (CultureInfo.InvariantCulture);
	}

	static string V (UISlider s) { return V (s.value); }
	/// <summary>
	/// At most two decimals, trailing zeros dropped: 1 prints "1", 0.456 prints "0.46".
	/// </summary>
	static string V (float f) { return f.ToString ("0.##", CultureInfo.InvariantCulture); }

	static string Text (UILabel label) { return label ? label.text : "-"; }

	/// <summary>
	/// Math.Round rounds halves to even, so 2.5 prints "2".
	/// </summary>
	static string R (float f) { return ((int) Math.Round (f)).ToString (CultureInfo.InvariantCulture); }

	static string P (Vector3 v) { return "(" + R (v.x) + ", " + R (v.y) + ", " + R (v.z) + ")"; }

	static string OnOff (bool on) { return on ? "on" : "off"; }

	static void Show () {
		Console.WriteLine ("scene: " + Application.loadedLevelName + (PluginManager.manager ? " (PluginManager kept)" : ""));
		StringBuilder sb = new StringBuilder ("open:");
		foreach (UIPanel p in UnityEngine.Object.FindObjectsOfType<UIPanel> ()) {
			// As NGUI draws it: a panel inside another fades with it.
			float alpha = p.alpha;
			for (Transform t = p.transform.parent; t != null; t = t.parent) if (t.GetComponent<UIPanel> ()) alpha *= t.GetComponent<UIPanel> ().alpha;
			// Only panels whose combined alpha is over one half count as open: a panel at 1 inside
			// one at 0.4 comes to 0.4 and is not listed.
			if (alpha > 0.5f) sb.Append (" " + p.gameObject.name);
		}
		Console.WriteLine (sb);

		SplashScreen splash = UnityEngine.Object.FindObjectOfType<SplashScreen> ();
		if (splash) Console.WriteLine ("splash: image 1 " + (splash.splash1.enabled ? "shown, alpha " + splash.splash1.color.a.ToString ("0.00", CultureInfo.InvariantCulture) : "hidden")
			+ ", image 2 " + (splash.splash2.enabled ? "shown, alpha " + splash.splash2.color.a.ToString ("0.00", CultureInfo.InvariantCulture) : "hidden"));

		MainMenuControl menu = MainMenuControl.control;
		if (menu) {
			sb = new StringBuilder ("chapter: " + menu.chapterText.text);
			for (int i = 0; i < menu.chapterIndicators.Length; i++)
				if (menu.chapterIndicators[i].spriteName == "Airplane Circle 2") {
					// The indicator with that sprite is taken as the current chapter, printed
					// 1-based against the chapter count, followed by each level's lock, badge and
					// ad state.
					sb.Append (" (" + (i + 1) + "/" + menu.chapters.Length + ")");
					foreach (LevelButton b in menu.chapters[i].levels)
						sb.Append (" L" + b.levelNumber + ":" + (b.lockIcon.enabled ? "locked" : "open")
							+ (b.badgeIcon.enabled ? "," + b.badgeIcon.spriteName : "") + (b.videoAdIcon.enabled ? ",ad" : ""));
				}
			sb.Append (" arrows:" + (menu.leftArrow.activeSelf ? "<" : "") + (menu.rightArrow.activeSelf ? ">" : ""));
			sb.Append (menu.unlockAllLevelsButton.activeSelf ? " buy-button" : "");
			// An inactive mode button is reported as the marked mode, numbered from 1.
			for (int i = 0; i < menu.modeButtons.Length; i++) if (!menu.modeButtons[i].activeSelf) sb.Append (" mode marked:" + (i + 1));
			Console.WriteLine (sb);
			// The settings line appears only while the settings screen is active in the hierarchy.
			if (menu.settingsScreen.activeInHierarchy) Console.WriteLine ("settings: pitch " + V (menu.pitchSensitivitySlider) + " roll " + V (menu.rollSensitivitySlider)
				+ " volume " + V (menu.volumeSlider) + " terrain " + V (menu.terrainQualitySlider) + " trees " + V (menu.treesToggle) + " shadows "
				+ V (menu.shadowsToggle) + " vibration " + V (menu.vibrationToggle) + " | listener volume " + V (AudioListener.volume) + " | language " + Text (menu.languageLabel));
		}

		LoadWorld world = UnityEngine.Object.FindObjectOfType<LoadWorld> ();
		if (world) Console.WriteLine ("loading: " + (world.firstTimeText.enabled ? "first-time text" : "loading text") + ", background x " + V (world.backGroundImage.localPosition.x)
			+ " x-scale " + V (world.backGroundImage.localScale.x));

		GameManager game = GameManager.manager;
		if (game) Console.WriteLine ("hud: speed " + Text (game.speedText) + " | altitude " + Text (game.altitudeText) + " | heading "
			+ Text (game.headingText) + " | notification " + Text (game.notificationText) + " | timer " + Text (game.timerLabel)
			+ " | sliders" + (game.enginePowerSlider.gameObject.activeInHierarchy ? " thrust" : "") + (game.flapsSlider.gameObject.activeInHierarchy ? " flaps" : "")
			+ (game.yawSlider.gameObject.activeInHierarchy ? " yaw" : "") + " | medal " + game.levelCompleteModeSprite.spriteName + " " + game.levelCompleteModeText.key);

		if (game) {
			// Sun or moon, the storm's rain and fog, the runway lights, the lightning (the flag it keeps) and the lit radar places.
			bool lights = false, storm = CameraControl.control && CameraControl.control.rainStormEffect.activeSelf;
			// The lights count as on when any runway light of any airport is active and emitting.
			foreach (Airport a in game.airports) foreach (ParticleSystem l in a.runwayLights) lights |= l.gameObject.activeInHierarchy && l.enableEmission;
			// The flag is a private instance field of Lightning, so it is read by reflection.
			bool bolts = (bool) typeof (Lightning).GetField ("lightningOn", BindingFlags.NonPublic | BindingFlags.Instance).GetValue (game.lightning);
			sb = new StringBuilder ("world: " + (game.sunLight.gameObject.activeSelf ? "day" : "night") + (storm ? ", storm (rain)" : "")
				+ (RenderSettings.fog ? ", fog " + V (RenderSettings.fogStartDistance) + " to " + V (RenderSettings.fogEndDistance) : "")
				+ " | runway lights " + OnOff (lights) + " | lightning " + OnOff (bolts) + " | radar places");
			// Sprites and targets share indices, so an enabled sprite names the place at the same
			// index.
			for (int i = 0; i < game.radarSprites.Length; i++) if (game.radarSprites[i].enabled) sb.Append (" " + game.radarSpriteTargets[i].name);
			Console.WriteLine (sb);
			Terrain land = Terrain.activeTerrain;
			Console.WriteLine ("terrain: pixel error " + V (land.heightmapPixelError) + ", basemap distance " + V (land.basemapDistance) + ", trees "
				+ OnOff (game.terrainTrees.activeSelf) + ", shadows " + OnOff (AircraftController.controller && AircraftController.controller.shadowsHolder != null));
			sb = new StringBuilder ("scenery:");
			foreach (MonoBehaviour m in UnityEngine.Object.FindObjectsOfType<MonoBehaviour> ()) {
				// RandomRotation reports its first rotor and DummyAircraftRotor its rotor
				// transform; UFOControl and Controller are listed by position alone.
				Transform rotor = m is RandomRotation r ? r.rotors[0] : m is DummyAircraftRotor d ? d.rotorTransform : null;
				if (rotor || m is UFOControl || m is Controller)
					sb.Append (" " + m.name + " " + P (m.transform.position) + (rotor ? " rotor " + R (rotor.localRotation.eulerAngles.z) : ""));
			}
			Console.WriteLine (sb);
		}

		AircraftController craft = AircraftController.controller;
		// The gear factor reads as down only at exactly 1, up only at exactly 0, and moving
		// anywhere between.
		if (craft) Console.WriteLine ("aircraft: speed " + craft.speedInKnts.ToString ("0.0", CultureInfo.InvariantCulture) + " kts, altitude "
			+ craft.altitudeInFts.ToString ("0", CultureInfo.InvariantCulture) + " ft, crashed " + craft.crashed + ", position " + P (craft.thisTransform.position)
			+ ", heading " + R (craft.thisTransform.eulerAngles.y) + ", gear " + (craft.landingGearFactor == 1f ? "down" : craft.landingGearFactor == 0f ? "up" : "moving")
			+ ", brakes " + OnOff (craft.brakeInput) + ", camera " + craft.airCraft.GetCameraType () + (craft.airCraft.GetCameraType () == AircraftController.CameraType.cockPit ? " (cockpit)" : ""));
		// Only aircraft built with a buoyancy point, that is the water ones, get this line.
		if (craft && craft.bouyancyPoint) Console.WriteLine ("water: spray " + (craft.bouyancyPoint.sprayParticles[0].isPlaying ? "rate " + V (craft.bouyancyPoint.sprayParticles[0].emissionRate) : "off")
			+ ", splash sound " + (craft.bouyancyPoint.waterSplashSound.isPlaying ? "volume " + V (craft.bouyancyPoint.waterSplashSound.volume) : "off"));

		if (Social.Reports.Count > 0) Console.WriteLine ("social reports: " + string.Join (", ", Social.Reports));

		sb = new StringBuilder ("prefs:");
		foreach (string key in ShownPrefs) sb.Append (" " + key + "=" + Pref (key));
		Console.WriteLine (sb);
	}
}
