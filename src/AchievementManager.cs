/*
 * Keeps one progress counter per key in PlayerPrefs, under "achievement_" plus the key's name, and
 * unlocks skins from those counters. Game modes either set a counter, as with the best perfect
 * chain, or add to it, as with each bounce. Every write rechecks all achievements with that key.
 * It asks InventoryManager to unlock any reached skin that is not yet unlocked.
 */
using UnityEngine;

public class AchievementManager : MonoBehaviour
{
	[System.Serializable]
	public class EditorReferences
	{
		public Achievement[] achievements;
	}

	public static AchievementManager instance;

	[SerializeField]
	public EditorReferences references = new EditorReferences();

	private void Awake()
	{
		instance = this;
	}

	public int GetData(AchievementKeys key)
	{
		// A key that has never been written reads as 0.
		return PlayerPrefs.GetInt("achievement_" + key);
	}

	// An achievement whose data reaches its target unlocks its skin, once.
	public void SetPersistentData(AchievementKeys key, int value)
	{
		PlayerPrefs.SetInt("achievement_" + key, value);

		foreach (Achievement achievement in references.achievements)
		{
			if (achievement.key == key && value >= achievement.target && !InventoryManager.instance.IsSkinUnlocked(achievement.skinId))
				InventoryManager.instance.UnlockSkin(achievement.skinId);
		}
	}

	public void IncrementPersistentData(AchievementKeys key, int amount)
	{
		SetPersistentData(key, GetData(key) + amount);
	}

	public Achievement GetAchievementForSkin(string id)
	{
		return System.Array.Find(references.achievements, a => a.skinId == id);
	}
}
