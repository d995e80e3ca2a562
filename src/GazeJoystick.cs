/*
 * Turns a gaze hit on its BoxCollider into a stick value in [-1,1] per axis; the value holds only
 * on frames with a UseJoystick call, and LateUpdate zeroes it otherwise.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class GazeJoystick : MonoBehaviour {

	public string joystickName;
	
	public Vector2 value { get; private set; }

	BoxCollider boxCollider;

	private bool interaction;

	void Start () {
		boxCollider = GetComponent<BoxCollider>();
		value = new Vector2(0,0);
	}

	void LateUpdate() {
		if(interaction) {
			interaction = false;
		} else {
			value = new Vector2(0,0);
		}
	}

	public Vector2 UseJoystick(Vector3 hitPoint) {
		if(!boxCollider.bounds.Contains(hitPoint))
			return Vector2.zero;

		// Hits farther from the center than the x extent are rejected, so the active area is a
		// circle; with extents (1,1), a hit at offset (0.5,0.5) is 0.71 away and yields (0.5,0.5).
		if(Vector3.Distance(boxCollider.bounds.center, hitPoint) > boxCollider.bounds.extents.x)
			return Vector2.zero;

		interaction = true;

		Vector3 diff = hitPoint - boxCollider.bounds.center;
		value = new Vector2(Mathf.Clamp(diff.x / boxCollider.bounds.extents.x, -1,1), Mathf.Clamp(diff.y / boxCollider.bounds.extents.y, -1,1));

		return value;
	}
}
