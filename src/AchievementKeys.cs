/// <summary>
/// Names the saved progress counters that achievements are measured against.
/// </summary>
public enum AchievementKeys
{
	ChainedPerfect,
	Bounce
}
