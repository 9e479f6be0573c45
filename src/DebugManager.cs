using UnityEngine;

public class DebugManager : MonoBehaviour
{
	public static DebugManager instance;

	// In test mode a continue is granted without showing the rewarded video.
	public bool TestModeEnabled;

	private void Awake()
	{
		instance = this;
	}
}
