/*
 * Drives every screen of the game's UI: the home screen, the skins and challenges panels, the
 * in-game score and timer, the game over and challenge result screens, the rewarded-video continue
 * prompt, and a bloom plus vignette "burn" effect. Other managers reach it through the static
 * instance, and its CALLBACK_BUTTON_ methods call back into GameManager, AdManager, IAPManager and
 * AnalyticsManager. Awake hides the in-game panels and resets the post-processing intensities.
 * Start then builds the skin and challenge lists and sets the localized texts. Shared state ties
 * the flows together: isInGame, the running tweens, and two queues of skin ids that animation
 * callbacks drain one entry at a time.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.PostProcessing;
using System.Collections.Generic;
using Lean.Localization;

public class UIManager : MonoBehaviour {
    
    /// <summary>
    /// Set in Awake, so if two UIManagers exist the last one to wake wins; callers must not read it
    /// before Awake has run.
    /// </summary>
    public static UIManager instance = null;

    /// <summary>
    /// Inspector-assigned scene references, grouped by screen; it also holds the rewarded-video
    /// countdown state that Update reads and writes each frame.
    /// </summary>
    [System.Serializable]
    public class EditorReferences {
        // Permet de définir la caméra utilisée par le GameManager (pour simplifier l'interface)
        public Camera mainCamera;

        [Header("Home")]
        public GameObject homeObject;
        public Image homeBlackCircle;
        public RectTransform homeBall;
        public Animator homeAnimator;
        public GameObject tapToDunk;
        public CustomFilledButton skinHomeButton;
        public CustomFilledButton challengeHomeButton;
        public Button challengeButton;
        public Button skinButton;
        public GameObject newSkinPrefab;
        public GameObject newSkin;
        public GameObject newSkinTarget;
        public Button NoAdsButton;
        public Button RestoreButton;

        [Header("Skins")]
        public SkinUI skinObject;
        public Transform skinPopUpObject;
        public Transform skinPopUp;
        public Image skinPopUpFlash;
        public Image skinPopUpSprite;
        public Text skinPopUpDescription;
        public Button skinPopUpButton;
        public Transform skinNotification;
        public Image skinNotificationImage;
        /// <summary>
        /// Local Y the in-game skin notification slides to; it slides back to the start Y that
        /// Start records.
        /// </summary>
        public float notificationYTarget;
        public TextThick skinsTitleText;
        public TextThick skinsOkText;

        [Header("Challenges")]
        public ChallengeUI challengeObject;
        public GameObject challengeSuccessObject;
        public RectTransform challengeSuccessText;
        public GameObject challengeFailedObject;
        public RectTransform challengeFailedText;
        public TextThick challengeTitleText;
        public TextThick challengeOkText;

        // RewardedVideo
        [Header("Rewarded video")]
        public GameObject rewardedVideoObject;
        public Transform rewardedYesButtonTransform;
        /// <summary>
        /// RewardTime is the full countdown in seconds and RewardTimer the remaining time; with 5
        /// and 2.5 the radial fill shows 0.5.
        /// </summary>
        public float RewardTime = 5.0f;
        public float RewardTimer = 5.0f;
        public Image RewardedTimer;
        public Image RewardedBall;
        /// <summary>
        /// While true, Update runs the countdown; it is set by ShowRewardedVideoPrompt and cleared
        /// by either answer, so the timeout fires only once.
        /// </summary>
        public bool WaitingReward = false;
        public CanvasGroup rewardedCanvasGroup;


        [Header("Game")]
        public CanvasGroup scoreContainer;
        public Text scoreText1;
        public Text scoreText2;
        public Text scoreText3;
        public Text chainPerfectText;
        public GameObject timeOutContainer;
        public Text bestScoreText;
        public RectTransform timerBar;
        public RectTransform timerBarContainer;
        public Image timerImage;
        public Sprite timerSpriteNormal;
        public Sprite timerSpriteDanger;
        public GameObject pauseButton;
        public GameObject pauseObject;
        public Text perfectPrefab;
        public GameObject gameOverObject;
        public RectTransform gameOverText;
        public Image backgroundFlash;

        /// <summary>
        /// The bloom intensity lives in bloomProfile and the vignette intensity in globalProfile;
        /// each min/max pair gives the two ends that Bloom and Vignette tween between.
        /// </summary>
        public PostProcessingProfile globalProfile;
        public PostProcessingProfile bloomProfile;
        public float minVignette = 0.01f;
        public float maxVignette = 0.4f;
        public float minBloom = 0.01f;
        public float maxBloom = 10.0f;

        public TextThick timeOutText;
        public TextThick timeOutGameOverText;
    }
    [SerializeField]
    public EditorReferences references = new EditorReferences();

    // Tween sur le timer quand il devient rouge
    Tween bumpTween;

    Tween bloomTween;
    Tween vignetteTween;

    // Est-ce qu'on est en jeu ou non
    bool isInGame = false;

    /// <summary>
    /// True while an in-game notification is animating; unlocks that arrive during that time wait
    /// in waitingForNotif.
    /// </summary>
    bool showingNotif = false;

    /// <summary>
    /// waitingForNotif holds ids still to be shown as in-game notifications, and skinToUnlock holds
    /// ids still to be shown as home-screen pop-ups; every unlock enters skinToUnlock, and in-game
    /// unlocks may also enter waitingForNotif.
    /// </summary>
    List<string> waitingForNotif = new List<string>();
    List<string> skinToUnlock = new List<string>();
    /// <summary>
    /// Floating score labels that are still alive, kept here so a restart can destroy any that are
    /// still in the middle of their tween.
    /// </summary>
    List<Transform> perfectStrings = new List<Transform>();

    /// <summary>
    /// Resting Y positions recorded in Start, before any animation moves these objects; the show
    /// and hide animations return to them.
    /// </summary>
    float skinPopUpStartY;
    float skinNotifStartY;
    

    /// <summary>
    /// Id of the ball selected when the skins panel opened; closing compares it with the current
    /// one to decide on an interstitial.
    /// </summary>
    string currentSkinId;
    void Awake() {

        instance = this;

        // Every in-game overlay starts hidden, and the score is transparent until GameStart fades
        // it in.
        references.timeOutContainer.SetActive(false);
        references.gameOverObject.SetActive(false);
        references.challengeSuccessObject.SetActive(false);
        references.challengeFailedObject.SetActive(false);

        references.scoreContainer.alpha = 0.0f;
        // The timer bar waits at Y 325; GameStart slides it down to 275, and a restart sends it to
        // 330.
        references.timerBarContainer.anchoredPosition = new Vector2(0.0f, 325.0f);

        references.pauseObject.SetActive(false);
        references.pauseButton.SetActive(false);

        references.rewardedVideoObject.SetActive(false);
        references.rewardedCanvasGroup.interactable = false;

        // Writes the minimum bloom and vignette values into the profiles, so the game opens with
        // the burn effect off.
        InitBurn();
    }

    /// <summary>
    /// Runs after every Awake in the scene, and it reads the other managers through their static
    /// instances.
    /// </summary>
    void Start() {
        InitSkinList();
        InitChallengeList();

        // Recorded before any tween moves these objects, because later animations slide back to
        // these values.
        skinPopUpStartY = references.skinPopUp.transform.localPosition.y;
        skinNotifStartY = references.skinNotification.transform.localPosition.y;

        references.timeOutText.text = LeanLocalization.GetTranslationText("GAME_SCORING_TIME_OUT");
        // Builds a two-line label: the upper-case time-out text followed by "...", then the score
        // caption in a smaller size on the next line, using the size rich-text tag.
        references.timeOutGameOverText.text = string.Format("{0}...\n<size=30>{1}</size>", LeanLocalization.GetTranslationText("GAME_SCORING_TIME_OUT").ToUpper(), LeanLocalization.GetTranslationText("GAME_SCORE"));

        references.skinsTitleText.text = LeanLocalization.GetTranslationText("SKINS_TITLE");
        references.skinsOkText.text = LeanLocalization.GetTranslationText("OK");
        references.challengeTitleText.text = LeanLocalization.GetTranslationText("CHALLENGES_TITLE");
        references.challengeOkText.text = LeanLocalization.GetTranslationText("OK");

        SetNoAdsButton();
    }

    void Update() {
        // Counts the prompt down by frame time; at zero it behaves exactly like tapping decline,
        // and that call clears WaitingReward so it fires only once.
        if (references.WaitingReward) {
            references.RewardTimer -= Time.deltaTime;
            references.RewardedTimer.fillAmount = references.RewardTimer / references.RewardTime;

            if (references.RewardTimer <= 0.0f) {
                CALLBACK_BUTTON_OnDeclineRewardedVideo();
            }
        }
    }

    // Le score est affiché à plusieurs endroits, pour onglets différents
    public void SetScore(int s) {
        // The same value is written to all three score labels, one for each place the score
        // appears.
        references.scoreText1.text = s.ToString();
        references.scoreText2.text = s.ToString();
        references.scoreText3.text = s.ToString();

        // Pops the score: it jumps to 1.5x scale, then eases back to 1 over 0.2 s with an
        // overshoot.
        references.scoreContainer.transform.localScale = new Vector3(1.5f, 1.5f, 1.0f);
        references.scoreContainer.transform.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack);
    }

    public void SetBestScore(int s) {
        references.bestScoreText.text = string.Format("<size=20>{0}</size> {1}", LeanLocalization.GetTranslationText("TITLE_BEST_SCORE").ToUpper(), s);
    }

    // Définit l'état de la barre de timer
    public void SetTimer(float currentTime, float maxTime) {
        // The bar's right anchor is the fraction of time left; for example 3 s of 10 s gives 0.3,
        // so the bar is 30% full. maxTime must be non-zero.
        references.timerBar.anchorMax = new Vector2(currentTime / maxTime, 1.0f);

        // Timer en danger si inférieur à la moitié de son temps max
        if (currentTime < maxTime * 0.5f) {
            references.timerImage.sprite = references.timerSpriteDanger;

            // Repeated calls while in danger keep the running loop instead of stacking new ones.
            if (bumpTween == null) {
                references.timerBarContainer.localScale = Vector3.one * 1.3f;
                // With Restart looping, each 0.5 s cycle jumps back to the 1.3 scale captured here
                // and shrinks to 1, which gives a steady pulse.
                bumpTween = references.timerBarContainer.DOScale(1.0f, 0.5f).SetLoops(-1, LoopType.Restart);
            }
        } else {
            references.timerImage.sprite = references.timerSpriteNormal;
            // Once time is back above half, the pulse is killed, the flag is cleared and the scale
            // is reset, so a later drop starts a fresh pulse.
            if (bumpTween != null) {
                bumpTween.Kill();
                bumpTween = null;
                references.timerBarContainer.localScale = Vector3.one;
            }
        }
    }

    // Le flash derrière les plateformes une fois réappraitre
    public void FlashScreen(Color color) {
        references.backgroundFlash.color = color;
        // Kills any fade already running so the new flash starts from the given colour's alpha and
        // fades out over a full 2 s.
        references.backgroundFlash.DOKill();
        references.backgroundFlash.DOFade(0.0f, 2.0f);
    }

    public void ShakeScreen() {
        // Shakes the camera for 0.5 s with strength 0.7, vibrato 10 and randomness 90, with
        // snapping on.
        references.mainCamera.DOShakePosition(0.5f, 0.7f, 10, 90.0f, true);
    }

    public void ShowScorePlus(Vector3 position, int value) {
        // The copy is placed under the prefab object's own parent and activated below, so the
        // template itself can stay hidden.
        Text newText = Instantiate(references.perfectPrefab, position, Quaternion.identity, references.perfectPrefab.transform.parent);
        newText.text = string.Format("+{0}", value);

        newText.fontSize = 30;

        newText.gameObject.SetActive(true);

        // The label rises 1.5 units in 0.5 s, then takes itself out of the list and destroys
        // itself.
        newText.transform.DOMoveY(position.y + 1.5f, 0.5f).SetEase(Ease.OutCirc).OnComplete(delegate () {
            perfectStrings.Remove(newText.transform);
            Destroy(newText.gameObject);
        });

        // Listed so that CALLBACK_BUTTON_RestartGame can destroy it if its tween has not finished.
        perfectStrings.Add(newText.transform);
    }

    public void ShowPerfect(Vector3 position, int multiplier, bool burning) {
        Text newText = Instantiate(references.perfectPrefab, position, Quaternion.identity, references.perfectPrefab.transform.parent);


        // Points double with each multiplier step: 1 gives 2, 2 gives 4 and 3 gives 8.
        int score = (int)Mathf.Pow(2.0f, multiplier);
        // This local array hides the field of the same name, which is why the label list below is
        // reached through this.
        string[] perfectStrings = InventoryManager.instance.CurrentBallParameters.PerfectStrings;
        string currentString = string.Empty;

        // Multipliers 1 and 2 use entries 0 and 1. From 3 upward, burning uses entry 2; otherwise
        // a random entry from index 3 to the last is used, because the int Range excludes its
        // upper bound. For example, with 6 entries the index is 3, 4 or 5.
        if (multiplier < 3) {
            currentString = LeanLocalization.GetTranslationText(perfectStrings[multiplier - 1]);
        }
        else if (burning) {
            currentString = LeanLocalization.GetTranslationText(perfectStrings[2]);
        } else {
            int rand = Random.Range(3, perfectStrings.Length);
            
            currentString = LeanLocalization.GetTranslationText(perfectStrings[rand]);
        }

        newText.text = string.Format("{0}\n+{1}", currentString, score);

        // Moves the label one unit toward the centre: a point on the right is shifted left, and
        // any other point is shifted right.
        if (position.x > 0.0f) {
            newText.transform.position += Vector3.left;
        } else {
            newText.transform.position += Vector3.right;
        }

        newText.gameObject.SetActive(true);

        this.perfectStrings.Add(newText.transform);

        // Same lifetime as ShowScorePlus, but the label rises 2.5 units.
        newText.transform.DOMoveY(position.y + 2.5f, 0.5f).SetEase(Ease.OutCirc).OnComplete(delegate () {
            this.perfectStrings.Remove(newText.transform);
            Destroy(newText.gameObject);
        });
    }

    public void SetChainPerfect(int chain) {
        // A chain of 0 hides the label; any other value shows it as the localized perfect text
        // followed by "x" and the count.
        if (chain == 0) {
            references.chainPerfectText.gameObject.SetActive(false);
        } else {
            references.chainPerfectText.gameObject.SetActive(true);
            references.chainPerfectText.text = string.Format("{0} x{1}", LeanLocalization.GetTranslationText("GAME_PERFECT"), chain);
        }
        
    }

    public void ShowTimeOut(bool state) {
        references.timeOutContainer.SetActive(state);
    }

    // on initialise la tween sur l'effet de feu (bloom + vignette)
    public void InitBurn() {
        // On clear les précédentes tween, qui ne sont pas censées exister, mais histoire de
        if (bloomTween != null) {
            bloomTween.Kill();
        }
        if (vignetteTween != null) {
            vignetteTween.Kill();
        }

        // On set les valeurs de départ qui correspondent à au min des attributs de brulure
        BloomModel.BloomSettings currentBloomSettings = BloomModel.BloomSettings.defaultSettings;
        BloomModel bloomModel = references.bloomProfile.bloom;
        var bloomSettings = BloomModel.Settings.defaultSettings;

        currentBloomSettings.intensity = references.minBloom;
        bloomSettings.bloom = currentBloomSettings;
        bloomModel.settings = bloomSettings;


        // On fait exactement la même chose pour la vignette
        VignetteModel vignetteModel = references.globalProfile.vignette;
        var vignetteSettings = VignetteModel.Settings.defaultSettings;

        vignetteSettings.intensity = references.minVignette;
        vignetteModel.settings = vignetteSettings;
    }

    // Execute la transition d'état du feu d'un seul coup
    public void Bloom(bool state) {
        // Always starts from the opposite end instead of the current value: state true snaps bloom
        // to 0.01, then tweens it to 10 over 0.5 s. A call made mid-transition therefore jumps
        // before it animates.
        BloomModel.BloomSettings currentBloomSettings = BloomModel.BloomSettings.defaultSettings;
        BloomModel bloomModel = references.bloomProfile.bloom;
        var bloomSettings = BloomModel.Settings.defaultSettings;

        // On part de la valeur opposée à l'état visé
        currentBloomSettings.intensity = state ? references.minBloom : references.maxBloom;
        bloomSettings.bloom = currentBloomSettings;
        bloomModel.settings = bloomSettings;

        // On clear la tween précédente sur le bloom
        if (bloomTween != null) {
            bloomTween.Kill();
        }

        // On créé une nouvelle tween sur la valeur de l'effet de bloom
        bloomTween = DOTween.To(() => { return currentBloomSettings.intensity; },
                        (x) => {
                            currentBloomSettings.intensity = x;
                            bloomSettings.bloom = currentBloomSettings;
                            bloomModel.settings = bloomSettings;
                        },
                        state ? references.maxBloom : references.minBloom, 0.5f);
    }

    /// <summary>
    /// Same pattern as Bloom, applied to vignette intensity: true goes from 0.01 to 0.4 over 0.5 s,
    /// and false goes back.
    /// </summary>
    public void Vignette(bool state) {
        VignetteModel vignetteModel = references.globalProfile.vignette;
        var vignetteSettings = VignetteModel.Settings.defaultSettings;

        vignetteSettings.intensity = state ? references.minVignette : references.maxVignette;
        vignetteModel.settings = vignetteSettings;

        // On clear la tween précédente sur la vignette
        if (vignetteTween != null) {
            vignetteTween.Kill();
        }

        // On créé une nouvelle tween sur la valeur de l'effet de vignette
        vignetteTween = DOTween.To(() => { return vignetteSettings.intensity; },
                        (x) => {
                            vignetteSettings.intensity = x;
                            vignetteModel.settings = vignetteSettings;
                        },
                        state ? references.maxVignette : references.minVignette, 0.5f);
    }

    // On passe en mode jeu
    public void GameStart() {
        // isInGame decides whether UnlockSkin shows an in-game notification or only queues a home
        // pop-up.
        isInGame = true;

        references.bestScoreText.gameObject.SetActive(false);

        // The home animation is stopped before the ball is faded and shrunk.
        references.homeAnimator.enabled = false;
        references.scoreContainer.DOFade(1.0f, 0.3f);
        // The timer bar slides from 325 to 275; the pause button appears only when the slide has
        // finished.
        references.timerBarContainer.DOAnchorPosY(275.0f, 0.5f).OnComplete(delegate () {
            references.pauseButton.SetActive(true);
        });

        references.homeBlackCircle.DOFade(0.0f, 0.2f);
        references.homeBall.GetComponent<Image>().DOFade(0.0f, 0.2f);
        // The whole home object is deactivated only after the ball has shrunk to 0.55.
        references.homeBall.DOScale(0.55f, 0.2f).OnComplete(delegate () {
            references.homeObject.SetActive(false);
        });
    }

    // On passe en mode gameover
    public void GameOver() {
        

        // Stops the danger pulse and restores the bar's normal scale.
        if (bumpTween != null) {
            bumpTween.Kill();
            references.timerBarContainer.transform.localScale = Vector3.one;
        }

        references.gameOverObject.SetActive(true);

        references.bestScoreText.gameObject.SetActive(true);

        references.pauseButton.SetActive(false);
        references.pauseObject.SetActive(false);

        // Enlarges the score and raises it to Y 60, with a 0.1 s delay on the move, while the game
        // over text drops to 170.
        references.scoreContainer.transform.DOScale(1.5f, 0.2f);
        references.scoreContainer.GetComponent<RectTransform>().DOAnchorPosY(60.0f, 0.2f).SetDelay(0.1f);

        references.gameOverText.DOAnchorPosY(170.0f, 0.2f);

        
        // For the first second the game over button ignores taps; after 9 more seconds RestartGame
        // runs on its own, even without a tap.
        Button gameOverButton = references.gameOverObject.GetComponent<Button>();
        gameOverButton.enabled = false;
        DOTween.Sequence().AppendInterval(1.0f).AppendCallback(delegate () {
            gameOverButton.enabled = true;
        }).AppendInterval(9.0f).AppendCallback(CALLBACK_BUTTON_RestartGame);
    }

    /// <summary>
    /// Quitting from pause clears the flash and the HUD, then goes through the normal return to the
    /// home screen.
    /// </summary>
    public void GameQuit() {
        if (bumpTween != null) {
            bumpTween.Kill();
            references.timerBarContainer.transform.localScale = Vector3.one;
        }

        references.backgroundFlash.DOKill();
        references.backgroundFlash.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);

        references.pauseObject.SetActive(false);
        references.pauseButton.SetActive(false);

        references.bestScoreText.gameObject.SetActive(true);

        CALLBACK_BUTTON_RestartGame();

    }

    /// <summary>
    /// Elements are resumed, and the pause overlay hidden, before GameManager is told to exit.
    /// </summary>
    public void CALLBACK_BUTTON_QuitGame() {
        GameManager.instance.ResumeAllElements();
        references.pauseObject.SetActive(false);
        GameManager.instance.GameExit();
    }

    public void CALLBACK_BUTTON_StartDefaultGame() {
        GameManager.instance.StartDefaultGame();
    }

    public void CALLBACK_BUTTON_RestartGame() {
        // Cleared first, so any unlock reported from here on only goes to the home pop-up queue.
        isInGame = false;

        GameManager.instance.OnExitGameMode();

        Debug.Log("Restart");

        // Completes every running tween, jumping it to its end values, before killing it, so
        // nothing from the previous game keeps animating. The home screen tweens are only started
        // after this line.
        DOTween.KillAll(true);

        references.homeObject.SetActive(true);
        references.homeBlackCircle.DOFade(1.0f, 0.2f);
        references.homeBall.GetComponent<Image>().DOFade(1.0f, 0.2f);
        references.homeBall.DOScale(1.0f, 0.2f);
        references.homeAnimator.enabled = true;

        references.gameOverObject.SetActive(false);


        references.challengeSuccessObject.SetActive(false);
        references.challengeFailedObject.SetActive(false);

        // The timer bar slides to 330, and the score returns to scale 1 and Y 160, which undoes
        // both GameStart and GameOver.
        references.timerBarContainer.DOAnchorPosY(330.0f, 0.5f);
        references.scoreContainer.alpha = 0.0f;

        references.scoreContainer.transform.DOScale(1.0f, 0.2f);
        references.scoreContainer.GetComponent<RectTransform>().DOAnchorPosY(160.0f, 0.2f);

        references.gameOverText.DOAnchorPosY(340.0f, 0.2f);

        // Destroys any floating labels that are still listed, then empties the list.
        for (int i = 0 ; i < perfectStrings.Count ; i ++) {
            Destroy(perfectStrings[i].gameObject);
        }

        perfectStrings.Clear();

        Button gameOverButton = references.gameOverObject.GetComponent<Button>();
        gameOverButton.enabled = false;

        // Shows queued skin unlocks as pop-ups on the home screen, one at a time.
        ShowAllMissingSkins();

        // If the notification is still below its resting Y, it slides back up, and showingNotif is
        // cleared only when that slide ends.
        if (references.skinNotification.transform.localPosition.y < skinNotifStartY) {
            
            references.skinNotification.transform.DOLocalMoveY(skinNotifStartY, 0.2f).SetEase(Ease.OutBack).OnComplete(delegate () {
                showingNotif = false;
            });
        }
    }

    public void CALLBACK_BUTTON_PauseGame() {
        // The pause button and the pause overlay are always switched opposite to each other, and
        // GameManager pauses or resumes the game elements.
        references.pauseButton.SetActive(false);
        references.pauseObject.SetActive(true);
        GameManager.instance.PauseAllElements();
    }

    public void CALLBACK_BUTTON_UnpauseGame() {
        references.pauseButton.SetActive(true);
        references.pauseObject.SetActive(false);
        GameManager.instance.ResumeAllElements();
    }

    //////////////
    // CHALLENGE
    /////////////
    public void InitChallengeList() {
        references.challengeObject.InitChallengeUI();

        // The home button fill is completed/total challenges; for example 3 of 12 gives 0.25.
        references.challengeHomeButton.SetFillAmount((float)ChallengeManager.instance.GetCompleteChallengeCount() / (float)ChallengeManager.instance.GetChallengeCount());
    }

    // Apparition des challenges
    public void CALLBACK_BUTTON_ShowChallenges() {
        references.challengeObject.gameObject.SetActive(true);
        references.challengeObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.0f, -300.0f);
        // Ads are fetched only after the panel has finished sliding in: interstitials only when
        // noAds is false, rewarded videos in every case.
        references.challengeObject.GetComponent<RectTransform>().DOAnchorPosY(0.0f, 0.2f).OnComplete(delegate () {
            if (!GameManager.instance.noAds) {
                AdManager.instance.FetchInterstitials();
            }
            AdManager.instance.FetchVideos();
        });

        references.challengeObject.RefreshUI();

        references.homeObject.SetActive(false);
        references.bestScoreText.gameObject.SetActive(false);
    }

    // Disparition des challenges
    public void CALLBACK_BUTTON_HideChallenges() {
        // The panel slides down in 0.1 s and is deactivated at the end, while the home screen
        // comes back at once.
        references.challengeObject.GetComponent<RectTransform>().DOAnchorPosY(-300.0f, 0.1f).OnComplete(delegate () {
            references.challengeObject.gameObject.SetActive(false);
        });

        references.homeObject.SetActive(true);
        references.bestScoreText.gameObject.SetActive(true);
    }

    // Commencement d'un challenge
    public void ChallengeStart() {
        // On fait disparaître le challenge
        references.challengeObject.GetComponent<RectTransform>().DOAnchorPosY(-300.0f, 0.1f).OnComplete(delegate () {
            references.challengeObject.gameObject.SetActive(false);
        });
    }

    // Fin du challenge
    public void ChallengeEnd(bool success) {
        // Logs the result, stops the timer pulse, hides the pause button and the score, then shows
        // the success or failure screen.
        AnalyticsManager.LogChallenge(ChallengeManager.instance.CurrentChallenge.ChallengeId, success);

        if (bumpTween != null) {
            bumpTween.Kill();
            references.timerBarContainer.transform.localScale = Vector3.one;
        }

        references.pauseButton.SetActive(false);

        references.scoreContainer.alpha = 0.0f;

        Button gameOverButton = references.gameOverObject.GetComponent<Button>();

        // On dit que le challenge est un succès
        if (success) {
            references.challengeSuccessObject.SetActive(true);

            // In both branches the result text drops from Y 360 to 130, and the gated button
            // becomes that screen's own button instead of the game over one.
            references.challengeSuccessText.anchoredPosition = new Vector2(0.0f, 360.0f);
            references.challengeSuccessText.DOAnchorPosY(130.0f, 0.2f);

            gameOverButton = references.challengeSuccessObject.GetComponent<Button>();
        } else { // Sinon, c'est un échec
            references.challengeFailedObject.SetActive(true);

            references.challengeFailedText.anchoredPosition = new Vector2(0.0f, 360.0f);
            references.challengeFailedText.DOAnchorPosY(130.0f, 0.2f);

            gameOverButton = references.challengeFailedObject.GetComponent<Button>();

            // Only a failure shows the retry pop-up.
            references.challengeObject.ShowPopUpRetry();
        }

        references.backgroundFlash.DOKill();
        references.backgroundFlash.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);

        gameOverButton.enabled = false;
        // Same timing as GameOver: taps are ignored for 1 s, and after 10 s the flow returns to
        // the challenge list on its own.
        DOTween.Sequence().AppendInterval(1.0f).AppendCallback(delegate () {
            gameOverButton.enabled = true;
        }).AppendInterval(9.0f).AppendCallback(CALLBACK_BUTTON_RestartGameAfterChallenge);
    }

    // Déclenché en fin de challenge, on restart le jeu puis on affiche la liste!
    public void CALLBACK_BUTTON_RestartGameAfterChallenge() {
        // The order matters: RestartGame kills all tweens, so the challenge panel's slide-in must
        // be started after it.
        CALLBACK_BUTTON_RestartGame();
        CALLBACK_BUTTON_ShowChallenges();
    }

    
    /////////
    // SKINS
    ////////
    public void InitSkinList() {
        references.skinObject.InitSkinUI();

        // The home button fill is unlocked skins/total ball parameters; for example 4 of 16 gives
        // 0.25.
        references.skinHomeButton.SetFillAmount((float)InventoryManager.instance.UnlockedSkinCount / (float)InventoryManager.instance.references.ballParameters.Length);
    }

    public void UpdateHomeBall() {
        references.homeBall.GetComponent<Image>().sprite = InventoryManager.instance.CurrentBallParameters.homeSprite;
    }

    // Apparition des skins
    public void CALLBACK_BUTTON_ShowSkins() {

        // Opening the panel removes the "new skin" badge that ShowAllMissingSkins created.
        if (references.newSkin != null) {
            Destroy(references.newSkin);
        }

        references.skinObject.gameObject.SetActive(true);
        references.skinObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.0f, -300.0f);
        references.skinObject.GetComponent<RectTransform>().DOAnchorPosY(0.0f, 0.2f).OnComplete(delegate () {
            if (!GameManager.instance.noAds) {
                AdManager.instance.FetchInterstitials();
            }

            AdManager.instance.FetchVideos();
        });
        references.skinObject.RefreshUI();

        references.homeObject.SetActive(false);
        references.bestScoreText.gameObject.SetActive(false);

        // Records the selected ball so HideSkins can tell whether it changed.
        currentSkinId = InventoryManager.instance.CurrentBallParameters.Id;
    }

    // Disparition des skins
    public void CALLBACK_BUTTON_HideSkins() {

        // An interstitial is requested only when the player changed ball while the panel was open,
        // with GameManager's minimum game count between ads.
        if (InventoryManager.instance.CurrentBallParameters.Id != currentSkinId) {
            GameManager.instance.ShowInterstitial(GameManager.instance.minGameCountBetweenFSAds);
        }

        CloseSkins();
    }

    // Fermeture de l'onglet skins, sans interstitiel !
    public void CloseSkins() {
        references.skinObject.GetComponent<RectTransform>().DOAnchorPosY(-300.0f, 0.1f).OnComplete(delegate () {
            references.skinObject.gameObject.SetActive(false);
        });

        references.homeObject.SetActive(true);
        references.bestScoreText.gameObject.SetActive(true);
    }

    // On demande de mettre l'appel d'une popup pour la prochaine débloquage d'un skin (en partie de préférence)
    public void UnlockSkin(string id) {
        // Every unlock is queued for a home pop-up. During a game it also shows a notification at
        // once, or waits in the notification queue if one is already animating.
        skinToUnlock.Add(id);

        if (isInGame) {
            if (showingNotif) {
                waitingForNotif.Add(id);
            } else {
                SkinNotification(id);
            }
        }

        // The skins button fill and the skin list are refreshed on every unlock, in or out of a
        // game.
        references.skinHomeButton.SetFillAmount((float)InventoryManager.instance.UnlockedSkinCount / (float)InventoryManager.instance.references.ballParameters.Length);

        references.skinObject.RefreshUI();
    }

    /// <summary>
    /// Closes the panel, plays a rewarded video, marks the skin for the next game and logs the
    /// trial.
    /// </summary>
    public void RentSkin(string id) {
        references.skinObject.HideSkinUnlockCondition();
        CloseSkins();

        AdManager.instance.ShowRewardedVideo();
        GameManager.instance.TrySkinInNextGame(id);
        AnalyticsManager.LogRewardedVideoTrySkin();
    }

    // Appel d'une popup de type notification (quand on est en jeu)
    public void SkinNotification(string id) {
        // Marks a notification as showing and takes this id off the waiting queue, so
        // waitingForNotif[0] moves forward with each call.
        showingNotif = true;

        if (waitingForNotif.Contains(id)) {
            waitingForNotif.Remove(id);
        }

        if (InventoryManager.instance.GetSpriteFromSkinId(id) != null) {
            // On récupère le sprite correspondant
            Sprite s = InventoryManager.instance.GetSpriteFromSkinId(id);

            references.skinNotificationImage.sprite = s;

            // The notification is reset to its resting Y before it slides out.
            references.skinNotification.transform.localPosition = new Vector3(references.skinNotification.transform.localPosition.x, skinNotifStartY, references.skinNotification.transform.localPosition.z);
            references.skinNotification.gameObject.SetActive(true);

            references.skinPopUpFlash.color = Color.white;
            references.skinPopUpFlash.DOFade(0.0f, 0.2f).SetDelay(0.1f);


            // Slides out in 0.3 s, holds for 2 s, then slides back in 0.2 s, about 2.5 s in all.
            // At the end it hides itself and starts the next waiting id, but only while still in a
            // game.
            Sequence transition = DOTween.Sequence();
            // Animation d'apparition
            transition.
                Append(references.skinNotification.transform.DOLocalMoveY(references.notificationYTarget, 0.3f).SetEase(Ease.OutBack)).
                AppendInterval(2.0f).
                Append(references.skinNotification.transform.DOLocalMoveY(skinNotifStartY, 0.2f).SetEase(Ease.InBack)).
                OnComplete(delegate () {
                    showingNotif = false;
                    references.skinNotification.gameObject.SetActive(false);
                    // Waiting notifications chain on here while the game goes on.
                    if (isInGame && waitingForNotif.Count > 0) {
                        SkinNotification(waitingForNotif[0]);
                    }
                });
        } else { // La popup suivante
            // An id with no sprite is skipped: the flag is cleared and the next waiting id is
            // tried at once.
            showingNotif = false;
            if (waitingForNotif.Count > 0) {
                SkinNotification(waitingForNotif[0]);
            }
        }
    }

    // Appel d'une popup de type feedback, quand on passe un palier
    public void SkinPopUp(string id) {

        // The id is removed first, so the chain through ShowAllMissingSkins moves to the next one
        // whether or not this one has a sprite.
        skinToUnlock.Remove(id);

        if (InventoryManager.instance.GetSpriteFromSkinId(id) != null) {
            // On récupère le sprite correspondant
            references.skinPopUpObject.gameObject.SetActive(true);
            references.skinPopUpSprite.sprite = InventoryManager.instance.GetSpriteFromSkinId(id);

            Achievement a = AchievementManager.instance.GetAchievementForSkin(id);
            // The description is replaced only when an achievement is found for the skin;
            // otherwise the previous text stays.
            if (a) {
                references.skinPopUpDescription.text = a.GetDescription();
            }

            references.skinPopUp.transform.localPosition = new Vector3(references.skinPopUp.transform.localPosition.x, skinPopUpStartY, references.skinPopUp.transform.localPosition.z);
            references.skinPopUp.gameObject.SetActive(true);
            
            // Animation d'apparition
            references.skinPopUp.transform.DOLocalMoveY(0.0f, 0.3f).SetEase(Ease.OutBack).OnComplete(delegate () {
                references.skinPopUpButton.enabled = true;
            });
        } else { // La popup n'a pas d'image associée, on passe aux suivantes
            ShowAllMissingSkins();
        }
    }

    // Appel de disparition des popups feedback quand on passe un palier
    public void DismissSkinPopUp() {
        // Slides the pop-up back, hides it, disables its button, then shows the next queued skin;
        // this keeps pop-ups coming one at a time until skinToUnlock is empty.
        references.skinPopUp.transform.DOLocalMoveY(skinPopUpStartY, 0.3f).SetEase(Ease.InBack).OnComplete(delegate () {
            references.skinPopUp.gameObject.SetActive(false);
            references.skinPopUpObject.gameObject.SetActive(false);
            references.skinPopUpButton.enabled = false;
            ShowAllMissingSkins();
        });
    }

    /// <summary>
    /// Shows only the first queued skin; the rest follow through DismissSkinPopUp. The "new skin"
    /// badge is created once, on the skins home button, and stays until the skins panel opens.
    /// </summary>
    public void ShowAllMissingSkins() {
        if (skinToUnlock.Count > 0) {
            if (references.newSkin == null) {
                references.newSkin = Instantiate<GameObject>(references.newSkinPrefab);
                references.newSkin.transform.SetParent(references.skinHomeButton.transform);
                references.newSkin.transform.localPosition = references.newSkinTarget.transform.localPosition;
            }

            SkinPopUp(skinToUnlock[0]);
        }
    }

    /////////////////
    // Rewarded videos
    /////////

    // On affiche le callback qui invite à commencer le rewarded video
    public void ShowRewardedVideoPrompt() {
        // Stops the timer pulse, restarts the countdown from RewardTime, and swaps the pause
        // button for the prompt, which shows the current ball.
        if (bumpTween != null) {
            bumpTween.Kill();
            references.timerBarContainer.transform.localScale = Vector3.one;
        }

        references.RewardTimer = references.RewardTime;

        references.rewardedVideoObject.SetActive(true);
        references.WaitingReward = true;
        references.pauseButton.gameObject.SetActive(false);

        references.rewardedCanvasGroup.interactable = false;

        // On met l'image courante
        references.RewardedBall.sprite = InventoryManager.instance.CurrentBallParameters.homeSprite;

        // The yes button scales in from zero over 0.2 s, and the canvas group accepts input only
        // after 0.4 s.
        references.rewardedYesButtonTransform.localScale = Vector3.zero;
        references.rewardedYesButtonTransform.DOScale(1.0f, 0.2f).SetEase(Ease.OutBack);


        DOTween.Sequence().AppendInterval(0.4f).AppendCallback(delegate () {
            references.rewardedCanvasGroup.interactable = true;
        });
    }

    public void CALLBACK_BUTTON_OnAcceptRewardedVideo() {

        // Input is blocked at once so the choice can't be made twice; in test mode no video is
        // played, but the game still continues.
        references.rewardedCanvasGroup.interactable = false;
        
        if (!DebugManager.instance.TestModeEnabled) {
            AdManager.instance.ShowRewardedVideo();
        }
        references.WaitingReward = false;
        GameManager.instance.OnAcceptRewardedVideo();
        references.pauseButton.gameObject.SetActive(true);
        // The prompt is deactivated only after the yes button has scaled away.
        references.rewardedYesButtonTransform.DOScale(0.0f, 0.2f).SetEase(Ease.InBack).OnComplete(delegate () {
            references.rewardedVideoObject.SetActive(false);
        });

        AnalyticsManager.LogRewardedVideoContinue();
    }

    /// <summary>
    /// Reached by a tap or by Update when the countdown runs out; both paths block input and stop
    /// the countdown.
    /// </summary>
    public void CALLBACK_BUTTON_OnDeclineRewardedVideo() {
        references.rewardedCanvasGroup.interactable = false;
        GameManager.instance.OnDeclineRewardedVideo();
        references.rewardedVideoObject.SetActive(false);
        references.WaitingReward = false;
    }

    public void CALLBACK_BUTTON_OnClickNoAds() {
        // Starts a purchase of the product id below through IAPManager.
        IAPManager.instance.BuyProductID("com.obrevik.dunkhit.removeads");
    }

    public void CALLBACK_BUTTON_OnClickRestoreIAP() {
        IAPManager.instance.RestorePurchases();
    }

    /// <summary>
    /// Both the remove-ads and restore buttons follow GameManager.noAds: they are hidden when it is
    /// true and shown otherwise.
    /// </summary>
    public void SetNoAdsButton() {
        if (GameManager.instance.noAds) {
            references.NoAdsButton.gameObject.SetActive(false);
            references.RestoreButton.gameObject.SetActive(false);
        } else {
            references.NoAdsButton.gameObject.SetActive(true);
            references.RestoreButton.gameObject.SetActive(true);
        }
    }
}
