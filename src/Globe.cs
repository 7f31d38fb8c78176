/*
 * Converts between coordinate quaternions, longitude/latitude pairs and points on a sphere of
 * radius GLOBE_RADIUS. A coordinate quaternion is the rotation that carries Vector3.back onto the
 * point. Longitude maps to negated yaw and latitude to pitch, in both directions. Placement
 * helpers turn local points into world directions with the globe's rotation and orient objects to
 * face outward. Movement helpers step a coordinate toward a target by a distance in kilometres and
 * report arrival within a small angle. Awake and OnDestroy keep a static instance for other
 * scripts.
 */
using UnityEngine;

public class Globe : MonoBehaviour 
{ 
	public const float GLOBE_RADIUS = 2160.0f;
	public const float REAL_WORLD_GLOBE_RADIUS = 6370.0f;
	/// <summary>
	/// 2160 / 6370 ≈ 0.339 globe units per real kilometre.
	/// </summary>
	public const float SCALE_RATIO = GLOBE_RADIUS/REAL_WORLD_GLOBE_RADIUS;
	public const float RADIANS_PER_KM = 5.323226e-05f;
	/// <summary>
	/// Equals RADIANS_PER_KM converted to degrees (5.323226e-05 × 57.2958 ≈ 0.00305).
	/// </summary>
	public const float DEGREES_PER_KM = 0.0030499839f;

	/// <summary>
	/// LookRotation makes forward point outward. This extra rotation then turns the placed object
	/// so its local up axis points away from the globe centre.
	/// </summary>
	private Quaternion UP_TO_LOOK_AT = Quaternion.Euler(90.0f, 0.0f, 0.0f) * Quaternion.Euler(0.0f, 180.0f, 0.0f);

	private static Globe g_instance = null;
	public static Globe Instance() { return g_instance; }

	void Awake()
	{
		g_instance = this;
	}
	
	void OnDestroy()
	{
		g_instance = null;
	}
	
	public Quaternion GetLongLatFromLocal(Vector3 position)
	{
		// The length of position is ignored. Only its direction from the centre decides the
		// rotation.
		return Quaternion.FromToRotation(Vector3.back, position);
	}
	
	public void SetOnGlobe(Quaternion coords, Transform trans)
	{
		// TransformDirection applies only the globe's rotation, not its position or scale.
		trans.position = transform.TransformDirection(GetLocalPosition(coords));
		trans.rotation = Quaternion.LookRotation(trans.position, transform.up) * UP_TO_LOOK_AT;
	}
	
	public void SetOnGlobe(Vector3 position, Transform trans)
	{
		// Takes a world position as given and only sets the outward-facing orientation.
		trans.position = position;
		trans.rotation = Quaternion.LookRotation(trans.position, transform.up) * UP_TO_LOOK_AT;
	}

	public void SetOnGlobe(float longC, float latC, Transform trans)
	{
		trans.position = transform.TransformDirection(GetLocalPosition(longC, latC));
		trans.rotation = Quaternion.LookRotation(trans.position, transform.up) * UP_TO_LOOK_AT;
	}
	
	public Quaternion GetCoordsQuat(float longC, float latC)
	{
		Vector3 v = GetLocalPosition(longC, latC);
		// Turns long/lat into a local point and then into the FromToRotation form that raycast and
		// drag code also produce.
		return Globe.Instance().GetLongLatFromLocal(v);
	}
	
	public void GetLongLat(Quaternion coords, out float longC, out float latC)
	{
		// eulerAngles are in 0..360, so a latitude of -10 comes back as 350. A yaw of 30 gives a
		// longitude of -30.
		Vector3 euler = coords.eulerAngles;
		longC = -euler.y;
		latC = euler.x;
	}
	
	public Vector3 GetLocalPosition(Quaternion coords)
	{
		// Identity coordinates give (0, 0, -2160), the back pole of the sphere.
		return coords * (Vector3.back * GLOBE_RADIUS);
	}
	
	public Vector3 GetLocalPosition(float longC, float latC)
	{	
		// Negating longitude here undoes the negation in GetLongLat, so the two round-trip.
		Quaternion quat = Quaternion.Euler(latC, -longC, 0);
		return GetLocalPosition(quat);
	}
	
	public Vector3 GetPosition(Quaternion coords)
	{
		return transform.TransformDirection(coords * (Vector3.back * GLOBE_RADIUS));
	}
	
	public Quaternion GetPointCoords(Vector3 pointOnGlobe)
	{
		return Quaternion.FromToRotation(Vector3.back, pointOnGlobe);
	}
	
	public float GetDistance(Quaternion a, Quaternion b)
	{
		float angle = Quaternion.Angle(a, b);	
		// Angle in degrees times radius gives arc length in globe units. For example, 90° gives
		// 1.5708 × 2160 ≈ 3393.
		return angle * Mathf.Deg2Rad * GLOBE_RADIUS;
	}
	
	public bool MoveTowards(ref Quaternion current, Quaternion target, float kilometers, float targetAngle = 0.05f)
	{
		// For example, 100 km allows at most about 0.305° of rotation this call.
		float maxRotationAngle = kilometers * DEGREES_PER_KM;
		
		current = Quaternion.RotateTowards(current, target, maxRotationAngle);
		// Arrival means within targetAngle degrees, 0.05 by default.
		return Quaternion.Angle(current, target) < targetAngle;
	}
	
	public bool MoveTowardsLinear(ref Quaternion current, Quaternion target, float kilometers, float targetAngle = 0.05f)
	{
		// Steps along the straight chord between the two surface points, then converts the result
		// back to coordinates.
		Vector3 nextPosition = GetNextPosition(current, target, kilometers);
		current = GetPointCoords(nextPosition);
		return Quaternion.Angle(current, target) < targetAngle; 
	}
	
	public Vector3 GetNextPosition(Quaternion current, Quaternion target, float kilometers)
	{
		// Remaining angle converted to kilometres. When current equals target this divides by
		// zero, and a positive kilometers becomes infinity, so the clamp below gives 1.
		float distToTarget = Quaternion.Angle(current, target) / DEGREES_PER_KM;
		
		// For example, 50 km with 200 km remaining gives 0.25. Any step longer than the remaining
		// distance clamps to 1 and lands on the target.
		float lerpAmount = Mathf.Clamp01(kilometers / distToTarget);
		
		Vector3 currentPosition = GetLocalPosition(current);
		Vector3 targetPosition = GetLocalPosition(target);
		
		// A lerp between two surface points dips inside the sphere, so the result is normalised
		// and pushed back out. The 1.001 factor puts it at 2162.16. GetPointCoords later ignores
		// that length.
		return Vector3.Lerp(currentPosition, targetPosition, lerpAmount).normalized * GLOBE_RADIUS * 1.001f;
	}
	
	
}
