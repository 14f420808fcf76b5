using UnityEngine;

public static class UtilMath
{
	public static float GetDistance2D(Vector2 from, Vector2 to)
	{
		float dx = to.x - from.x;
		float dy = to.y - from.y;
		return (float)System.Math.Sqrt(dx * dx + dy * dy);
	}

	/// <summary>
	/// Direction from from to to in degrees, -180 to 180: 0 is right, 90 up, -90 down (screen y
	/// grows upward).
	/// </summary>
	public static float GetAngleToDeg(Vector2 from, Vector2 to)
	{
		return (float)(System.Math.Atan2(to.y - from.y, to.x - from.x) * 180.0 / System.Math.PI);
	}
}
