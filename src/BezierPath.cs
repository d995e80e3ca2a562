using UnityEngine;
using System.Collections.Generic;

public class BezierPath : MonoBehaviour
{
	//The control points of the path in local space: p0 c0 c1 p1 c2 c3 p2 ...
	//Each cubic segment shares its end points with the segments beside it
	public List<Vector3> points;

	//The number of samples per segment used to measure the length of the curve
	public int lengthResolution = 100;

	//Returns the world position at t from 0 to 1 over the whole path, the segments share t evenly
	public Vector3 GetPositionAtPercentage (float t)
	{
		int segments = (points.Count - 1) / 3;
		if (segments < 1)
			return transform.position;

		float segmentT = Mathf.Clamp(t, 0f, 1f) * segments;
		int segment = segmentT < segments ? (int)segmentT : segments - 1;
		float u = segmentT - segment;
		float v = 1f - u;

		Vector3 p0 = points[segment * 3], c0 = points[segment * 3 + 1], c1 = points[segment * 3 + 2], p1 = points[segment * 3 + 3];
		Vector3 local = p0 * (v * v * v) + c0 * (3f * v * v * u) + c1 * (3f * v * u * u) + p1 * (u * u * u);

		return transform.position + transform.rotation * local;
	}

	//Returns the world position that far along the curve, measured along its length
	public Vector3 GetPositionByDistance (float distance)
	{
		int steps = (points.Count - 1) / 3 * lengthResolution;
		Vector3 last = GetPositionAtPercentage(0f);
		float travelled = 0f;

		for (int i = 1; i <= steps && distance > 0f; i++)
		{
			Vector3 next = GetPositionAtPercentage((float)i / steps);
			float step = Vector3.Distance(last, next);

			//The distance ends within this step so interpolate the curve parameter inside it
			if (travelled + step > distance)
				return GetPositionAtPercentage((i - 1 + (distance - travelled) / step) / steps);

			travelled += step;
			last = next;
		}

		//At or past the end the last point is returned exactly
		return distance > 0f ? GetPositionAtPercentage(1f) : last;
	}
}
