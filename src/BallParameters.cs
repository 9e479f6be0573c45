using UnityEngine;

public class BallParameters : ScriptableObject
{
	public string Id;
	public Ball Prefab;
	public Sprite homeSprite;
	public Color NormalSwishColor;
	public Color OnFireSwishColor;

	// Phrase names: one for each of the first three multipliers, then at least one more.
	public string[] PerfectStrings;
}
