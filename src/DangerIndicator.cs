/*
 * Shows an off-screen marker that points toward the nearest registered danger. Each frame it
 * removes destroyed entries and picks the nearest one that lies within a distance band from the
 * main camera. It shows the marker only when that danger is far enough outside the view direction.
 * The marker is placed at a fixed angle and distance from the camera, turned toward the danger.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class DangerIndicator : MonoBehaviour
{
	/// <summary>
	/// Found lazily on first access so that DangerObject.Awake can register before this component's
	/// own Start.
	/// </summary>
	public static DangerIndicator instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = FindObjectOfType<DangerIndicator>();
			}
			return _instance;
		}	
	}
	private static DangerIndicator _instance;

	[SerializeField]
	private Renderer renderer;

	[SerializeField]
	private float indicatorDistance = 30f;

	/// <summary>
	/// A danger counts only if it is strictly farther than min and closer than max: with the
	/// defaults, 70 units qualifies while 40 and 120 do not.
	/// </summary>
	[SerializeField]
	private float dangerMinDistance = 50f;
	[SerializeField]
	private float dangerMaxDistance = 100f;
	[SerializeField]
	private float maxAngle = 30f;

	private List<Transform> dangerObjects;
	private Transform currentDangerObject;

	void Start()
	{
		renderer.enabled = false;
		currentDangerObject = null;
	}

	void Update()
	{
		UpdateDangerObject();
		UpdateDangerIndicator();
	}

	/// <summary>
	/// Creates the list on first use and ignores duplicates, so registering twice has no effect.
	/// </summary>
	public void RegisterObject(Transform dangerObject)
	{
		if(dangerObjects == null)
		{
			dangerObjects = new List<Transform>();
		}

		if(!dangerObjects.Contains(dangerObject))
		{
			dangerObjects.Add(dangerObject);
		}
	}

	public void RemoveObject(Transform dangerObject)
	{
		if(dangerObjects == null)
		{
			dangerObjects = new List<Transform>();
		}

		if(dangerObjects.Contains(dangerObject))
		{
			// Clears the current target as well, so the marker is not drawn toward a removed
			// object for the rest of the frame.
			if(dangerObject == currentDangerObject)
			{
				currentDangerObject = null;
			}
			dangerObjects.Remove(dangerObject);
		}
	}

	private void UpdateDangerObject()
	{
		if(dangerObjects == null) return;

		// remove null objects
		dangerObjects.RemoveAll(i => i == null);

		// ignore if there is no danger objects
		if(dangerObjects.Count == 0) return;

		// find the closest danger object
		float minDistance = dangerObjects.Select<Transform, float>(i => Vector3.Distance(Camera.main.transform.position, i.position)).Min();
		// The distance is computed the same way as for the minimum, so the exact equality matches
		// the nearest object.
		Transform closestObject = dangerObjects.Find(i => Vector3.Distance(Camera.main.transform.position, i.position) == minDistance);

		if(closestObject != null && minDistance < dangerMaxDistance && minDistance > dangerMinDistance)
		{
			currentDangerObject = closestObject;
		}
		else 
		{ 
			currentDangerObject = null; 
		}
	}

	private void UpdateDangerIndicator()
	{
		if(currentDangerObject == null)
		{
			if(renderer.enabled)
			{
				renderer.enabled = false;
			}
			return;
		}

		Vector3 dir = (currentDangerObject.position - Camera.main.transform.position);
		// With maxAngle 30 the marker appears only beyond 45°. This keeps it hidden while the
		// danger is near the view, where it could be seen directly.
		if(Vector3.Angle(Camera.main.transform.forward, dir) > maxAngle * 1.5f)
		{
			// Turns the view direction 30° toward the danger, with no change of length. A danger
			// at 90° to the right therefore puts the marker 30° right of center.
			dir = Vector3.RotateTowards(Camera.main.transform.forward, dir, 
				Mathf.Deg2Rad * maxAngle, 0f);
			
			Ray ray = new Ray(Camera.main.transform.position, dir);
			transform.position = ray.GetPoint(indicatorDistance);
			
			// Faces the marker along the camera's view, with its up axis tilted toward the danger
			// direction so it points that way.
			transform.rotation = Quaternion.LookRotation(Camera.main.transform.forward, dir);

			if(!renderer.enabled)
			{
				renderer.enabled = true;
			}
		}
		else
		{
			if(renderer.enabled)
			{
				renderer.enabled = false;
			}
		}
	}
}
