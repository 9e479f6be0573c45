/*
 * A scene singleton that creates the normal game mode once and forwards start, scoring, game over,
 * exit and rewarded-video events to whichever mode is current. It forces a 9:16 viewport on every
 * camera and keeps the game count and best score in PlayerPrefs. It also decides when to show
 * interstitial ads, based on elapsed time and the number of games played since the last ad.
 * StartDefaultGame and SelectMode set CurrentGameMode, and OnExitGameMode clears it.
 */
using HyperCasual.Gameplay;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using System;

public class GameManager : MonoBehaviour
{
	/// <summary>
	/// The field is static, so it outlives a scene reload, and the first-launch analytics run once
	/// per app session.
	/// </summary>
	protected static bool first_launch = true;

	[System.Serializable]
	public class EditorReferences 
	{
		[Header("Game")]
		public GameMode NormalGameModePrefab;
	}

	public static GameManager instance;
	public static GameManager normalGameManager;
	public bool noAds = false;

	protected int bestScore = 0;

	protected bool _challengeOpened;
	
	protected bool canStart = false;

	protected int normalGameCount;

	public int minTimeBetweenTwoFSAds = 30;
	public int minGameCountBetweenFSAds = 2;
	public int minChallengeCountBetweenFSAds = 100;

	public GameMode NormalGameMode;

	public GameMode CurrentGameMode;


	private bool isTryingSkin;

	private int nbPartiesBeforeInterstitial;
	private float nextInterstitialTime;

	public bool showAdsAfterScoreInNormalGame;

	[SerializeField]
	public EditorReferences references = new EditorReferences();
	
	public bool ChallengeOpened { get { return _challengeOpened; } set { _challengeOpened = value; }
    }
	
	public int GameCount { get { return normalGameCount; }
    }

	private void Awake()
	{
        instance = this;
        // Ads are marked off only when the stored value is 1.
        if (PlayerPrefs.HasKey("noAds") && PlayerPrefs.GetInt("noAds") == 1)
        {
            noAds = true;
		}
		//Disable multi touch
		Input.multiTouchEnabled = false;
		
		//Analytics first time app launch
		if (first_launch)
		{
			AnalyticsManager.SetAppLaunchFirst();
			AnalyticsManager.MixPanelInitPlayerDatas();
			first_launch = false;
		}
    }

    private void OnDestroy()
	{
		DOTween.KillAll();
	}

	// Use this for initialization
	void Start ()
	{
		ForceRatio(9f, 16f);

		normalGameCount = PlayerPrefs.GetInt("gameCount", 0);

		Application.targetFrameRate = 60;

		bestScore = PlayerPrefs.GetInt("best", 0);
		UIManager.instance.SetBestScore(bestScore);

		if (!noAds)
            AdManager.instance.ShowBanner();

		
		resetNextInterstitialTime();
		
		// One instance is kept for reuse and stays inactive until StartDefaultGame.
		NormalGameMode = Instantiate(references.NormalGameModePrefab, Vector3.zero, Quaternion.identity);
		NormalGameMode.gameObject.SetActive(false);
	}

	private void ForceRatio(float width, float height)
	{
		float wantedAR = width / height;
		// On a 1080x2400 screen the aspect is 0.45, so the ratio is 0.8: the viewport height
		// becomes 0.8 with y 0.1, giving bars above and below. On a 1536x2048 screen the aspect is
		// 0.75, so the ratio is about 1.33: the width becomes 0.75 with x 0.125, giving bars at
		// the sides.
		float ar = (float)Screen.width / (float)Screen.height;
		float ratio = ar / wantedAR;
		Camera mainCam = Camera.main;
		Camera[] allCams = Camera.allCameras;

		if (ratio < 1f)
		{
			Rect tempRect = mainCam.rect;
			tempRect.width = 1f;
			tempRect.height = ratio;
			tempRect.x = 0f;
			tempRect.y = (1f - ratio) / 2f;

			mainCam.rect = tempRect;
			foreach(Camera c in allCams) 
				c.rect = tempRect;
		}
		else
		{
			float inverseRatio = 1f / ratio;
			Rect tempRect = mainCam.rect;
			tempRect.width = inverseRatio;
			tempRect.height = 1f;
			tempRect.x = (1f - inverseRatio) / 2f;
			tempRect.y = 0f;

			mainCam.rect = tempRect;
			foreach(Camera c in allCams) 
				c.rect = tempRect;
		}
	}

	public void StartDefaultGame()
	{
		// A normal game cannot start while any mode is active. OnExitGameMode clears the current
		// mode.
		if (CurrentGameMode != null)
			return;

		NormalGameMode.gameObject.SetActive(true);
		CurrentGameMode = NormalGameMode;
		CurrentGameMode.InitMode();
		CurrentGameMode.GameStart();

		normalGameCount++;
        
		// Only these milestone counts are reported.
		if (normalGameCount == 2 || normalGameCount == 10 || normalGameCount == 100 || normalGameCount == 1000)
            AnalyticsManager.LogNbPartiesTenjin(normalGameCount);

        PlayerPrefs.SetInt("gameCount", normalGameCount);

		AnalyticsManager.LogGameStart(normalGameCount);
    }
    public void GameStart()
	{
        if (CurrentGameMode)
            CurrentGameMode.GameStart();
    }

    public void OnBallEnterHoop(Ball ball, Hoop hoop, bool swish)
	{
		if(CurrentGameMode)
            CurrentGameMode.OnScoring(ball, hoop, swish);
    }

    public void GameOver()
	{
		// With showAdsAfterScoreInNormalGame off, the ad check for normal games happens at game
		// over. With it on, the check happens in OnExitGameMode.
		if(!showAdsAfterScoreInNormalGame && CurrentGameMode == NormalGameMode)
        {
			nbPartiesBeforeInterstitial++;
			ShowInterstitial(minGameCountBetweenFSAds);
		}

		if(CurrentGameMode)
			CurrentGameMode.GameOver();
    }

    public void GameExit()
    {
		nbPartiesBeforeInterstitial++;
		ShowInterstitial(minGameCountBetweenFSAds);

		if(CurrentGameMode)
			CurrentGameMode.GameExit();
    }

	public void ShowInterstitial(int minGameCountBetweenAds)
    {
        bool resetTime = false;
        if (nextInterstitialTime > 0)
        {
            // An ad is attempted once the deadline has passed or enough games have been played.
            // With the defaults, that means 30 s or 2 games. The counter resets only when an ad
            // was ready, even if noAds stops it from being shown.
            if (nextInterstitialTime < Time.time || nbPartiesBeforeInterstitial >= minGameCountBetweenAds)
            {
                if (AdManager.instance.HasIntersitialReady())
                {
                    resetTime = true;
					
					if(!noAds)
                    {
                        AdManager.instance.ShowInterstitial();
                        AnalyticsManager.LogInterstitial();
                    }
                    
                    nbPartiesBeforeInterstitial = 0;
					
                }
            }
        }
		
        // If the deadline passed but no ad was ready, the deadline stays in the past, so the next
        // call tries again straight away.
        if (nextInterstitialTime <= 0 || nextInterstitialTime < Time.time)
		{
            if (resetTime || nextInterstitialTime <= 0)
                resetNextInterstitialTime();
        }
    }
	
	private void resetNextInterstitialTime()
	{
		nextInterstitialTime = Time.time + minTimeBetweenTwoFSAds;
	}

    public void OnExitGameMode()
    {
        // Normal games and other modes use different game-count thresholds, 2 and 100 by default.
        if (CurrentGameMode == NormalGameMode)
        {
			if (showAdsAfterScoreInNormalGame)
            {
				nbPartiesBeforeInterstitial++;
				ShowInterstitial(minGameCountBetweenFSAds);
			}
		}
        else
        {
			nbPartiesBeforeInterstitial++;
			ShowInterstitial(minChallengeCountBetweenFSAds);
		}

		if (CurrentGameMode)
        {
            CurrentGameMode.DestroyMode();
            CurrentGameMode = null;
        }

		// The temporary skin from TrySkinInNextGame is replaced by the player's saved choice after
		// that game.
		if (isTryingSkin)
        {
            InventoryManager.instance.LoadSelectedSkin();
            isTryingSkin = false;
        }
	}

    public void OnAcceptRewardedVideo()
    {
		if (CurrentGameMode)
			CurrentGameMode.OnAcceptRewardedVideo();
    }
	
	public void OnDeclineRewardedVideo()
    {
		if (CurrentGameMode)
			CurrentGameMode.OnDeclineRewardedVideo();
    }
	
	public void SelectMode(GameMode gameMode)
	{
		CurrentGameMode = gameMode;
		CurrentGameMode.InitMode();
		CurrentGameMode.GameStart();
    }

    public void TrySkinInNextGame(string id)
    {
        isTryingSkin = true;
        InventoryManager.instance.SelectTemporarySkin(id);
        StartDefaultGame();
    }

    public virtual bool IsPointerOverUIObject(Vector3 mousePosition)
    {
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(mousePosition.x, mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();


        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);

        // A hit on any UI element counts, whether or not that element reacts to input.
        return results.Count > 0;
    }

    public void PauseAllElements()
    {
        // A time scale of 0 makes Time.deltaTime zero, which freezes the mode's timer and any
        // tween that uses scaled time.
        Time.timeScale = 0;
    }

    public void ResumeAllElements()
    {
        Time.timeScale = 1;
    }
}
