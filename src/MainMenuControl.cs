/*
 * Runs the game's main menu. It has three tabs (chapters, difficulty mode, settings) whose panels
 * cross-fade, and a chapter carousel that slides sideways. Each chapter's level buttons are locked
 * or unlocked from saved progress. Overlay panels handle quitting, rate-us, rewarded-ad unlocks,
 * buying the full game, a vibration notice and a share gate. All persistent state lives in
 * PlayerPrefs keys. Screen state is the pair currentPanel/previousPanel: every transition sets
 * both, then Update fades previousPanel to 0 before raising currentPanel to 1. Start lays out the
 * chapters, opens the chapters tab through PlayButtonClick(gameObject), then may push the rate-us
 * or vibration overlay. Social sign-in through Google Play Games gates the leaderboard and
 * achievement buttons.
 */
using UnityEngine;
using GooglePlayGames;

public class MainMenuControl : MonoBehaviour
{
    /// <summary>
    /// Set in Awake so other scripts can reach the menu instance; if several instances wake, the
    /// last one to run Awake wins.
    /// </summary>
    public static MainMenuControl control;
    const string colorProperty = "_Color";
    /// <summary>
    /// Static, so it keeps its value across scene loads and Start activates the platform and signs
    /// in only while it is false; the leaderboard and achievement buttons reset it when the
    /// platform reports the user is no longer authenticated.
    /// </summary>
    public static bool loggedInToSocial = false;

    /// <summary>
    /// The distance between leftEdge and rightEdge becomes chapDist, the spacing of chapters in the
    /// carousel; pointerTransform is the marker that slides next to the selected tab button.
    /// </summary>
    public Transform backGroundTransform, pointerTransform, chaptersHolder,
                     leftEdge, rightEdge, flightCameraTransform;

    public Renderer backGroundRenderer;

    /// <summary>
    /// transparencySpeed is alpha change per unscaled second for panel fades, so a speed of 2 fades
    /// a panel fully in or out in half a second; chapterPanelMovementSpeed is not used by the code
    /// shown.
    /// </summary>
    public float backGroundScrollSpeed, bottomBgSpeed, bottomBgAmp,
                 pointerMovementSpeed, transparencySpeed, chapterPanelMovementSpeed;

    public UIButton playButton, modeButton, settingsButton;
    public UIPanel chaptersScreenPanel, modeScreenPanel,
                     settingsScreenPanel, quitScreenPanel, aDScreenPanel,
                     notificationPanel, twitterPanel, vibrationScreenPanel,
                     buyFullGamePanel;

    public UISprite bottomBGWaves, comingSoonText;
    public UISprite[] chapterIndicators;

    public GameObject chaptersScreen, leftArrow, rightArrow, modeSelectionScreen,
                     settingsScreen, quitScreen, aDScreen,
                     notificationScreen, rateUsScreen, twitterScreen, socialButtons,
                     unlockAllLevelsButton, buyFullGameScreen;

    public GameObject[] modeButtons;

    public Transform[] modeSprites;

    public Material[] airplaneMaterials;

    public UISlider rollSensitivitySlider, pitchSensitivitySlider, treesToggle,
                    volumeSlider, terrainQualitySlider, shadowsToggle, vibrationToggle;

    public UILabel languageLabel;
    public UIPanel rateUsPanel;
    public UILabel adScreenLabel;
    public ChapterHolder[] chapters;
    public UILabel chapterText;
    public UIPanel chaptersFadeObjects;

    public AudioSource menuMusic;
    /// <summary>
    /// Multiplied with the user's 0 to 1 volume, so the menu never plays louder than half: stored
    /// volume 10 gives 1.0 * 0.5 = 0.5 on the AudioListener.
    /// </summary>
    float mainMenuDefVolume = 0.5f;
    float reconnectionCheckInterval = 1f;

    /// <summary>
    /// Shared loop counter used by the loops in Start, UpdateChapterNavigation,
    /// UpdateChapterIndicators and UpdateModeSelectionScreen; a loop body that called another of
    /// these would overwrite it.
    /// </summary>
    int i;
    Vector3 pointerTargetPos;
    /// <summary>
    /// currentPanel is the panel being faded in and previousPanel the one being faded out; Update
    /// reads currentPanel every frame, so it must be non-null once Start has run PlayButtonClick.
    /// </summary>
    UIPanel currentPanel, previousPanel;

    int noOfChapters;
    /// <summary>
    /// Horizontal gap between neighbouring chapters, zero until Start measures it; also used as the
    /// unit for slideOffset in Update.
    /// </summary>
    float chapDist = 0;
    /// <summary>
    /// Zero-based chapter index, while PlayerPrefs keys and LevelButtonClick use one-based chapter
    /// numbers.
    /// </summary>
    int currentChapter;

    Vector3 touchStartPosition, touchEndPosition;
    bool updateChapterText;
    float userVolume;

    /// <summary>
    /// One-based chapter number picked in LevelButtonClick when the ad screen is opened;
    /// AdYesButtonClick and its ad listener read it later to unlock and load that chapter.
    /// </summary>
    int adUnlockChapNum;
    float lastReconnectedCheckTime;
    float lastAdLoadingNotificationTime;
    bool showingAdNotification;
    bool advertisementIsReadyFlag;
    /// <summary>
    /// Scene name stored when the share gate opens; TwitterCloseButton loads it.
    /// </summary>
    string twitterLoadLevel;
    /// <summary>
    /// Tab panel to return to when the quit screen is dismissed, by Escape or DontQuitButtonClick.
    /// </summary>
    UIPanel quitScreenBeforePanel;

    void Awake()
    {
        control = this;
        // The unlock-all button is only active when the AdsEnabled key is exactly 1; a missing key
        // reads as 0 and hides it.
        NGUITools.SetActive(unlockAllLevelsButton, PlayerPrefs.GetInt("AdsEnabled") == 1);
    }

    // Use this for initialization
    void Start()
    {
        //--------------------
        pointerTransform.localPosition = new Vector3(playButton.transform.localPosition.x + 66, pointerTransform.localPosition.y, 0);
        // The pointer starts 66 units right of the play button; its target is set to where it
        // already is so SmoothDamp does not move it until a tab button sets a new target y.
        pointerTargetPos = pointerTransform.localPosition;

        // Tabs start invisible and inactive; PlayButtonClick then activates the chapters screen
        // and Update fades its panel up from 0.
        chaptersScreenPanel.alpha = 0;
        modeScreenPanel.alpha = 0;
        settingsScreenPanel.alpha = 0;

        NGUITools.SetActive(chaptersScreen, false);
        NGUITools.SetActive(modeSelectionScreen, false);
        NGUITools.SetActive(settingsScreen, false);

        noOfChapters = chapters.Length;
        // Chapter i is placed at i * chapDist and the holder is later moved to -currentChapter *
        // chapDist, which puts the chosen chapter at the holder's origin: with chapDist 1000,
        // chapter 2 sits at 2000 and the holder at -2000.
        chapDist = Mathf.Abs(rightEdge.localPosition.x - leftEdge.localPosition.x);

        for (i = 0; i < chapters.Length; i++)
        {
            chapters[i].thisTransform.localPosition = new Vector3(i * chapDist, 0, 0);
        }

        for (i = 0; i < airplaneMaterials.Length; i++)
        {
            // Sets every listed airplane material's _Color to opaque white each time the menu
            // starts.
            airplaneMaterials[i].SetColor(colorProperty, new Color(1, 1, 1));
        }

        //---------------
        PlayButtonClick(gameObject);

        SetupLanguage();

        //---------------
        menuMusic.Play();
        // SoundVolume is stored as an integer 0 to 10: 7 becomes 0.7, and the listener volume
        // becomes 0.5 * 0.7 = 0.35.
        userVolume = PlayerPrefs.GetInt("SoundVolume") / 10f;
        AudioListener.volume = mainMenuDefVolume * userVolume;

        //---------------
        flightCameraTransform.position = new Vector3(currentChapter * 100, 9.5f, -18);

        //---------------
        float aspect = ((Screen.width * 1.0f) / (Screen.height * 1.0f));
        // Spacing grows linearly with aspect ratio from 164 at 4:3: at 16:9 (1.778) it is 164 +
        // 134.998 * 0.444, about 224, so the buttons spread over wider screens.
        float levelButtonSpacing = 164 + 134.99832f * (aspect - 1.333333f);

        for (i = 0; i < chapters.Length; i++)
        {
            if (chapters[i].levels.Length > 0)
            {
                if (chapters[i].levels.Length == 6)
                {
                    // Six buttons sit at -2.5 to +2.5 spacings, centred on zero with one spacing
                    // between neighbours.
                    chapters[i].levels[0].thisTransform.localPosition = -Vector3.right * 2.5f * levelButtonSpacing;
                    chapters[i].levels[1].thisTransform.localPosition = -Vector3.right * 1.5f * levelButtonSpacing;
                    chapters[i].levels[2].thisTransform.localPosition = -Vector3.right * 0.5f * levelButtonSpacing;
                    chapters[i].levels[3].thisTransform.localPosition = Vector3.right * 0.5f * levelButtonSpacing;
                    chapters[i].levels[4].thisTransform.localPosition = Vector3.right * 1.5f * levelButtonSpacing;
                    chapters[i].levels[5].thisTransform.localPosition = Vector3.right * 2.5f * levelButtonSpacing;
                }
                else if (chapters[i].levels.Length == 5)
                {
                    // With five buttons they sit at -2, -1, +1 and +2 spacings; index 2 keeps its
                    // authored position, and chapters with other counts keep their whole authored
                    // layout.
                    chapters[i].levels[0].thisTransform.localPosition = -Vector3.right * 2 * levelButtonSpacing;
                    chapters[i].levels[1].thisTransform.localPosition = -Vector3.right * 1 * levelButtonSpacing;
                    chapters[i].levels[3].thisTransform.localPosition = Vector3.right * 1 * levelButtonSpacing;
                    chapters[i].levels[4].thisTransform.localPosition = Vector3.right * 2 * levelButtonSpacing;
                }
            }
        }

        //---------------
        if (PlayerPrefs.GetInt("ShowGameComplete") == 1)
        {
            // After the game is completed the menu steps one chapter past the one PlayButtonClick
            // chose (clamped to the last) and pushes the rate-us panel; the flag is cleared and
            // saved so this happens only once.
            currentChapter++;
            UpdateChapterNavigation();
            PlayerPrefs.SetInt("ShowGameComplete", 0);
            PlayerPrefs.Save();

            NGUITools.SetActive(rateUsScreen, true);
            previousPanel = currentPanel;
            currentPanel = rateUsPanel;
            currentPanel.alpha = 0;
        }

        // The flag only becomes true through a successful Authenticate callback, so a failed
        // sign-in is tried again on the next menu load.
        if (!loggedInToSocial)
        {
            PlayGamesPlatform.DebugLogEnabled = false;
            PlayGamesPlatform.Activate();

            Social.localUser.Authenticate((bool success) =>
            {
                loggedInToSocial = success;
                UpdateAchievemnts();
            });
        }
        else
        {
            UpdateAchievemnts();
        }

     //------------
        if (PlayerPrefs.GetInt("ShowedVibrationMessage") == 0)
        {

            // The vibration notice shows until VibrationOkButtonClick saves
            // ShowedVibrationMessage; if rate-us was just pushed, it becomes previousPanel,
            // already at alpha 0, and the notice fades in over it.
            previousPanel = currentPanel;
            currentPanel = vibrationScreenPanel;
            currentPanel.alpha = 0;
            NGUITools.SetActive(vibrationScreenPanel.gameObject, true);
        }
        else
        {
            NGUITools.SetActive(vibrationScreenPanel.gameObject, false);
        }
    }

    public void LeaderBoardButtonClick()
    {
        // The static flag can be stale after the platform signs the user out, so the live
        // authenticated state overrides it first.
        if (!Social.localUser.authenticated)
        {
            loggedInToSocial = false;
        }
        if (loggedInToSocial)
        {
            Social.Active.ShowLeaderboardUI();
        }
        else
        {
            // After a successful sign-in the click is repeated, so the leaderboard opens.
            Social.localUser.Authenticate((bool success) =>
            {
                loggedInToSocial = success;
                UpdateAchievemnts();
                if (success) LeaderBoardButtonClick();
            });
        }
    }
    public void AchievementsButtonClick()
    {
        // Same flow as the leaderboard button: re-check the live state, show the UI when signed
        // in, otherwise sign in and repeat the click on success.
        if (!Social.localUser.authenticated)
        {
            loggedInToSocial = false;
        }
        if (loggedInToSocial)
        {
            Social.Active.ShowAchievementsUI();
        }
        else
        {
            Social.localUser.Authenticate((bool success) =>
            {
                loggedInToSocial = success;
                UpdateAchievemnts();
                if (success) AchievementsButtonClick();
            });
        }
    }

    /// <summary>
    /// Reports every fully starred chapter again on each call and ignores the results, so the
    /// platform receives the same 100 percent report repeatedly.
    /// </summary>
    public void UpdateAchievemnts()
    {
        for (int chapNumber = 1; chapNumber < 13; chapNumber++)
        {
            // CHnLVm holds the star count for chapter n, level m; a chapter counts only when all
            // five of its levels hold exactly 3. For example, CH4LV1 to CH4LV5 all at 3 reports
            // ACHIEVEMENT_ID_CHAPTER_4. Chapters 13 and above are never checked.
            if (PlayerPrefs.GetInt("CH" + (chapNumber) + "LV" + 1) == 3 &&
                PlayerPrefs.GetInt("CH" + (chapNumber) + "LV" + 2) == 3 &&
                PlayerPrefs.GetInt("CH" + (chapNumber) + "LV" + 3) == 3 &&
                PlayerPrefs.GetInt("CH" + (chapNumber) + "LV" + 4) == 3 &&
                PlayerPrefs.GetInt("CH" + (chapNumber) + "LV" + 5) == 3)
            {
                if (chapNumber == 1)
                {
                    Social.ReportProgress("ACHIEVEMENT_ID_CHAPTER_1", 100, (bool success) => { });
                }
                else if (chapNumber == 2)
                {
                    Social.ReportProgress("ACHIEVEMENT_ID_CHAPTER_2", 100, (bool success) => { });
                }
                else if (chapNumber == 3)
                {
                    Social.ReportProgress("ACHIEVEMENT_ID_CHAPTER_3", 100, (bool success) => { });
                }
                else if (chapNumber == 4)
                {
                    Social.ReportProgress("ACHIEVEMENT_ID_CHAPTER_4", 100, (bool success) => { });
                }
                else if (chapNumber == 5)
                {
                    Social.ReportProgress("ACHIEVEMENT_ID_CHAPTER_5", 100, (bool success) => { });
                }
                else if (chapNumber == 6)
                {
                    Social.ReportProgress("ACHIEVEMENT_ID_CHAPTER_6", 100, (bool success) => { });
                }
                else if (chapNumber == 7)
                {
                    Social.ReportProgress("ACHIEVEMENT_ID_CHAPTER_7", 100, (bool success) => { });
                }
                else if (chapNumber == 8)
                {
                    Social.ReportProgress("ACHIEVEMENT_ID_CHAPTER_8", 100, (bool success) => { });
                }
                else if (chapNumber == 9)
                {
                    Social.ReportProgress("ACHIEVEMENT_ID_CHAPTER_9", 100, (bool success) => { });
                }
                else if (chapNumber == 10)
                {
                    Social.ReportProgress("ACHIEVEMENT_ID_CHAPTER_10", 100, (bool success) => { });
                }
                else if (chapNumber == 11)
                {
                    Social.ReportProgress("ACHIEVEMENT_ID_CHAPTER_11", 100, (bool success) => { });
                }
                else if (chapNumber == 12)
                {
                    Social.ReportProgress("ACHIEVEMENT_ID_CHAPTER_12", 100, (bool success) => { });
                }
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // These velocities restart from zero every frame, so the SmoothDamp calls below carry no
        // momentum between frames and each frame simply moves a fraction of the remaining
        // distance.
        Vector3 chaptersVelocity = Vector3.zero;
        Vector3 flightCameraVelocity = Vector3.zero;

        //BackGroundMove
        backGroundRenderer.material.SetTextureOffset("_MainTex", backGroundRenderer.material.GetTextureOffset("_MainTex") + new Vector2(backGroundScrollSpeed * Time.unscaledDeltaTime, 0));
        // The x scale is the y scale times the screen aspect, so the background keeps its shape: y
        // 10 on 1920x1080 gives x 17.78.
        float newscale = backGroundTransform.localScale.y * Screen.width / Screen.height;
        backGroundTransform.localScale = new Vector3(newscale, backGroundTransform.localScale.y, 0);

        //BottomBGWaves
        float positionOffset = Mathf.Abs(bottomBgAmp * Mathf.Sin(Time.time * bottomBgSpeed));
        // |sin| makes positionOffset bounce between 0 and bottomBgAmp, so the left anchor offset
        // runs from -amp to 0 and the right from +amp to +2amp.
        bottomBGWaves.leftAnchor.Set(0, positionOffset - bottomBgAmp);
        bottomBGWaves.rightAnchor.Set(1, positionOffset + bottomBgAmp);

        //Pointer
        Vector3 pointerVelocity = Vector3.zero;
        pointerTransform.localPosition = Vector3.SmoothDamp(pointerTransform.localPosition, pointerTargetPos, ref pointerVelocity, pointerMovementSpeed);

        //TransPanel
        if (previousPanel != null && previousPanel.alpha > 0)
        {
            // Fades run one after the other: the outgoing panel must reach alpha 0 before the
            // incoming one starts rising, so a speed of 2 gives a full switch of about one second
            // on unscaled time.
            previousPanel.alpha = Mathf.MoveTowards(previousPanel.alpha, 0, Time.unscaledDeltaTime * transparencySpeed);
        }
        else
        {
            currentPanel.alpha = Mathf.MoveTowards(currentPanel.alpha, 1, Time.unscaledDeltaTime * transparencySpeed);
        }

        //chapters
        chaptersHolder.localPosition = Vector3.SmoothDamp(chaptersHolder.localPosition, new Vector3(-currentChapter * chapDist, -305f, 0),
                                      ref chaptersVelocity, 0.06f);

        //--------------
        float slideOffset = (chaptersHolder.localPosition - new Vector3(-currentChapter * chapDist, -305f, 0)).magnitude / chapDist;

        if (slideOffset < 0.5f)
        {
            // The faded objects are visible only near either end of a slide. At an offset of 0.05
            // the alpha is 0.5; from 0.1 to 0.9 the alpha is 0; near 1 (the first frames of a
            // step) it is close to 1 before dropping.
            chaptersFadeObjects.alpha = Mathf.InverseLerp(0.1f, 0, slideOffset);
        }
        else
        {
            chaptersFadeObjects.alpha = Mathf.InverseLerp(0.9f, 1, slideOffset);
        }

        // UpdateChapterNavigation raises the flag, and the name is written once on the first frame
        // the holder is more than a quarter chapter from its target.
        if (slideOffset > 0.25f && updateChapterText)
        {
            updateChapterText = false;
            chapterText.text = chapters[currentChapter].chapterName;
        }
        //--------------
        if (Input.GetMouseButtonDown(0)) //Detect touch start
        {
            if (Input.touchCount > 0)
            {
                touchStartPosition = Input.touches[0].position;
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            if (Input.touchCount > 0)
            {
                touchEndPosition = Input.touches[0].position;
            }

            float deltaTouchPosition = touchEndPosition.x - touchStartPosition.x;

            // The swipe threshold is one fifth of the screen height in whole pixels (1080 gives
            // 216); a rightward swipe goes to the previous chapter and a leftward one to the next.
            if (deltaTouchPosition > (Screen.height / 5))
            {
                LeftArrowClick();
            }
            else if (deltaTouchPosition < -(Screen.height / 5))
            {
                RightArrowClick();
            }
        }

        //AirplaneViewer
        flightCameraTransform.position = Vector3.SmoothDamp(flightCameraTransform.position, new Vector3(Mathf.Clamp(currentChapter, 0, 12) * 100, 9.5f, -18f),
                                                            ref flightCameraVelocity, 0.05f);

        //Quit Screen
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // Escape only acts on a panel whose alpha is exactly 1, so it does nothing during
            // fades. From any of the three tabs it opens the quit screen and remembers that tab;
            // the later branches close whichever overlay is fully shown.
            if (modeScreenPanel.alpha == 1 || settingsScreenPanel.alpha == 1 || chaptersScreenPanel.alpha == 1)
            {
                quitScreenBeforePanel = currentPanel;

                previousPanel = currentPanel;
                currentPanel = quitScreenPanel;
                currentPanel.alpha = 0;
                NGUITools.SetActive(quitScreen, true);
            }
            else if (quitScreenPanel.alpha == 1)
            {
                // Same steps as DontQuitButtonClick: return to the tab that was showing when the
                // quit screen opened.
                previousPanel = currentPanel;
                currentPanel = quitScreenBeforePanel;
                currentPanel.alpha = 0;
                NGUITools.SetActive(quitScreenBeforePanel.gameObject, true);
            }
            else if (vibrationScreenPanel.alpha == 1)
            {
                VibrationOkButtonClick();
            }
            else if (twitterPanel.alpha == 1)
            {
                TwitterCloseButton();
            }
            else if (rateUsPanel.alpha == 1)
            {
                OnRateUsClick("");
            }
            else if (notificationPanel.alpha == 1)
            {
                AdNoButtonClick();
            }
            else if(notificationPanel.alpha == 1)
            {
                AdNoButtonClick();
            }
            else if (aDScreenPanel.alpha == 1)
            {
                AdNoButtonClick();
            }
        }
    }

    public void QuitButtonClick()
    {
        Application.Quit();
    }
    public void DontQuitButtonClick()
    {

        // quitScreenBeforePanel is set only when Escape opens the quit screen from a tab.
        previousPanel = currentPanel;
        currentPanel = quitScreenBeforePanel;
        currentPanel.alpha = 0;
        NGUITools.SetActive(quitScreenBeforePanel.gameObject, true);
    }

    //Play Screen
    public void LevelButtonClick(string levelName, string chapterName)
    {
        // Level buttons do nothing unless the chapters tab is the current panel, so they are
        // ignored while an overlay is up.
        if (currentPanel != chaptersScreenPanel)
        {
            return;
        }

        // Both arguments are parsed with int.Parse, which throws for text that is not a whole
        // number.
        int levelNo = int.Parse(levelName);
        int chapterNumber = int.Parse(chapterName);

        if (chapterNumber <= 14)
        {
            if (levelNo == 1)
            {
                // LevelProgress counts levels reached across chapters, five per chapter. Level 1
                // of chapter n needs (n - 1) * 5 < progress, so chapter 3 opens at progress 11.
                if (levelNo - 1 + (chapterNumber - 1) * 5 < PlayerPrefs.GetInt("LevelProgress"))
                {
                    // Chapters 13 and 14 open the purchase screen while their FreeFlightLocked key
                    // is 1; other locked chapters open the rewarded-ad screen below.
                    if (chapterNumber == 14 || chapterNumber == 13)
                    {
                        if (PlayerPrefs.GetInt("CH" + chapterNumber + "FreeFlightLocked") == 1)
                        {
                            UnnlockAllLevelsButtonClick();
                        }
                        else
                        {
                            PlayerPrefs.SetInt("LastLoadedLevel", levelNo);
                            PlayerPrefs.SetInt("LastLoadedChapter", chapterNumber);
                            Application.LoadLevel(chapters[chapterNumber - 1].chapterName);
                        }
                    }
                    else if (PlayerPrefs.GetInt("CH" + chapterNumber + "FreeFlightLocked") == 1)
                    {
                        previousPanel = currentPanel;
                        currentPanel = aDScreenPanel;
                        adScreenLabel.text = chapters[chapterNumber - 1].chapterName;
                        adUnlockChapNum = chapterNumber;
                        currentPanel.alpha = 0;
                        NGUITools.SetActive(aDScreen, true);
                    }
                    else
                    {
                        PlayerPrefs.SetInt("LastLoadedLevel", levelNo);
                        PlayerPrefs.SetInt("LastLoadedChapter", chapterNumber);
                        Application.LoadLevel(chapters[chapterNumber - 1].chapterName);
                    }
                }
            }
            else
            {
                // Chapter 14's sixth button is handled as level 5 here, so it skips the share gate
                // and uses the level-5 threshold, and it is turned back into 6 before loading.
                if (levelNo == 6 && chapterNumber == 14)
                {
                    levelNo = 5;
                }

                // For level 6 of chapter n the gate threshold is 5 + (n - 1) * 5, one less than
                // the normal check below (6 + (n - 1) * 5); while SharedOnTwitter is 0, the share
                // panel opens instead. The selection is saved first so closing the panel can load
                // the level.
                if (levelNo == 6 && PlayerPrefs.GetInt("SharedOnTwitter") == 0 &&
                        (5 + ((chapterNumber - 1) * (levelNo - 1))) <= PlayerPrefs.GetInt("LevelProgress"))
                {
                    previousPanel = currentPanel;
                    currentPanel = twitterPanel;
                    currentPanel.alpha = 0;
                    NGUITools.SetActive(twitterScreen, true);

                    PlayerPrefs.SetInt("LastLoadedLevel", levelNo);
                    PlayerPrefs.SetInt("LastLoadedChapter", chapterNumber);
                    PlayerPrefs.Save();

                    twitterLoadLevel = chapters[chapterNumber - 1].chapterName;
                }
                else if (levelNo + ((chapterNumber - 1) * 5) <= PlayerPrefs.GetInt("LevelProgress"))
                {
                    if (levelNo == 5 && chapterNumber == 14)
                    {
                        levelNo = 6;
                    }

                    PlayerPrefs.SetInt("LastLoadedLevel", levelNo);
                    PlayerPrefs.SetInt("LastLoadedChapter", chapterNumber);

                    Application.LoadLevel(chapters[chapterNumber - 1].chapterName);
                }
            }
        }
    }

    public void AdYesButtonClick()
    {
        bool testMode = false;

        // With ads disabled or testMode on, the chapter unlocks at once without showing an ad;
        // otherwise a rewarded ad must be available, or the notification panel opens.
        if (HZIncentivizedAd.isAvailable("default") || testMode || PluginManager.disableAds)
        {
            if (testMode || PluginManager.disableAds)
            {
                PlayerPrefs.SetInt("CH" + adUnlockChapNum + "FreeFlightLocked", 0);
                PlayerPrefs.SetInt("LastLoadedLevel", 1);
                PlayerPrefs.SetInt("LastLoadedChapter", adUnlockChapNum);
                PlayerPrefs.Save();

                previousPanel = currentPanel;
                currentPanel = chaptersScreenPanel;
                currentPanel.alpha = 0;
                NGUITools.SetActive(chaptersScreen, true);
                Application.LoadLevel(chapters[adUnlockChapNum - 1].chapterName);
                return;
            }

            // The listener reads adUnlockChapNum when the ad finishes, not when it was created.
            // Only the complete state unlocks, saves, refetches an ad and loads the chapter; any
            // other state leaves the ad screen up.
            HZIncentivizedAd.AdDisplayListener listener = delegate (string adState, string adTag)
            {


                if (adState.Equals("incentivized_result_complete"))
                {
                    PlayerPrefs.SetInt("CH" + adUnlockChapNum + "FreeFlightLocked", 0);
                    PlayerPrefs.SetInt("LastLoadedLevel", 1);
                    PlayerPrefs.SetInt("LastLoadedChapter", adUnlockChapNum);
                    PlayerPrefs.Save();

                    previousPanel = currentPanel;
                    currentPanel = chaptersScreenPanel;
                    currentPanel.alpha = 0;
                    NGUITools.SetActive(chaptersScreen, true);
                    HZIncentivizedAd.fetch("default");
                    Application.LoadLevel(chapters[adUnlockChapNum - 1].chapterName);
                }
            };

            HZIncentivizedAd.setDisplayListener(listener);
            HZIncentivizedAd.show("default");
        }
        else
        {
       
                previousPanel = currentPanel;
                currentPanel = notificationPanel;
                currentPanel.alpha = 0;
                NGUITools.SetActive(notificationScreen, true);
       
            
        }
    }

    /// <summary>
    /// Returns to the chapters tab and steps the carousel back one chapter, clamped at the first.
    /// </summary>
    public void AdNoButtonClick()
    {
        previousPanel = currentPanel;
        currentPanel = chaptersScreenPanel;
        currentPanel.alpha = 0;
        NGUITools.SetActive(chaptersScreen, true);
        currentChapter--;
        UpdateChapterNavigation();
    }

    public void VibrationOkButtonClick()
    {
        // previousPanel is set to the vibration panel directly so it fades out even when another
        // overlay was pushed in Start. Acknowledging also turns vibration on.
        previousPanel = vibrationScreenPanel;
        currentPanel = chaptersScreenPanel;
        currentPanel.alpha = 0;
        NGUITools.SetActive(chaptersScreen, true);
        PlayerPrefs.SetInt("ShowedVibrationMessage", 1);
        PlayerPrefs.SetInt("Vibration", 1);
        PlayerPrefs.Save();
    }

    public void ShadowButtonClick()
    {
        // |v - 1| flips a 0/1 toggle (1 becomes 0 and 0 becomes 1); passing the toggle as decider
        // then stores the new value.
        shadowsToggle.value = Mathf.Abs(shadowsToggle.value - 1);
        UpdateSettingsScreen(shadowsToggle);
    }
    public void VibrationButtonClick()
    {
        vibrationToggle.value = Mathf.Abs(vibrationToggle.value - 1);
        UpdateSettingsScreen(vibrationToggle);
    
    }

    public void TreesButtonClick()
    {
        treesToggle.value = Mathf.Abs(treesToggle.value - 1);
        UpdateSettingsScreen(treesToggle);
    }

    public void LeftArrowClick()
    {
        // Arrows and swipes only move the carousel when the chapters panel is nearly fully
        // visible, so swipes on other tabs do nothing.
        if (chaptersScreenPanel.alpha > 0.9f)
        {
            currentChapter--;
            UpdateChapterNavigation();
        }
    }

    public void RightArrowClick()
    {
        if (chaptersScreenPanel.alpha > 0.9f)
        {
            currentChapter++;
            UpdateChapterNavigation();
        }
    }

    public void UpdateChapterNavigation()
    {
        updateChapterText = true;

        // Clamping happens first, so callers may step past either end; it relies on chapters being
        // non-empty.
        currentChapter = Mathf.Clamp(currentChapter, 0, chapters.Length - 1);
        UpdateChapterIndicators();

        if (currentChapter == 0)
        {
            NGUITools.SetActive(leftArrow, false);
            NGUITools.SetActive(rightArrow, true);
        }
        else if (currentChapter == chapters.Length - 1)
        {
            NGUITools.SetActive(leftArrow, true);
            NGUITools.SetActive(rightArrow, false);
        }
        else
        {
            NGUITools.SetActive(leftArrow, true);
            NGUITools.SetActive(rightArrow, true);
        }

        // Example with progress 8 on index 1 (chapter 2): level 1 is open because 5 < 8, level 2
        // because 7 <= 8, level 3 because 8 <= 8, and level 4 stays locked because 9 > 8.
        int lastLevel = PlayerPrefs.GetInt("LevelProgress");
        for (i = 0; i < chapters[currentChapter].levels.Length; i++)
        {
            bool levelLocked = true;
            bool showVideoAdIcon = true;
            int levelStars = 0;

            // Index 13 (chapter 14) opens its first level at 1 + 65 = 66 <= progress, the same
            // rule as later levels, and never shows the video-ad icon.
            if (i == 0 && currentChapter == 13)
            {
                showVideoAdIcon = false;

                if (i + 1 + (currentChapter * 5) <= lastLevel)
                {
                    levelLocked = false;
                    levelStars = PlayerPrefs.GetInt("CH" + (currentChapter + 1) + "LV" + ((i + 1)), 0);
                }
            }
            else if (i == 0)
            {

                if ((i) + (currentChapter * 5) < lastLevel)
                {
                    levelLocked = false;
                    levelStars = PlayerPrefs.GetInt("CH" + (currentChapter + 1) + "LV" + ((i + 1)), 0);

                    // For other first levels the ad icon starts on, stays on while the level is
                    // locked, and is removed once the level is open and FreeFlightLocked is not 1.
                    if (PlayerPrefs.GetInt("CH" + (currentChapter + 1) + "FreeFlightLocked") != 1)
                    {
                        showVideoAdIcon = false;
                    }
                }
            }
            else
            {
                showVideoAdIcon = false;

                if (i + 1 + (currentChapter * 5) <= lastLevel)
                {
                    levelLocked = false;
                    levelStars = PlayerPrefs.GetInt("CH" + (currentChapter + 1) + "LV" + ((i + 1)), 0);
                }
            }

            // Chapter indices 14 and above show every level locked, with no stars, no ad icon and
            // hidden text.
            if (currentChapter >= 14)
            {
                showVideoAdIcon = false;
                levelLocked = true;
                levelStars = 0;

                chapters[currentChapter].levels[i].ToggleText(false);
            }

            // The stars flag is true only for an open level with at least one stored star.
            chapters[currentChapter].levels[i].UpdateButtons(levelLocked, !(levelLocked) && levelStars > 0, levelStars, showVideoAdIcon);
        }

        chapterText.text = chapters[currentChapter].chapterName;
    }

    public void PlayButtonClick(GameObject decider)
    {
        // The active tab's button is disabled so it cannot be pressed again, and the pointer
        // slides to its height.
        playButton.isEnabled = false;
        modeButton.isEnabled = true;
        settingsButton.isEnabled = true;

        pointerTargetPos = new Vector3(pointerTargetPos.x, playButton.transform.localPosition.y, 0);
       
        if (previousPanel != null)
        {
            // The panel that was being faded out is deactivated before the swap; the old
            // currentPanel then becomes the one Update fades out.
            NGUITools.SetActive(previousPanel.gameObject, false);
        }
        NGUITools.SetActive(chaptersScreen, true);
        previousPanel = currentPanel;
        currentPanel = chaptersScreenPanel;

        chapterText.text = chapters[currentChapter].chapterName;

        // Only a call with this component's own GameObject, as from Start, recomputes the chapter
        // from saved progress.
        if (gameObject == decider)
        {
            UpdateChaptersWindow();
        }
        NGUITools.SetActive(socialButtons, false);
    }

    public void UpdateChaptersWindow()
    {
        // Integer division turns progress into a chapter index: progress 11 gives 10 / 5 = 2, the
        // third chapter, and progress 0 gives -1 / 5 = 0. A saved LastLoadedChapter overrides
        // this. The holder is then snapped into place with no slide.
        int lastLevel = PlayerPrefs.GetInt("LevelProgress") - 1;
        currentChapter = lastLevel / 5;
        if (PlayerPrefs.GetInt("LastLoadedChapter") > 0)
        {
            currentChapter = PlayerPrefs.GetInt("LastLoadedChapter") - 1;
        }
        chaptersHolder.transform.localPosition = new Vector3(-currentChapter * chapDist, -305f, 0);

        UpdateChapterNavigation();
    }

    public void UpdateChapterIndicators()
    {
        for (i = 0; i < chapterIndicators.Length; i++)
        {
            if (i == currentChapter)
            {
                // Only the indicator matching currentChapter gets the highlighted sprite;
                // indicators past the chapter count are never highlighted.
                chapterIndicators[i].spriteName = "Airplane Circle 2";
            }
            else
            {
                chapterIndicators[i].spriteName = "Airplane Circle 1";
            }
        }
    }

    //Mode Screen
    public void ModeButtonClick()
    {
        playButton.isEnabled = true;
        modeButton.isEnabled = false;
        settingsButton.isEnabled = true;

        pointerTargetPos = new Vector3(pointerTargetPos.x, modeButton.transform.localPosition.y, 0);

        if (previousPanel != null)
        {
            NGUITools.SetActive(previousPanel.gameObject, false);
        }
        NGUITools.SetActive(modeSelectionScreen, true);
        previousPanel = currentPanel;
        currentPanel = modeScreenPanel;

        UpdateModeSelectionScreen();
    }

    //Setting Screen
    public void SettingsButtonClick()
    {
        playButton.isEnabled = true;
        modeButton.isEnabled = true;
        settingsButton.isEnabled = false;

        pointerTargetPos = new Vector3(pointerTargetPos.x, settingsButton.transform.localPosition.y, 0);

        if (previousPanel != null)
        {
            NGUITools.SetActive(previousPanel.gameObject, false);
        }
        NGUITools.SetActive(settingsScreen, true);
        previousPanel = currentPanel;
        currentPanel = settingsScreenPanel;
        UpdateSettingsScreen(gameObject);
        UpdateLanguageLabel();
        NGUITools.SetActive(socialButtons, true);
    }

    //Mode Screen
    public void UpdateModeSelectionScreen()
    {
        // Assumes at least three entries in modeButtons and modeSprites. The selected mode's
        // button is hidden so it cannot be picked again, and its sprite is drawn larger (1.1
        // against 0.95).
        int selectedMode = PlayerPrefs.GetInt("DifficultyMode");
        for (i = 0; i < 3; i++)
        {
            if (i == selectedMode)
            {
                NGUITools.SetActive(modeButtons[i], false);
                modeSprites[i].localScale = 1.1f * Vector3.one;
            }
            else
            {
                NGUITools.SetActive(modeButtons[i], true);
                modeSprites[i].localScale = 0.95f * Vector3.one;
            }
        }
    }

    //Settings Screen
    public void UpdateSettingsScreen(Object decider)
    {
        // With this component's own GameObject as decider, saved integers 0 to 10 are loaded into
        // the widgets as 0 to 1. With a widget as decider, that widget's value is written back
        // rounded to tenths: 0.73 becomes 7. Every call saves PlayerPrefs.
        if (decider == gameObject)
        {
            pitchSensitivitySlider.value = PlayerPrefs.GetInt("PitchSensitivity") / 10f;
            rollSensitivitySlider.value = PlayerPrefs.GetInt("RollSensitivity") / 10f;
            volumeSlider.value = PlayerPrefs.GetInt("SoundVolume") / 10f;
            terrainQualitySlider.value = PlayerPrefs.GetInt("TerrainQuality") / 10f;
            treesToggle.value = PlayerPrefs.GetInt("Trees");
            shadowsToggle.value = PlayerPrefs.GetInt("Shadows");
            vibrationToggle.value = PlayerPrefs.GetInt("Vibration");
            settingsScreenPanel.Refresh();
        }
        else if (decider == pitchSensitivitySlider)
        {
            PlayerPrefs.SetInt("PitchSensitivity", Mathf.RoundToInt(pitchSensitivitySlider.value * 10));
        }
        else if (decider == rollSensitivitySlider)
        {
            PlayerPrefs.SetInt("RollSensitivity", Mathf.RoundToInt(rollSensitivitySlider.value * 10));
        }
        else if (decider == volumeSlider)
        {
            PlayerPrefs.SetInt("SoundVolume", Mathf.RoundToInt(volumeSlider.value * 10));
            // Volume is the only setting applied at once; the others are only stored.
            userVolume = volumeSlider.value;
            AudioListener.volume = mainMenuDefVolume * userVolume;
        }
        else if (decider == terrainQualitySlider)
        {
            PlayerPrefs.SetInt("TerrainQuality", Mathf.RoundToInt(terrainQualitySlider.value * 10));
        }
        else if (decider == treesToggle)
        {
            PlayerPrefs.SetInt("Trees", Mathf.RoundToInt(treesToggle.value));
        }
        else if (decider == shadowsToggle)
        {
            PlayerPrefs.SetInt("Shadows", Mathf.RoundToInt(shadowsToggle.value));
        }
        else if (decider == vibrationToggle)
        {
            PlayerPrefs.SetInt("Vibration", Mathf.RoundToInt(vibrationToggle.value));
        }
        PlayerPrefs.Save();
    }

    public void SettingsDefaultButtonClick()
    {
        // Only the two sensitivities are reset, to 5, which reloads as 0.5 on the sliders.
        PlayerPrefs.SetInt("PitchSensitivity", 5);
        PlayerPrefs.SetInt("RollSensitivity", 5);
        PlayerPrefs.Save();

        UpdateSettingsScreen(gameObject);
    }
    public void SetupLanguage()
    {
        string language = PlayerPrefs.GetString("Language");
        bool languageFound = false;
        for (int i = 0; i < Localization.knownLanguages.Length; i++)
        {
            // The saved name must exactly match a known language; anything else, including a
            // missing key, falls back to English.
            if (language.Equals(Localization.knownLanguages[i]))
            {
                Localization.language = Localization.knownLanguages[i];
                languageFound = true;
                break;
            }
        }
        if (!languageFound)
        {
            Localization.language = SystemLanguage.English.ToString();
        }
    }

    public void UnnlockAllLevelsButtonClick()
    {
        // Ignored while the purchase panel is already current, so the panel it returns to is not
        // overwritten with the purchase panel itself.
        if (currentPanel == buyFullGamePanel)
        {
            return;
        }

        panelBeforeBuy = currentPanel;
        previousPanel = currentPanel;
        currentPanel = buyFullGamePanel;
        currentPanel.alpha = 0;
        NGUITools.SetActive(buyFullGameScreen, true);
    }

    UIPanel panelBeforeBuy;
    public void BuyFullGameButtonClick()
    {
        // The purchase call is skipped when no PluginManager instance exists; the purchase panel
        // closes either way.
        if (PluginManager.manager)
        {
            PluginManager.manager.BuyFullGame();
        }
        NoBuyButtonClick();
    }
    public void NoBuyButtonClick()
    {
        // Only closes when the purchase panel is current, which means panelBeforeBuy was set by
        // UnnlockAllLevelsButtonClick.
        if (currentPanel != buyFullGamePanel)
        {
            return;
        }

        previousPanel = currentPanel;
        currentPanel = panelBeforeBuy;
        currentPanel.alpha = 0;
        NGUITools.SetActive(panelBeforeBuy.gameObject, true);
    }

    public void SettingsLanguageButtonClick()
    {
        string lang = Localization.language;
        // Advances to the next known language and wraps from the last to the first; lang holds the
        // starting name, so only one entry matches. A language not in the list stays unchanged but
        // is still saved.
        for (int i = 0; i < Localization.knownLanguages.Length; i++)
        {
            if (lang.Equals(Localization.knownLanguages[i]))
            {
                if ((i + 1) >= Localization.knownLanguages.Length)
                {
                    Localization.language = Localization.knownLanguages[0];
                }
                else
                {
                    Localization.language = Localization.knownLanguages[i + 1];
                }
            }
        }

        PlayerPrefs.SetString("Language", Localization.language);
        PlayerPrefs.Save();
        UpdateLanguageLabel();
    }
    public void UpdateLanguageLabel()
    {
        languageLabel.text = Localization.language;
    }

    public void Mode1Select()
    {
        // Each mode button saves its difficulty index 0, 1 or 2 and refreshes the mode screen.
        PlayerPrefs.SetInt("DifficultyMode", 0);
        PlayerPrefs.Save();
        UpdateModeSelectionScreen();
    }
    public void Mode2Select()
    {
        PlayerPrefs.SetInt("DifficultyMode", 1);
        PlayerPrefs.Save();
        UpdateModeSelectionScreen();
    }
    public void Mode3Select()
    {
        PlayerPrefs.SetInt("DifficultyMode", 2);
        PlayerPrefs.Save();
        UpdateModeSelectionScreen();
    }

    public void GooglePlusButtonClick()
    {
        Application.OpenURL("http://plus.google.com/u/0/b/000000000000000000000/000000000000000000000/");
    }

    public void FacebookButtonClick()
    {
        Application.OpenURL("http://www.facebook.com/pages/Teapot-Games/000000000000000");
    }

    public void OnRateUsClick(string button)
    {
        // Any button returns to the chapters tab; only "Rate" opens the store page and records
        // AlreadyRated.
        NGUITools.SetActive(chaptersScreen, true);
        previousPanel = currentPanel;
        currentPanel = chaptersScreenPanel;
        currentPanel.alpha = 0;

        if (button.Equals("Rate"))
        {
            Application.OpenURL("market://details?id=com.ixnelix.avionflightsimulator");
            PlayerPrefs.SetInt("AlreadyRated", 1);
            PlayerPrefs.Save();
        }
    }

    public void Game0Click()
    {
        Application.OpenURL("market://details?id=ixnelix.com.enemywaters");
    }
    public void Game1Click()
    {
        Application.OpenURL("market://details?id=com.ixnelix.seaharrierflightsimulator");
    }
    public void Game2Click()
    {
        Application.OpenURL("market://details?id=com.ixnelix.v22ospreysimulator");
    }
    public void Game3Click()
    {
        Application.OpenURL("market://details?id=com.solbevex.railroadtrainsim");
    }

    public void TwitterShareClick()
    {
        // Setting SharedOnTwitter removes the level-6 share gate in LevelButtonClick. Spaces are
        // percent-encoded before the text is placed in the share URL.
        PlayerPrefs.SetInt("SharedOnTwitter", 1);
        PlayerPrefs.Save();
        
        string twitterMessage = "The most sophisticated flight simulator by %40ixnelix with 13 planes and over 9 airports for mobile! %23AvionFS";
        twitterMessage = twitterMessage.Replace(" ", "%20");
        Application.OpenURL("http://twitter.com/share?text=" + twitterMessage + "&url=https://link.example/avionfs");
    }

    public void TwitterCloseButton()
    {
        // LastLoadedLevel and LastLoadedChapter were saved when the gate opened, so closing it
        // starts the chosen level whether or not the user shared.
        Application.LoadLevel(twitterLoadLevel);
    }

    void FakeMethod()
    {
        PlayerPrefs.SetInt("SharedOnTwitter", 1);
        PlayerPrefs.Save();

        string shareMessage = "The most sophisticated flight simulator by %40ixnelix with 13 planes and over 9 airports for mobile! %23AvionFS";
        shareMessage = shareMessage.Replace(" ", "%20");
        Application.OpenURL("http://twitter.com/share?text=" + shareMessage + "&url=https://link.example/avionfs");
    }


}
