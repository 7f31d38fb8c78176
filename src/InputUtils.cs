using UnityEngine;

/// <summary>
/// Turns screen positions into points on a horizontal plane, seen through the main camera.
/// </summary>
public static class InputUtils
{
	public static Vector3 GetMousePositionOnXZPlane()
	{
		return GetScreenPositionOnXZPlane(Input.mousePosition, 0.0f);
	}

	/// <summary>
	/// Where the camera ray through the screen point meets the plane at height y. A ray parallel to
	/// the plane gives the camera's position dropped to that height.
	/// </summary>
	public static Vector3 GetScreenPositionOnXZPlane(Vector3 screenPosition, float y)
	{
		Ray ray = Camera.main.ScreenPointToRay(screenPosition);
		Vector3 origin = ray.origin;
		Vector3 direction = ray.direction;
		if (Mathf.Abs(direction.y) < 1e-6f)
		{
			return new Vector3(origin.x, y, origin.z);
		}
		return origin + direction * ((y - origin.y) / direction.y);
	}
}
