/*
 * Runs the challenges. StartChallenge resets the chosen challenge's points, tells the UI and hands
 * GameManager a fresh copy of that challenge's mode. A completion is saved as 1 under "challenge_"
 * plus its ChallengeId, and completions are counted back over the configured list.
 */
using UnityEngine;

public class ChallengeManager : MonoBehaviour
{
	[System.Serializable]
	public class EditorReferences
	{
		public Challenge[] challenges;
	}

	public static ChallengeManager instance;

	[SerializeField]
	public EditorReferences references = new EditorReferences();

	public Challenge CurrentChallenge;

	private bool isChallengeOver;

	private void Awake()
	{
		instance = this;
	}

	public void StartChallenge(int index)
	{
		CurrentChallenge = references.challenges[index];
		CurrentChallenge.points = 0;
		isChallengeOver = false;

		UIManager.instance.ChallengeStart();
		GameManager.instance.SelectMode(Instantiate(CurrentChallenge.gameMode));
	}

	// Once a challenge: a valid one is saved complete.
	public void ChallengeOver()
	{
		// The flag is cleared only by StartChallenge, so reaching the goal again or a second end
		// call cannot run GameOver twice.
		if (isChallengeOver)
			return;

		isChallengeOver = true;

		if (CurrentChallenge.IsValid())
		{
			PlayerPrefs.SetInt("challenge_" + CurrentChallenge.ChallengeId, 1);
			// Example: with 2 of 3 challenges complete, the home button fills to about 0.67.
			UIManager.instance.references.challengeHomeButton.SetFillAmount((float)GetCompleteChallengeCount() / (float)GetChallengeCount());
		}

		GameManager.instance.GameOver();
	}

	public bool IsChallengeComplete(Challenge challenge)
	{
		return PlayerPrefs.GetInt("challenge_" + challenge.ChallengeId) == 1;
	}

	public int GetCompleteChallengeCount()
	{
		return System.Array.FindAll(references.challenges, IsChallengeComplete).Length;
	}

	public int GetChallengeCount()
	{
		return references.challenges.Length;
	}
}
