/*
 * Keeps the controller model at a point fixed under the main camera's parent, swung around the
 * camera by its yaw, and applies the orientation from ControllerHandler. It then draws a laser
 * from the pointer to the first hit within 15 units, or to 10 units ahead if nothing is hit.
 */
using UnityEngine;

public class GearVrController : MonoBehaviour {
	
	[SerializeField] private Transform pointer;
	[SerializeField] private LineRenderer laser;

	Vector3 hookPos;
	Transform hook;

	void Awake() {
		GameObject go = new GameObject();
		go.transform.position = transform.position;
		go.transform.parent = Camera.main.transform.parent;
		hook = go.transform;

		hookPos = hook.localPosition;
	}

	void Update () {
		transform.localRotation = ControllerHandler.instance.orientation;
	}

	void LateUpdate() {
		// Resetting the hook to its starting local position each frame keeps RotateAround from
		// adding up rotation.
		hook.localPosition = hookPos;
		hook.RotateAround(Camera.main.transform.position,
		                  Vector3.up, 
		                  Camera.main.transform.localRotation.eulerAngles.y);
		transform.position = hook.position;

		Ray ray = new Ray(pointer.position, pointer.forward);
		Vector3 point = ray.GetPoint(10);
		RaycastHit hit;
		if(Physics.Raycast(ray, out hit, 15)) {
			point = hit.point;
		}

		laser.SetPosition(0, pointer.position);
		laser.SetPosition(1, point);
	}
}
