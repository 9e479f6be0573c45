/*
 * The standard endless game. A tap pushes the ball toward the current side. Each basket flips the
 * side, swaps the walls, sends the scored hoop away and brings a new one in from the new side 0.3
 * s later. After the first point the timer drains, each basket refills it and speeds the drain,
 * and once it is empty a ground touch offers one continue and then ends the game. Hoops come from
 * HoopsManager's pools and go back by being marked inactive after they slide off.
 */
using UnityEngine;
using DG.Tweening;
using Random = UnityEngine.Random;
using HyperCasual.Gameplay;

/// <summary>
/// The default game. GameManager reuses one instance, so InitMode resets all that a game changes.
/// </summary>
public class NormalGameMode : GameMode
{
	[System.Serializable]
	public class EditorReferences 
	{
		[Header("Game")]
		public Transform ballStartPosition;
		public Vector2 firstImpulseForce;
		public Vector2 impulseForce;
		public Walls walls;
	}

	/// <summary>
	/// -1 passes (true, false) to Walls.EnableWalls and 1 passes (false, true); Ball uses the same
	/// value to sign each impulse's x.
	/// </summary>
	public static int DIRECTION_LEFT = -1;
	public static int DIRECTION_RIGHT = 1;

	[SerializeField]
	public EditorReferences references = new EditorReferences();

	protected Ball currentBall;
	protected Hoop currentHoop;

	protected int score;

	/// <summary>
	/// Seconds in a full timer, and also the upper limit that SetTimer clamps to.
	/// </summary>
	protected float timerStart = 10f;
	/// <summary>
	/// The factor applied to the drain rate per second: 1 at start, rising 0.1 with each basket.
	/// </summary>
	protected float timerSpeedMultiplier = 1f;
	protected float timer = 10f;

	/// <summary>
	/// The exponent for basket points, from 0 to 3; it counts consecutive swishes.
	/// </summary>
	protected int multiplier = 0;
	protected int perfectChain = 0;

	protected int direction = DIRECTION_LEFT;

	/// <summary>
	/// GameStart and the end calls check these flags, so a repeated call does nothing and late
	/// tween callbacks stop.
	/// </summary>
	protected bool hasGameStarted;
	protected bool isGameOver;
	protected bool hasContinued;

	protected BallParameters currentBallParameters;

	public override void InitMode()
	{
		// Detaches the shared net collider from the old ball before that ball is destroyed, so the
		// collider stays for the next game.
		HoopsManager.instance.HoopNetCollider.transform.SetParent(null);

		if (currentBall != null)
		{
			Destroy(currentBall.gameObject);
			currentBall = null;
		}
		// The instance is reused, and an exit before the first hoop must not remove the last game's.
		currentHoop = null;

		perfectChain = 0;
		UIManager.instance.SetChainPerfect(perfectChain);
		multiplier = 0;
		timerSpeedMultiplier = 1f;
		hasContinued = false;

		SetTimer(timerStart);
		SetScore(0);
		SetDirection(DIRECTION_RIGHT);

		isGameOver = false;
		hasGameStarted = false;

		// The skin is fixed here for the whole game; a later skin change applies from the next
		// InitMode.
		currentBallParameters = InventoryManager.instance.CurrentBallParameters;
	}

	public override void GameStart()
	{
		if (hasGameStarted)
			return;

		hasGameStarted = true;

		UIManager.instance.GameStart();

		currentBall = Instantiate<Ball>(currentBallParameters.Prefab, references.ballStartPosition.position, references.ballStartPosition.rotation);

		SetDirection(DIRECTION_RIGHT);

		// The shared net collider now rides at the ball's centre.
		HoopsManager.instance.HoopNetCollider.transform.SetParent(currentBall.transform);
		HoopsManager.instance.HoopNetCollider.transform.localPosition = Vector3.zero;

		// After 0.2 s the first, fixed force launches the ball and the first hoop appears;
		// CreateHoop returns early if the game ended during that wait.
		DOTween.Sequence().AppendInterval(0.2f).AppendCallback(() =>
		{
			currentBall.FirstImpulse(references.firstImpulseForce);
			CreateHoop();
		});
	}

	public override void GameExit()
	{
		if (isGameOver)
			return;

		hasGameStarted = false;
		isGameOver = true;

		UIManager.instance.InitBurn();

		// Puts both pool cursors back to 0, so the next game looks at hoop 0 on each side first.
		HoopsManager.instance.ResetPool();

		// No hoop exists yet when the player quits within the first 0.2 s.
		if (currentHoop != null)
		{
			currentHoop.transform.DOKill();
			RemoveHoop(currentHoop);
		}

		if (currentBall != null)
		{
			currentBall.StopBurn();
			currentBall.StopSoftBurn();
		}

		DOTween.Sequence().AppendInterval(0.5f).AppendCallback(() =>
		{
			UIManager.instance.GameQuit();
		});
	}

	public override void GameOver()
	{
		if (isGameOver)
			return;

		isGameOver = true;

		hasGameStarted = false;

		// The flags are set before the cleanup, so a CreateHoop still pending from a tween adds no
		// hoop.
		HoopsManager.instance.ResetPool();

		RemoveHoop(currentHoop);

		UIManager.instance.ShowTimeOut(false);
		currentBall.StopBurn();
		currentBall.StopSoftBurn();
		UIManager.instance.Vignette(true);
		UIManager.instance.SetChainPerfect(0);
		ShowResult();
	}

	protected virtual void ShowResult()
	{
		// The best score is saved only when it is beaten, so a tie keeps the old best and the UI
		// is not told.
		if (score > PlayerPrefs.GetInt("best", 0))
		{
			PlayerPrefs.SetInt("best", score);
			UIManager.instance.SetBestScore(score);
		}
		UIManager.instance.GameOver();
	}

	public override void DestroyMode()
	{
		if (currentBall)
		{
			HoopsManager.instance.HoopNetCollider.transform.SetParent(null);
			Destroy(currentBall.gameObject);
		}
		// The mode object is only deactivated, not destroyed, and any hoop is left as it is.
		gameObject.SetActive(false);
	}

	public override void OnScoring(Ball ball, Hoop hoop, bool swish)
	{
		if (isGameOver)
			return;

		// This runs before ScoreBasket, so a hoop burns only if the ball was already alight. The
		// third swish lights the ball but not its own hoop.
		if (currentBall.IsBurning)
		{
			hoop.Burn();
		}

		// The side flips before the new hoop is scheduled, so CreateHoop takes from the other
		// side's pool.
		ChangeDirection();

		DOTween.Sequence().AppendInterval(0.3f).AppendCallback(CreateHoop);

		RemoveHoop(hoop);

		int points = ScoreBasket(swish);

		if (swish)
		{
			hoop.Swish();
			perfectChain++;
		}
		else
		{
			perfectChain = 0;
		}
		UIManager.instance.SetChainPerfect(perfectChain);

		// The best chain is saved only when it is exceeded.
		if (AchievementManager.instance.GetData(AchievementKeys.ChainedPerfect) < perfectChain)
			AchievementManager.instance.SetPersistentData(AchievementKeys.ChainedPerfect, perfectChain);

		SetScore(score + points);

		// Every basket refills the timer, and the drain speeds up 0.1 per basket, capped at 6.5.
		SetTimer(timerStart);

		// Example: after 5 baskets the drain runs at 1.5 times; it reaches 6.5 after about 55
		// baskets.
		timerSpeedMultiplier = Mathf.Clamp(timerSpeedMultiplier + 0.1f, 0f, 6.5f);
		UIManager.instance.ShowTimeOut(false);
	}

	/// <summary>
	/// Worth 2^multiplier: a plain basket is 1, and consecutive swishes give 2, 4, 8, 8 and so on.
	/// The 2nd swish in a row soft-burns the ball, the 3rd and later ones burn it.
	/// </summary>
	protected virtual int ScoreBasket(bool swish)
	{
		int lastMultiplier = multiplier;
		// Example: swishes give multipliers 1, 2, 3, 3, worth 2, 4, 8, 8 points; a basket that
		// touched the rim resets the multiplier to 0 and is worth 1.
		multiplier = swish ? Mathf.Clamp(multiplier + 1, 0, 3) : 0;

		if (multiplier == 3)
		{
			currentBall.StartBurn();
			UIManager.instance.FlashScreen(currentBallParameters.OnFireSwishColor);
			UIManager.instance.ShakeScreen();
		}
		else if (swish)
		{
			if (multiplier == 2)
				currentBall.SoftBurn();
			UIManager.instance.FlashScreen(currentBallParameters.NormalSwishColor);
		}
		else
		{
			currentBall.StopBurn();
			currentBall.StopSoftBurn();
		}

		// A basket made with the timer empty lifts the vignette, unless the ball is now on fire.
		if (multiplier < 3 && timer < Mathf.Epsilon)
		{
			UIManager.instance.Vignette(false);
		}

		int points = (int)Mathf.Pow(2, multiplier);
		if (swish)
		{
			// The last argument is true only for the swish that first brings the multiplier to 3.
			UIManager.instance.ShowPerfect(currentBall.transform.position, multiplier, lastMultiplier == 2 && multiplier == 3);

			DOTween.Sequence().AppendInterval(0.3f).AppendCallback(() =>
			{
				UIManager.instance.ShowScorePlus(new Vector3(0, 4.6f), points);
			});
		}
		else
		{
			UIManager.instance.ShowScorePlus(new Vector3(0, 4.6f), points);
		}
		return points;
	}

	/// <summary>
	/// Time out alone does not end the game; the ball must also touch the ground. The first time a
	/// game offers a continue, the next time ends it. While the offer waits, the ball bounces on.
	/// </summary>
	public override void OnTouchGround(Ball b)
	{
		// While time remains the ball bounces freely; WaitingReward ignores touches while the
		// continue prompt is waiting.
		if (timer > 0 || isGameOver || UIManager.instance.references.WaitingReward)
			return;

		if (hasContinued)
		{
			GameManager.instance.GameOver();
		}
		else
		{
			hasContinued = true;
			UIManager.instance.ShowRewardedVideoPrompt();
		}
	}

	public override void OnAcceptRewardedVideo()
	{
		// The timer is refilled, but hasContinued stays true, so the next ground touch with the
		// timer empty ends the game.
		SetTimer(timerStart);
		UIManager.instance.ShowTimeOut(false);
		UIManager.instance.Vignette(false);
	}

	public override void OnDeclineRewardedVideo()
	{
		GameManager.instance.GameOver();
	}

	private void Update()
	{
		UpdateTimer();

		// A tap counts only while time remains, away from UI, with a ball, in a started game; each
		// one adds a bounce toward the Bounce achievement.
		if (timer > 0 && Input.GetMouseButtonDown(0) && !(GameManager.instance.IsPointerOverUIObject(Input.mousePosition)) && currentBall && hasGameStarted)
		{
			currentBall.AddImpulse(references.impulseForce);

			AchievementManager.instance.IncrementPersistentData(AchievementKeys.Bounce, 1);
		}
	}

	protected void UpdateTimer()
	{
		// The timer stays still until the first point, so the opening shot has no time limit.
		if (hasGameStarted == true && score > 0)
		{
			SetTimer(timer - Time.deltaTime * timerSpeedMultiplier);
		}
	}

	public void SetScore(int s)
	{
		score = s;
		UIManager.instance.SetScore(s);
	}

	protected void SetTimer(float t)
	{
		// Time out is shown only when the timer crosses from above 0 to 0 or below. Example: from
		// 0.05 a step of 0.1 shows it, and the next frame, starting at 0, does not show it again.
		if (t <= 0 && timer > 0)
		{
			UIManager.instance.ShowTimeOut(true);
			UIManager.instance.Vignette(true);
		}

		timer = Mathf.Clamp(t, 0, timerStart);
		UIManager.instance.SetTimer(timer, timerStart);
	}

	protected virtual void CreateHoop()
	{
		if (isGameOver)
			return;

		bool dirIsLeft = direction == DIRECTION_LEFT;
		Hoop hoop = dirIsLeft ? HoopsManager.instance.GetNextLeft() : HoopsManager.instance.GetNextRight();
		hoop.gameObject.SetActive(true);

		hoop.ResetHoop();

		// The hoop starts off screen at x ±8.5, at a random height from 0 to 5, then slides to
		// ±4.5 in 0.5 s.
		hoop.transform.position = new Vector3(dirIsLeft ? -8.5f : 8.5f, Random.Range(0f, 5f), 0);
		hoop.SetHoopCollider(HoopsManager.instance.HoopNetCollider);

		hoop.transform.DOMoveX(dirIsLeft ? -4.5f : 4.5f, 0.5f).SetEase(Ease.OutBack);
		currentHoop = hoop;

		hoop.EnableColliders(true);
	}

	protected virtual void RemoveHoop(Hoop hoop)
	{
		// The side is read from the hoop's position, so a hoop at x below 0 leaves toward -11.
		bool dirIsLeft = hoop.transform.position.x < 0;
		hoop.DisableBorderCollider();

		// The net collider link is cleared after 0.7 s and again when the slide ends. The hoop
		// goes back to the pool 2 s after that, about 3 s after it was scored.
		DOTween.Sequence().AppendInterval(0.7f).AppendCallback(() =>
		{
			hoop.RemoveHoopCollider();
		});

		hoop.transform.DOMoveX(dirIsLeft ? -11 : 11, 0.5f).SetDelay(0.5f).OnComplete(
			() =>
			{
				hoop.EnableColliders(false);
				hoop.RemoveHoopCollider();
				hoop.StopBurn();

				DOTween.Sequence().AppendInterval(2).AppendCallback(() =>
				{
					hoop.IsHoopActive = false;

					hoop.gameObject.SetActive(false);
				});
			});
	}

	public void ChangeDirection()
	{
		SetDirection(direction == DIRECTION_LEFT ? DIRECTION_RIGHT : DIRECTION_LEFT);
	}

	public virtual void SetDirection(int d)
	{
		direction = d;
		references.walls.EnableWalls(direction == DIRECTION_LEFT, direction != DIRECTION_LEFT);

		if (currentBall)
		{
			currentBall.UpdateBallDirection(direction);
		}
	}
}
