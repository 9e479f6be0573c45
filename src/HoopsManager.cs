/*
 * Keeps two hoop pools, one for each side, each with its own cursor that runs round it.
 */
using UnityEngine;

public class HoopsManager : MonoBehaviour
{
	[System.Serializable]
	public class EditorReferences
	{
		public Hoop[] leftHoops;
		public Hoop[] rightHoops;
	}

	public static HoopsManager instance;

	public GameObject HoopNetCollider;

	[SerializeField]
	public EditorReferences references = new EditorReferences();

	private int nextLeft;
	private int nextRight;

	private void Awake()
	{
		instance = this;
	}

	public Hoop GetNextLeft()
	{
		return GetNext(references.leftHoops, ref nextLeft);
	}

	public Hoop GetNextRight()
	{
		return GetNext(references.rightHoops, ref nextRight);
	}

	// The next hoop round the pool, passing over any still in use.
	private Hoop GetNext(Hoop[] pool, ref int next)
	{
		Hoop hoop = pool[next];
		// Tries at most one full turn and moves the cursor past each hoop it checks. Example: with
		// 3 hoops, cursor 1 and hoop 1 busy, it returns hoop 2 and leaves the cursor at 0. If
		// every hoop is busy, it returns the last one checked.
		for (int i = 0; i < pool.Length; i++)
		{
			hoop = pool[next];
			next = (next + 1) % pool.Length;
			if (!hoop.IsHoopActive)
				break;
		}
		return hoop;
	}

	public void ResetPool()
	{
		nextLeft = 0;
		nextRight = 0;
	}
}
