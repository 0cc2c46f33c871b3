using UnityEngine;

public class CalculateAngle : ObjectBase {
	/// <summary>
	/// Angle of the line from from to to, measured in the XY plane, in degrees within -90..90.
	/// Equal x values divide by zero, giving ±90 or NaN.
	/// </summary>
	public static float GetAngle(Vector3 from, Vector3 to)
	{
		Vector3 v = Vector3.zero;
		v.x = to.x;
		v.y = from.y;
		float h = to.y - v.y;
		float b = v.x - from.x;
		float a = h / b;
		return RadToDegree (Mathf.Atan(a));
	}
	
	public static float RadToDegree(float radians)
	{
		// Radians to degrees, e.g. 1.5708 gives about 90.
		return radians*180/Mathf.PI;
	} 
}
