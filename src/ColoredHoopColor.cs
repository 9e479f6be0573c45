/// <summary>
/// Four hoop colours, numbered 0 to 3 in the order listed.
/// </summary>
public enum ColoredHoopColor
{
	Red,
	Blue,
	Green,
	Yellow
}
