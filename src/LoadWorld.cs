/*
 * Shows a loading screen, sizes its background to the screen, places the shared aircraft and keeps
 * it across scenes, then loads the Game scene.
 */
using UnityEngine;

public class LoadWorld : MonoBehaviour {

	public Transform 		backGroundImage;
	public AudioListener	thisAudioListener;
	public SpriteRenderer	loadingText;
	public SpriteRenderer	firstTimeText;

	bool loadGameFlag = true;

	void Awake () {
		// The first-time text appears once, because the flag is cleared right after.
		if (PluginManager.manager && PluginManager.manager.playingForTheFirstTime) {
			firstTimeText.enabled = true;
			loadingText.enabled = false;
			PluginManager.manager.playingForTheFirstTime = false;
		}
		else {
			firstTimeText.enabled = false;
			loadingText.enabled = true;
		}


	}

	void Start () {
		float aspectRatio = (Screen.width * 1.0f) / (Screen.height * 1.0f);		
		
		// The offset changes linearly with aspect ratio: at 4:3 it is 0.22, and near 16:9 it is
		// about 0.
		float bgXPos = 0.22f + (-0.59399f + 0.09f) * (aspectRatio - 1.33333f);
		backGroundImage.localPosition = new Vector3 (bgXPos, 0, 1);
		
		// Screens wider than 16:9 stretch the background to the aspect ratio and center it.
		if (aspectRatio > 1.777f) {
			backGroundImage.localScale    = new Vector3 (aspectRatio, 1, 1);
			backGroundImage.localPosition = new Vector3 (0, 0, 1);
		}

		AircraftController.controller.thisTransform.position = new Vector3 (0, 1, -612);
		DontDestroyOnLoad(AircraftController.controller.gameObject);
	}

	void Update () {
		// The load starts half a second after this scene loads, and only once.
		if (loadGameFlag && Time.timeSinceLevelLoad > 0.5f) {
			loadGameFlag = false;			
			Application.LoadLevel ("Game");
			Destroy (gameObject, 0.25f);
		}
	}

}
