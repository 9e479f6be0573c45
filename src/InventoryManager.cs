/*
 * Tracks which ball skins are unlocked and which one is in use. An unlock is a PlayerPrefs flag,
 * "skin_" plus the id, set to 1. The chosen skin is saved under selectedSkin and loaded into
 * CurrentBallParameters, falling back to the first ball's id. Awake loads the skin at once and
 * updates UIManager's home ball, so UIManager.instance must already exist.
 */
using UnityEngine;

public class InventoryManager : MonoBehaviour
{
	[System.Serializable]
	public class EditorReferences
	{
		public BallParameters[] ballParameters;
	}

	public static InventoryManager instance;

	[SerializeField]
	public EditorReferences references = new EditorReferences();

	public BallParameters CurrentBallParameters { get; private set; }

	public int UnlockedSkinCount
	{
		// The count includes the first ball, which is always unlocked.
		get { return System.Array.FindAll(references.ballParameters, b => IsSkinUnlocked(b.Id)).Length; }
	}

	private void Awake()
	{
		instance = this;
		LoadSelectedSkin();
	}

	private BallParameters GetBallParameters(string id)
	{
		return System.Array.Find(references.ballParameters, b => b.Id == id);
	}

	// The first ball is always unlocked.
	public bool IsSkinUnlocked(string id)
	{
		return id == references.ballParameters[0].Id || PlayerPrefs.GetInt("skin_" + id) == 1;
	}

	public void UnlockSkin(string id)
	{
		PlayerPrefs.SetInt("skin_" + id, 1);
		UIManager.instance.UnlockSkin(id);
	}

	public void SelectSkin(string id)
	{
		PlayerPrefs.SetString("selectedSkin", id);
		LoadSelectedSkin();
	}

	// For one game: not saved.
	public void SelectTemporarySkin(string id)
	{
		CurrentBallParameters = GetBallParameters(id);
	}

	public void LoadSelectedSkin()
	{
		// If the saved id is no longer in the list, Find returns null, so CurrentBallParameters
		// becomes null.
		CurrentBallParameters = GetBallParameters(PlayerPrefs.GetString("selectedSkin", references.ballParameters[0].Id));
		UIManager.instance.UpdateHomeBall();
	}

	public Sprite GetSpriteFromSkinId(string id)
	{
		BallParameters ball = GetBallParameters(id);
		return ball != null ? ball.homeSprite : null;
	}
}
