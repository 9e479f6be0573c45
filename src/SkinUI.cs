using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// The skins panel.
public class SkinUI : MonoBehaviour
{
	[System.Serializable]
	public class EditorReferences
	{
		public Image cellPrefab;
		public GameObject unlockCondition;
		public Text unlockConditionText;
		public Color lockedColor = new Color(0.2f, 0.2f, 0.2f, 1f);
		public Color unselectedColor = new Color(1f, 1f, 1f, 0.5f);
	}

	[SerializeField]
	public EditorReferences references = new EditorReferences();

	private List<Image> cells = new List<Image>();

	private string shownConditionSkinId;

	public void InitSkinUI()
	{
		foreach (BallParameters ball in InventoryManager.instance.references.ballParameters)
		{
			// Cloned beside the hidden prefab in ball order, so cell i stands for ball i.
			Image cell = Instantiate(references.cellPrefab, Vector3.zero, Quaternion.identity, references.cellPrefab.transform.parent);
			cell.sprite = ball.homeSprite;
			cell.gameObject.SetActive(true);
			cells.Add(cell);
		}
	}

	public void RefreshUI()
	{
		BallParameters[] balls = InventoryManager.instance.references.ballParameters;
		for (int i = 0; i < cells.Count; i++)
		{
			// A locked ball is dark, the selected ball white, and other unlocked balls half
			// transparent.
			if (!InventoryManager.instance.IsSkinUnlocked(balls[i].Id))
				cells[i].color = references.lockedColor;
			else
				cells[i].color = balls[i] == InventoryManager.instance.CurrentBallParameters ? Color.white : references.unselectedColor;
		}
	}

	// An unlocked ball is selected; a locked one shows how to unlock it, with a try button.
	public void CALLBACK_BUTTON_SelectSkin(int index)
	{
		string id = InventoryManager.instance.references.ballParameters[index].Id;
		if (InventoryManager.instance.IsSkinUnlocked(id))
		{
			InventoryManager.instance.SelectSkin(id);
			HideSkinUnlockCondition();
			RefreshUI();
		}
		else
		{
			// Kept after the condition is hidden; TrySkin uses the last locked ball shown.
			shownConditionSkinId = id;
			// Every lockable ball needs an achievement for it, else GetAchievementForSkin gives
			// null.
			references.unlockConditionText.text = AchievementManager.instance.GetAchievementForSkin(id).GetDescription();
			references.unlockCondition.SetActive(true);
		}
	}

	public void CALLBACK_BUTTON_TrySkin()
	{
		// Null until a locked ball has been shown.
		UIManager.instance.RentSkin(shownConditionSkinId);
	}

	public void HideSkinUnlockCondition()
	{
		references.unlockCondition.SetActive(false);
	}
}
