/*
 * Builds the challenge list by cloning a hidden Text template once per configured challenge and
 * placing each clone beside it. Cells are coloured green when their completion is saved.
 * InitChallengeUI must run once before RefreshUI, which pairs cells with challenges by index. The
 * button callbacks start a challenge by index or, through the retry pop-up, restart the current
 * one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Lean.Localization;

// The challenges panel.
public class ChallengeUI : MonoBehaviour
{
	[System.Serializable]
	public class EditorReferences
	{
		public Text cellPrefab;
		public GameObject retryPopUp;
		public Color completeColor = new Color(0.3f, 1f, 0.3f, 1f);
	}

	[SerializeField]
	public EditorReferences references = new EditorReferences();

	private List<Text> cells = new List<Text>();

	public void InitChallengeUI()
	{
		foreach (Challenge challenge in ChallengeManager.instance.references.challenges)
		{
			// Each clone gets the template's parent, so it joins the same list.
			Text cell = Instantiate(references.cellPrefab, Vector3.zero, Quaternion.identity, references.cellPrefab.transform.parent);
			cell.text = LeanLocalization.GetTranslationText(challenge.description);
			cell.gameObject.SetActive(true);
			cells.Add(cell);
		}
	}

	public void RefreshUI()
	{
		Challenge[] challenges = ChallengeManager.instance.references.challenges;
		for (int i = 0; i < cells.Count; i++)
			cells[i].color = ChallengeManager.instance.IsChallengeComplete(challenges[i]) ? references.completeColor : Color.white;
	}

	public void CALLBACK_BUTTON_StartChallenge(int index)
	{
		ChallengeManager.instance.StartChallenge(index);
	}

	public void ShowPopUpRetry()
	{
		references.retryPopUp.SetActive(true);
	}

	public void CALLBACK_BUTTON_Retry()
	{
		references.retryPopUp.SetActive(false);
		// The current challenge is found by reference in the list, so its original index is
		// reused.
		ChallengeManager.instance.StartChallenge(System.Array.IndexOf(ChallengeManager.instance.references.challenges, ChallengeManager.instance.CurrentChallenge));
	}

	public void CALLBACK_BUTTON_HideRetry()
	{
		references.retryPopUp.SetActive(false);
	}
}
