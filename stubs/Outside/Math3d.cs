// Plain stand-in for the Math3d geometry helper: line/plane intersection and signed point/plane distance.
using UnityEngine;

public static class Math3d {
	// Where the line through linePoint along lineVec meets the plane; false (and zero) when they are parallel.
	public static bool LinePlaneIntersection(out Vector3 intersection, Vector3 linePoint, Vector3 lineVec, Vector3 planeNormal, Vector3 planePoint) {
		float along = Vector3.Dot(lineVec, planeNormal);
		if (along == 0f) {
			intersection = Vector3.zero;
			return false;
		}
		float t = Vector3.Dot(planePoint - linePoint, planeNormal) / along;
		intersection = linePoint + lineVec * t;
		return true;
	}

	// Distance of point from the plane, positive on the side planeNormal points to.
	public static float SignedDistancePlanePoint(Vector3 planeNormal, Vector3 planePoint, Vector3 point) {
		return Vector3.Dot(planeNormal.normalized, point - planePoint);
	}
}
