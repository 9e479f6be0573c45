/*
 * ColoredHoop only adds a colour id to a hoop. ColoredHoopsMode runs one round. InitMode resets
 * the score, timer, chain and ball choice, and GameStart then spawns the ball and, after 0.2 s,
 * the first hoop. Each score flips the side, removes the scored hoop and schedules the next one.
 * It also updates the swish chain and multiplier, adds 2^multiplier points, and refills a
 * countdown that drains a little faster after every score. Update drains the timer and turns taps
 * into ball impulses. GameOver and GameExit each run only once per round, because both check and
 * set isGameOver.
 */
using UnityEngine;
using DG.Tweening;
using Random = UnityEngine.Random;
using HyperCasual.Gameplay;

public class ColoredHoop : Hoop
{
	public ColoredHoopColor colorId;
}

public class ColoredHoopsMode : GameMode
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
	/// ChangeDirection toggles between only these two values, and SetDirection passes the chosen
	/// one on to the walls and the ball.
	/// </summary>
	public static int DIRECTION_LEFT = -1;
	public static int DIRECTION_RIGHT = 1;

	[SerializeField]
	public EditorReferences references = new EditorReferences();

	protected Ball currentBall;
	protected Hoop currentHoop;

	protected int score;

	/// <summary>
	/// The timer counts down from timerStart, draining at timerSpeedMultiplier units per second
	/// once the score is above zero.
	/// </summary>
	protected float timerStart = 10f;
	protected float timerSpeedMultiplier = 1f;
	protected float timer = 10f;
	
	
    /// <summary>
    /// The multiplier stays between 0 and 3, and a score is worth 2^multiplier points, so 1, 2, 4
    /// or 8.
    /// </summary>
    protected int multiplier = 0;
    protected int perfectChain = 0;

    protected int direction = DIRECTION_LEFT;

	protected bool hasGameStarted;
	protected bool isGameOver;
	
    private BallParameters currentBallParameters;

	public override void InitMode()
	{
		
		// The net collider may still be a child of the previous ball, so it is detached first, or
		// destroying that ball would destroy the collider with it.
		HoopsManager.instance.HoopNetCollider.transform.SetParent(null);

		if (currentBall != null)
		{
			Destroy(currentBall.gameObject);
			currentBall = null;
		}
		
		perfectChain = 0;
        UIManager.instance.SetChainPerfect(perfectChain);

        // A negative challenge time means the round is untimed. Draining stops, the bar is hidden,
        // and timerStart becomes int.MaxValue so that SetTimer's clamp never limits the timer.
        if (ChallengeManager.instance.CurrentChallenge.Time < 0)
        {
            timerSpeedMultiplier = 0;
            UIManager.instance.references.timerBarContainer.gameObject.SetActive(false);
            timerStart = int.MaxValue;
        }
        else
        {
            timerStart = ChallengeManager.instance.CurrentChallenge.Time;
        }

        // This must come after timerStart is set, because SetTimer clamps to timerStart.
        SetTimer(timerStart);
		
		SetScore(0);

		// The ball has just been destroyed, so only the walls change here. GameStart calls
		// SetDirection again once the new ball exists.
		SetDirection(DIRECTION_RIGHT);

		isGameOver = false;
		hasGameStarted = false;

        if (ChallengeManager.instance.CurrentChallenge.challengeSpecialBall != null)
        {
            currentBallParameters = ChallengeManager.instance.CurrentChallenge.challengeSpecialBall;
        }
        else
        {
            currentBallParameters = InventoryManager.instance.CurrentBallParameters;
        }
	}

	public override void GameStart()
	{
		if (hasGameStarted)
			return;

		hasGameStarted = true;

		UIManager.instance.GameStart();

        currentBall = Instantiate<Ball>(currentBallParameters.Prefab, references.ballStartPosition.position, references.ballStartPosition.rotation);
        
        SetDirection(DIRECTION_RIGHT);
		
		// The net collider rides along at the ball's origin for the whole round.
		HoopsManager.instance.HoopNetCollider.transform.SetParent(currentBall.transform);
		HoopsManager.instance.HoopNetCollider.transform.localPosition = Vector3.zero;

		// The hoop appears only after this delay, so currentHoop can still be null if the round
		// ends first.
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
		
		DOTween.Sequence().AppendInterval(0.5f).AppendCallback(()=>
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

		HoopsManager.instance.ResetPool();
		
		RemoveHoop(currentHoop);

        UIManager.instance.ShowTimeOut(false);
		currentBall.StopBurn();
		currentBall.StopSoftBurn();
        UIManager.instance.Vignette(true);
        UIManager.instance.SetChainPerfect(0);
		UIManager.instance.ChallengeEnd(ChallengeManager.instance.CurrentChallenge.IsValid());
	}

    public override void DestroyMode()
    {
        // Brings back the timer bar that InitMode hid for an untimed challenge.
        if (ChallengeManager.instance.CurrentChallenge.Time < 0)
        {
            UIManager.instance.references.timerBarContainer.gameObject.SetActive(true);
        }

        if (currentBall)
        {
			// The net collider is detached before the ball is destroyed, for the same reason as in
			// InitMode.
			HoopsManager.instance.HoopNetCollider.transform.SetParent(null);
			Destroy(currentBall.gameObject);
		}
		Destroy(gameObject);
    }

	public override void OnScoring(Ball ball, Hoop hoop, bool swish)
	{
		if (isGameOver)
			return;

        // The check reads the burn state from the previous hit, before this swish updates it
        // below.
        if (currentBall.IsBurning)
        {
			hoop.Burn();
        }

        // The side is flipped before the delayed CreateHoop runs, so the next hoop appears on the
        // opposite side from the one just scored.
        ChangeDirection();

		DOTween.Sequence().AppendInterval(0.3f).AppendCallback(CreateHoop);

		RemoveHoop(hoop);
		if (swish)
		{
			hoop.Swish();
            // newMult previews the value the multiplier will reach at the update below. For
            // example, multiplier 1 gives 2, which starts a soft burn. Multiplier 2 or 3 gives 3,
            // which starts a full burn, the on-fire flash and a screen shake.
            float newMult = Mathf.Clamp(multiplier + 1, 0, 3);

            if (newMult == 3)
            {
                currentBall.StartBurn();
            }

            if (newMult == 2)
            {
				currentBall.SoftBurn();
			}
            if (newMult == 3)
            {
                UIManager.instance.FlashScreen(currentBallParameters.OnFireSwishColor);
                UIManager.instance.ShakeScreen();
            }
            else
            {
                UIManager.instance.FlashScreen(currentBallParameters.NormalSwishColor);
            }
			perfectChain++;
		}
		else
		{
			// A scored shot without a swish drops the chain and the multiplier to zero and puts
			// out both kinds of burn.
			perfectChain = 0;
            multiplier = 0;
			currentBall.StopBurn();
			currentBall.StopSoftBurn();
		}
        UIManager.instance.SetChainPerfect(perfectChain);

		// The stored record is only ever raised.
		if (AchievementManager.instance.GetData(AchievementKeys.ChainedPerfect) < perfectChain)
			AchievementManager.instance.SetPersistentData(AchievementKeys.ChainedPerfect, perfectChain);

        // The multiplier has not been incremented yet, so a swish passes this check only when the
        // old multiplier was 0 or 1, and a miss always passes. With the timer at zero, the check
        // clears the vignette that SetTimer turned on.
        if (Mathf.Clamp(multiplier + 1, 0, 3) < 3 && timer < Mathf.Epsilon)
        {
            UIManager.instance.Vignette(false);
        }

        if (swish)
        {
            int lastMultiplier = multiplier;
            multiplier = Mathf.Clamp(multiplier + 1, 0, 3);

            // The last flag is true only on the swish where the multiplier first reaches 3.
            UIManager.instance.ShowPerfect( currentBall.transform.position, multiplier, lastMultiplier == 2 && multiplier == 3);
            
            DOTween.Sequence().AppendInterval(0.3f).AppendCallback( () =>
            {
                UIManager.instance.ShowScorePlus(new Vector3(0, 4.6f), (int)Mathf.Pow(2, multiplier));
            });

        }
        else
        {
            UIManager.instance.ShowScorePlus(new Vector3(0, 4.6f), (int)Mathf.Pow(2, multiplier));
        }

		// Points use the updated multiplier. A third swish in a row takes the multiplier from 2 to
		// 3 and adds 8.
		SetScore(score + (int) Mathf.Pow(2, multiplier));
		
		SetTimer(timerStart);
		
		// Each score adds 0.1 to the drain rate, up to 6.5. Starting from 1.0, ten scores give a
		// rate of 2.0.
		timerSpeedMultiplier = Mathf.Clamp(timerSpeedMultiplier + 0.1f, 0f, 6.5f);
        UIManager.instance.ShowTimeOut(false);

        ChallengeManager.instance.CurrentChallenge.AddPoints((int)Mathf.Pow(2, multiplier));
	}

	public override void OnTouchGround(Ball b)
	{
		// Touching the ground ends the challenge only after the timer has run out. Earlier touches
		// do nothing.
		if (timer <= 0)
		{
			ChallengeManager.instance.ChallengeOver();
		}
	}

	private void Update()
	{
		UpdateTimer();

		// A tap counts only while time remains, the pointer is not over UI, a ball exists and the
		// round has started.
		if (timer > 0 && Input.GetMouseButtonDown(0) && !(GameManager.instance.IsPointerOverUIObject(Input.mousePosition)) && currentBall && hasGameStarted)
		{
			currentBall.AddImpulse(references.impulseForce);
			
			AchievementManager.instance.IncrementPersistentData(AchievementKeys.Bounce, 1);
		}
	}

	protected void UpdateTimer()
	{
		// The countdown does not start until the first point is scored.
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
		// The time-out UI fires once, on the step from positive time to zero, and not on every
		// frame while the timer sits at zero.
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
		if ( isGameOver )
			return;
		
		bool dirIsLeft = direction == DIRECTION_LEFT;
		Hoop hoop = dirIsLeft ? HoopsManager.instance.GetNextLeft() : HoopsManager.instance.GetNextRight();
		hoop.gameObject.SetActive(true);

		hoop.ResetHoop();

		// The hoop enters from off-screen at x ±8.5 and settles at ±4.5 within 0.5 s.
		hoop.transform.position = new Vector3(dirIsLeft ? -8.5f : 8.5f, Random.Range(0f, 5f), 0);
		hoop.SetHoopCollider(HoopsManager.instance.HoopNetCollider);

		hoop.transform.DOMoveX(dirIsLeft ? -4.5f : 4.5f, 0.5f).SetEase(Ease.OutBack);
		currentHoop = hoop;

		hoop.EnableColliders(true);
	}

	protected void RemoveHoop(Hoop hoop)
	{
		// The side is judged from the sign of the hoop's current x, and the hoop slides out to
		// ±11.
		bool dirIsLeft = hoop.transform.position.x < 0;
		hoop.DisableBorderCollider();

		// The net collider is detached at 0.7 s, which is 0.2 s into the slide-out that starts
		// after its 0.5 s delay. It is removed again once the slide finishes.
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
                
				// The hoop is deactivated 2 s after the slide ends, about 3 s after removal began.
				DOTween.Sequence().AppendInterval(2).AppendCallback(() =>
				{
					hoop.IsHoopActive = false;
					
					hoop.gameObject.SetActive(false);
				});
			});
	}

	public void ChangeDirection()
	{
		if (direction == DIRECTION_LEFT)
		{
			SetDirection(DIRECTION_RIGHT);
		}
		else
		{
			SetDirection(DIRECTION_LEFT);
		}
	}

	public virtual void SetDirection(int d)
	{
		direction = d;
		// The two wall flags swap with the direction.
		if (direction == DIRECTION_LEFT)
		{
			references.walls.EnableWalls(true, false);
		}
		else
		{
			references.walls.EnableWalls(false, true);
		}

		// The ball is null before GameStart, so only the walls are updated then.
		if (currentBall)
		{
			currentBall.UpdateBallDirection(direction);
		}
	}
}
