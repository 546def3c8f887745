/*
 * Shows two splash sprites in turn, each opaque for showTime and then fading over fadeTime, and
 * loads the main menu through pluginManager once both have finished.
 */
using UnityEngine;

public class SplashScreen : MonoBehaviour {
    public SpriteRenderer splash1;
    public SpriteRenderer splash2;
    public PluginManager pluginManager;

    public float showTime;
    public float fadeTime;
    private float totalSplashTime;
    private bool startTimeFlag;
    private float startTime;

    void Awake() {
        splash1.enabled = true;
        splash2.enabled = false;
    }

    void Start() {
        startTimeFlag = true;
        totalSplashTime = showTime + fadeTime;
    }

    void Update() {
        // Timing starts at the first Update, not at Start.
        if (startTimeFlag) {
            startTimeFlag = false;
            startTime = Time.time;
        }

        float elapsed = Time.time - startTime;
        if (elapsed <= totalSplashTime) {
            splash1.enabled = true;
            splash2.enabled = false;
            // Before showTime the ratio is negative and Color.Lerp clamps it, so alpha stays 1.
            // With showTime 2 and fadeTime 1, alpha is 0.5 at 2.5 s.
            splash1.color = Color.Lerp(new Color(1f, 1f, 1f, 1f), new Color(1f, 1f, 1f, 0f), (elapsed - showTime) / fadeTime);
        } else if (elapsed <= totalSplashTime * 2) {
            splash1.enabled = false;
            splash2.enabled = true;
            elapsed -= totalSplashTime;
            splash2.color = Color.Lerp(new Color(1f, 1f, 1f, 1f), new Color(1f, 1f, 1f, 0f), (elapsed - showTime) / fadeTime);
        } else {
            splash1.enabled = false;
            splash2.enabled = false;
            // The menu load is requested every frame from then on.
            if (elapsed > totalSplashTime * 2f + 0.1f) {
                pluginManager.LoadMenu();
            }
        }
    }
}
