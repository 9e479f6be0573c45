/*
 * Turns an angle in degrees into a unit direction vector; for example, 90 gives (0, 1).
 */
using UnityEngine;

public static class Maths
{
	public static Vector2 FloatToVector2(float degrees)
	{
		double radians = degrees * System.Math.PI / 180;
		return new Vector2((float)System.Math.Cos(radians), (float)System.Math.Sin(radians));
	}
}
