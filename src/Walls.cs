using UnityEngine;

public class Walls : MonoBehaviour
{
	[System.Serializable]
	public class EditorReferences
	{
		public GameObject leftWall;
		public GameObject rightWall;
	}

	[SerializeField]
	public EditorReferences references = new EditorReferences();

	/// <summary>
	/// Each side is set alone: true, false leaves only the left wall.
	/// </summary>
	public void EnableWalls(bool left, bool right)
	{
		references.leftWall.SetActive(left);
		references.rightWall.SetActive(right);
	}
}
