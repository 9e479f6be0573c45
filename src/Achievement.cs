using UnityEngine;
using Lean.Localization;

public class Achievement : ScriptableObject
{
	public AchievementKeys key;
	public int target;
	public string skinId;

	// A phrase name; its text holds {0} for the target.
	public string description;

	public string GetDescription()
	{
		return string.Format(LeanLocalization.GetTranslationText(description), target);
	}
}
