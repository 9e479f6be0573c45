using HyperCasual.Gameplay;

[System.Serializable]
public class Challenge
{
	public string ChallengeId;

	// In seconds; negative: untimed, so only the goal ends it.
	public float Time;
	public BallParameters challengeSpecialBall;
	public GameMode gameMode;
	public int goal;

	// A phrase name.
	public string description;

	public int points;

	public void AddPoints(int p)
	{
		points += p;
		if (IsValid())
			ChallengeManager.instance.ChallengeOver();
	}

	public bool IsValid()
	{
		return points >= goal;
	}
}
