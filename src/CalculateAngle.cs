using UnityEngine;

public class CalculateAngle : ObjectBase {
	/// <summary>
	/// Angle of the line from form to to, measured in the XY plane, in degrees within -90..90.
	/// Equal x values divide by zero, giving ±90 or NaN.
	/// </summary>
	public static float GetAngle(Vector3 form, Vector3 to)
	{
		Vector3 v = Vector3.zero;
		v.x = to.x;
		v.y = form.y;
		float h = to.y - v.y;
		float b = v.x - form.x;
		float a = h / b;
		return RadToDegree (Mathf.Atan(a));
	}
	
	public static float RadToDegree(float radius)
	{
		// Radians to degrees, e.g. 1.5708 gives about 90.
		return radius*180/3.1415927f;
	} 
}
