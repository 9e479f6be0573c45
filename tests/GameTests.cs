/*
 * Plays the game end to end by sending text commands to the scene, then checks UI references,
 * saved progress and console output. The constructor sends Console output to a buffer, clears
 * PlayerPrefs and loads the scene, so each test starts with nothing saved. Printed counts exact
 * lines in that buffer, which is how the tests check ad calls. Parallel runs are turned off
 * because the console writer, PlayerPrefs and the static instance properties are process-wide, and
 * concurrent tests would mix them. Several tests call Scene.Load partway through to check what
 * survives a reload.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays from a fresh scene with nothing saved, through the start's commands.
public class GameTests
{
	/// <summary>
	/// xUnit builds a new instance for each test, so this buffer holds only what the current test
	/// printed, starting from the constructor.
	/// </summary>
	readonly StringWriter output = new StringWriter();

	public GameTests()
	{
		// Console must be redirected before Scene.Load, so lines printed while loading, such as
		// the banner asserted at launch, are captured.
		Console.SetOut(output);
		// Clearing before the load means the scene finds no saved best score, unlocked skins or
		// purchase.
		PlayerPrefs.DeleteAll();
		Scene.Load();
	}

	/// <summary>
	/// This is re-read on every access, so it follows whatever UIManager.instance is at that
	/// moment, including after a mid-test Scene.Load.
	/// </summary>
	static UIManager.EditorReferences UI { get { return UIManager.instance.references; } }

	/// <summary>
	/// Commands run one at a time, in the order given, so a test reads as a script.
	/// </summary>
	static void Do(params string[] commands)
	{
		foreach (string command in commands)
			Scene.Do(command);
	}

	int Printed(string line)
	{
		// Only whole lines equal to the argument count, so text with anything extra does not
		// match; splitting on Environment.NewLine matches the line ending Console.WriteLine writes
		// to the StringWriter.
		return output.ToString().Split(Environment.NewLine).Count(l => l == line);
	}

	[Fact]
	public void LaunchShowsTheHomeScreen()
	{
		string screen = Scene.Show();
		Assert.Contains("bestScoreText: <size=20>BEST</size> 0", screen);
		Assert.Contains("skins 0.33, challenges 0.00", screen);
		Assert.Contains("NoAdsButton", screen);
		Assert.Contains("RestoreButton", screen);
		Assert.Equal("Skins", UI.skinsTitleText.text);
		Assert.Equal("Challenges", UI.challengeTitleText.text);
		Assert.Equal(1, Printed("Ads: banner"));
	}

	[Fact]
	public void NormalGameScoresTimesOutAndKeepsTheBest()
	{
		Do("click CALLBACK_BUTTON_StartDefaultGame", "wait 1", "tap", "wait 1");
		Assert.Equal(1f, UI.timerBar.anchorMax.x);
		// The test expects a rim shot then a hoop to score 1, two more hoops a second apart to
		// reach 7, and the ball to burn only after the third hoop, at 15.
		Do("rim", "hoop");
		Assert.Equal("1", UI.scoreText1.text);
		Do("wait 1", "hoop", "wait 1", "hoop");
		Assert.Equal("7", UI.scoreText1.text);
		Assert.False(Object.FindObjectOfType<Ball>().IsBurning);
		Do("wait 1", "hoop");
		Assert.Equal("15", UI.scoreText1.text);
		Assert.True(Object.FindObjectOfType<Ball>().IsBurning);
		Do("wait 12");
		Assert.True(UI.timeOutContainer.activeSelf);
		Do("ground");
		Assert.True(UI.rewardedVideoObject.activeSelf);
		Do("click CALLBACK_BUTTON_OnDeclineRewardedVideo");
		Assert.True(UI.gameOverObject.activeSelf);
		Assert.Contains("BEST</size> 15", UI.bestScoreText.text);
		Do("click CALLBACK_BUTTON_RestartGame", "click CALLBACK_BUTTON_StartDefaultGame");
		Assert.Equal("0", UI.scoreText1.text);
		// The reload keeps PlayerPrefs, so the best score of 15 must come back from saved data.
		Scene.Load();
		Assert.Contains("BEST</size> 15", UI.bestScoreText.text);
	}

	[Fact]
	public void AcceptedContinueRefillsTheTimerOnceAGame()
	{
		Do("click CALLBACK_BUTTON_StartDefaultGame", "wait 1", "hoop", "wait 12", "ground", "wait 0.5", "click CALLBACK_BUTTON_OnAcceptRewardedVideo");
		Assert.True(UI.timerBar.anchorMax.x > 0.99f);
		Assert.False(UI.timeOutContainer.activeSelf);
		Assert.Equal(1, Printed("Ads: rewarded video"));
		// After the continue has been used once, a second timeout goes straight to game over with
		// no new offer.
		Do("wait 12", "ground");
		Assert.False(UI.rewardedVideoObject.activeSelf);
		Assert.True(UI.gameOverObject.activeSelf);
	}

	[Fact]
	public void UnansweredContinueEndsTheGame()
	{
		// Test mode is switched on before the game starts; with it on, the offer stays up after
		// two ground hits and the game ends only after 6 unanswered seconds.
		DebugManager.instance.TestModeEnabled = true;
		Do("click CALLBACK_BUTTON_StartDefaultGame", "wait 1", "hoop", "wait 12", "ground", "ground");
		Assert.False(UI.gameOverObject.activeSelf);
		Do("wait 6");
		Assert.False(UI.rewardedVideoObject.activeSelf);
		Assert.True(UI.gameOverObject.activeSelf);
	}

	[Fact]
	public void PauseStopsTheGameAndQuitGoesHome()
	{
		// Quitting at different moments and starting again must still leave exactly one hoop in
		// the scene.
		Do("click CALLBACK_BUTTON_StartDefaultGame", "wait 1", "click CALLBACK_BUTTON_QuitGame", "wait 4", "click CALLBACK_BUTTON_StartDefaultGame", "click CALLBACK_BUTTON_QuitGame", "wait 1", "click CALLBACK_BUTTON_StartDefaultGame", "wait 3");
		Assert.Single(Object.FindObjectsOfType<Hoop>());
		Do("click CALLBACK_BUTTON_QuitGame", "wait 1", "click CALLBACK_BUTTON_ShowChallenges", "click CALLBACK_BUTTON_StartChallenge 0", "click CALLBACK_BUTTON_PauseGame", "click CALLBACK_BUTTON_QuitGame", "wait 1");
		Assert.Null(GameManager.instance.CurrentGameMode);
		Do("click CALLBACK_BUTTON_StartDefaultGame", "wait 1", "hoop", "wait 1", "click CALLBACK_BUTTON_PauseGame");
		float timer = UI.timerBar.anchorMax.x;
		Do("wait 2");
		// While paused the timer bar must not move at all, even after 2 seconds.
		Assert.Equal(timer, UI.timerBar.anchorMax.x);
		Do("click CALLBACK_BUTTON_UnpauseGame", "wait 1");
		Assert.True(UI.timerBar.anchorMax.x < timer);
		Do("click CALLBACK_BUTTON_PauseGame", "click CALLBACK_BUTTON_QuitGame", "wait 1");
		Assert.True(UI.homeObject.activeSelf);
		Assert.Null(GameManager.instance.CurrentGameMode);
	}

	[Fact]
	public void ChallengesSucceedOrFailAndRetry()
	{
		Do("click CALLBACK_BUTTON_ShowChallenges", "click CALLBACK_BUTTON_StartChallenge 0", "wait 1", "hoop", "wait 1", "hoop");
		Assert.True(UI.challengeSuccessObject.activeSelf);
		Assert.Contains("challenges 0.33", Scene.Show());
		// Challenge 2 is expected to fail once 25 seconds pass without reaching its goal.
		Do("click CALLBACK_BUTTON_RestartGameAfterChallenge", "click CALLBACK_BUTTON_StartChallenge 2", "wait 1", "hoop", "wait 25", "ground");
		Assert.True(UI.challengeFailedObject.activeSelf);
		Do("click CALLBACK_BUTTON_RestartGameAfterChallenge", "click CALLBACK_BUTTON_Retry");
		Assert.IsType<CrazyHoopGameMode>(GameManager.instance.CurrentGameMode);
		// After the reload the progress is still 0.33, so the failed run and the retry saved no
		// extra progress.
		Scene.Load();
		Assert.Contains("challenges 0.33", Scene.Show());
	}

	[Fact]
	public void UntimedChallengeEndsOnlyAtItsGoal()
	{
		// Challenge 1 has no timer, so 30 seconds and a ground hit must neither show the bar nor
		// fail it.
		Do("click CALLBACK_BUTTON_ShowChallenges", "click CALLBACK_BUTTON_StartChallenge 1", "wait 1", "hoop", "wait 30", "ground");
		Assert.False(UI.timerBarContainer.gameObject.activeSelf);
		Assert.False(UI.challengeFailedObject.activeSelf);
		for (int i = 0; i < 4; i++)
			Do("wait 1", "rim", "hoop");
		Assert.True(UI.challengeSuccessObject.activeSelf);
	}

	[Fact]
	public void SkinsAreSelectedOrTriedForOneGame()
	{
		// The skin is unlocked directly, without meeting its achievement, so it can be selected.
		InventoryManager.instance.UnlockSkin("BALL_TENNIS");
		Do("click CALLBACK_BUTTON_ShowSkins", "click CALLBACK_BUTTON_SelectSkin 1");
		Assert.Equal("BALL_TENNIS", UI.homeBall.GetComponent<Image>().sprite.name);
		Do("click CALLBACK_BUTTON_SelectSkin 2");
		Assert.Equal("Bounce the ball 30 times", UI.skinObject.references.unlockConditionText.text);
		// Trying a locked skin plays one rewarded video and equips that ball for one game only;
		// quitting restores the selected ball.
		Do("click CALLBACK_BUTTON_TrySkin");
		Assert.Equal("BALL_BOWLING", InventoryManager.instance.CurrentBallParameters.Id);
		Assert.Equal(1, Printed("Ads: rewarded video"));
		Do("wait 1", "click CALLBACK_BUTTON_PauseGame", "click CALLBACK_BUTTON_QuitGame", "wait 1");
		Assert.Equal("BALL_TENNIS", InventoryManager.instance.CurrentBallParameters.Id);
		Scene.Load();
		Assert.Equal("BALL_TENNIS", UI.homeBall.GetComponent<Image>().sprite.name);
	}

	[Fact]
	public void ReachedAchievementsUnlockTheirBallsOnce()
	{
		Do("click CALLBACK_BUTTON_StartDefaultGame", "wait 1");
		// Thirty-one taps pass the 30-bounce condition shown for the bowling ball.
		for (int i = 0; i < 31; i++)
			Do("tap");
		Assert.Equal(31, AchievementManager.instance.GetData(AchievementKeys.Bounce));
		Assert.True(UI.skinNotification.gameObject.activeSelf);
		Do("hoop", "wait 1", "hoop", "wait 1", "hoop");
		Assert.Equal(3, AchievementManager.instance.GetData(AchievementKeys.ChainedPerfect));
		Do("click CALLBACK_BUTTON_PauseGame", "click CALLBACK_BUTTON_QuitGame", "wait 1");
		Assert.Equal("Bounce the ball 30 times", UI.skinPopUpDescription.text);
		// Reached achievements show one pop-up at a time, in order; each dismissal brings up the
		// next.
		Do("click DismissSkinPopUp", "wait 1");
		Assert.Equal("Score 3 perfects in a row", UI.skinPopUpDescription.text);
		Do("click DismissSkinPopUp", "wait 1");
		Assert.False(UI.skinPopUpObject.gameObject.activeSelf);
		Assert.Contains("skins 1.00", Scene.Show());
	}

	[Fact]
	public void InterstitialsFollowGameCountAndTime()
	{
		// The test expects no interstitial after the first game, one after the second, none from
		// 31 seconds on the skins screen, and one more after selecting a skin.
		Do("click CALLBACK_BUTTON_ShowSkins", "wait 1", "click CALLBACK_BUTTON_HideSkins");
		Do("click CALLBACK_BUTTON_StartDefaultGame", "wait 1", "click CALLBACK_BUTTON_QuitGame", "wait 1");
		Assert.Equal(0, Printed("Ads: interstitial"));
		Do("click CALLBACK_BUTTON_StartDefaultGame", "wait 1", "click CALLBACK_BUTTON_QuitGame", "wait 1");
		Assert.Equal(1, Printed("Ads: interstitial"));
		Do("click CALLBACK_BUTTON_ShowSkins", "wait 31", "click CALLBACK_BUTTON_HideSkins");
		Assert.Equal(1, Printed("Ads: interstitial"));
		InventoryManager.instance.UnlockSkin("BALL_TENNIS");
		Do("click CALLBACK_BUTTON_ShowSkins", "click CALLBACK_BUTTON_SelectSkin 1", "click CALLBACK_BUTTON_HideSkins");
		Assert.Equal(2, Printed("Ads: interstitial"));
	}

	[Fact]
	public void AdsAreRemovedOnlyWhenPaid()
	{
		Do("click CALLBACK_BUTTON_OnClickNoAds", "click CALLBACK_BUTTON_OnClickRestoreIAP");
		Assert.False(GameManager.instance.noAds);
		Assert.True(UI.NoAdsButton.gameObject.activeSelf);
		// Until the product is marked paid, buying and restoring both leave ads on.
		UnityPurchasing.MarkPaidForTest(IAPManager.NoAdsProductId);
		Do("click CALLBACK_BUTTON_OnClickNoAds");
		Assert.False(UI.NoAdsButton.gameObject.activeSelf);
		Assert.False(UI.RestoreButton.gameObject.activeSelf);
		Scene.Load();
		Do("click CALLBACK_BUTTON_ShowSkins", "wait 1", "click CALLBACK_BUTTON_HideSkins", "wait 31", "click CALLBACK_BUTTON_StartDefaultGame", "wait 1", "click CALLBACK_BUTTON_QuitGame", "wait 1");
		Assert.Equal(1, Printed("Ads: banner"));
		Assert.Equal(0, Printed("Ads: interstitial"));
		// Clearing saved data and reloading forgets the purchase, so only the restore can turn
		// noAds back on.
		PlayerPrefs.DeleteAll();
		Scene.Load();
		UnityPurchasing.MarkPaidForTest(IAPManager.NoAdsProductId);
		Do("click CALLBACK_BUTTON_OnClickRestoreIAP");
		Assert.True(GameManager.instance.noAds);
	}

	[Fact]
	public void AHoopScoresOncePerResetAndIsPassedOverWhileInUse()
	{
		Do("click CALLBACK_BUTTON_StartDefaultGame", "wait 1");
		Hoop hoop = Object.FindObjectsOfType<Hoop>().Single();
		Collider2D ball = Object.FindObjectOfType<Ball>().GetComponent<Collider2D>();
		// SendMessage calls the hoop's trigger handler directly with the ball's collider, twice,
		// and the score text is expected to read 2.
		hoop.gameObject.SendMessage("OnTriggerEnter2D", ball);
		hoop.gameObject.SendMessage("OnTriggerEnter2D", ball);
		Assert.Equal("2", UI.scoreText1.text);
		// After the pool is reset, the next right hoop must differ from the one still in play.
		HoopsManager.instance.ResetPool();
		Assert.NotSame(hoop, HoopsManager.instance.GetNextRight());
	}
}
