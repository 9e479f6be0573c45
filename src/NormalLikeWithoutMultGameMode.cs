using UnityEngine;

/// <summary>
/// The normal game as a challenge, with no multiplier: every basket is worth 1 point to the
/// challenge.
/// </summary>
public class NormalLikeWithoutMultGameMode : NormalGameMode
{
	public override void InitMode()
	{
		Challenge challenge = ChallengeManager.instance.CurrentChallenge;

		// A negative challenge Time means untimed: the countdown is frozen and the bar hidden until
		// DestroyMode.
		if (challenge.Time < 0)
		{
			UIManager.instance.references.timerBarContainer.gameObject.SetActive(false);
			timerStart = int.MaxValue;
		}
		else
		{
			timerStart = challenge.Time;
		}

		base.InitMode();

		if (challenge.Time < 0)
			timerSpeedMultiplier = 0;

		if (challenge.challengeSpecialBall != null)
			currentBallParameters = challenge.challengeSpecialBall;
	}

	public override void OnScoring(Ball ball, Hoop hoop, bool swish)
	{
		if (isGameOver)
			return;

		base.OnScoring(ball, hoop, swish);
		ChallengeManager.instance.CurrentChallenge.AddPoints(1);
	}

	protected override int ScoreBasket(bool swish)
	{
		if (swish)
			UIManager.instance.FlashScreen(currentBallParameters.NormalSwishColor);

		if (timer < Mathf.Epsilon)
			UIManager.instance.Vignette(false);

		UIManager.instance.ShowScorePlus(new Vector3(0, 4.6f), 1);
		return 1;
	}

	public override void OnTouchGround(Ball b)
	{
		if (timer <= 0)
			ChallengeManager.instance.ChallengeOver();
	}

	protected override void ShowResult()
	{
		UIManager.instance.ChallengeEnd(ChallengeManager.instance.CurrentChallenge.IsValid());
	}

	public override void DestroyMode()
	{
		if (ChallengeManager.instance.CurrentChallenge.Time < 0)
			UIManager.instance.references.timerBarContainer.gameObject.SetActive(true);

		base.DestroyMode();
		Destroy(gameObject);
	}
}
