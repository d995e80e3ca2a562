/*
 * While active, casts a ray along this object's forward each frame and passes the hit to a
 * GazeButton or GazeJoystick, which other code can then query by name. The button and joystick
 * lists are gathered once in Start, so controls created later are neither found nor toggled by
 * SetState. instance finds the scene's controller on first access.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class GazeController : MonoBehaviour {

	public bool isActive { get; private set; }

	public float distance = 10;

	public bool defaultState;

	public GameObject pointer;
	public LayerMask layerMask;

	private List<GazeButton> buttons;
	private List<GazeJoystick> joysticks;

	private static GazeController _instance;
	public static GazeController instance { 
		get { 
			if(_instance == null)
				_instance = FindObjectOfType<GazeController>();
			return _instance; 
		}
	}

	void Start () {
		GazeButton[] foundButtons = FindObjectsOfType<GazeButton>();
		// FindObjectsOfType skips inactive objects, so controls must be active when Start runs;
		// with none found the list stays null, which the queries check.
		if(foundButtons != null && foundButtons.Length > 0)
			buttons = foundButtons.ToList();

		GazeJoystick[] foundJoysticks = FindObjectsOfType<GazeJoystick>();
		if(foundJoysticks != null && foundJoysticks.Length > 0)
			joysticks = foundJoysticks.ToList();

		SetState(defaultState);
	}

	void Update () {
		GazeRaycast();
	}

	void GazeRaycast() {
		if(!isActive)
			return;

		Ray ray = new Ray(transform.position, transform.forward);
		RaycastHit hit;
		
		if(Physics.Raycast(ray, out hit, distance, layerMask.value))
		{
			// A button wins over a joystick on the same collider; the Press result is not used
			// here because GetButton reads pressed later.
			GazeButton button = hit.collider.transform.GetComponent<GazeButton>();
			if(button != null) {
				button.Press();

				return;
			}

			GazeJoystick joystick = hit.collider.transform.GetComponent<GazeJoystick>();
			if(joystick != null) {
				joystick.UseJoystick(hit.point);

				return;
			}
		}
	}

	public bool GetButton(string button) {
		if(buttons == null || buttons.Count == 0 || !isActive)
			return false;

		// Find returns the first match, so a duplicate name hides later buttons.
		GazeButton foundButton = buttons.Find(i => i.buttonName == button);
		if(foundButton == null)
			return false;

		return foundButton.pressed;
	}

	public Vector2 GetJoystick(string joystick) {
		if(joysticks == null || joysticks.Count == 0 || !isActive)
			return Vector2.zero;

		GazeJoystick foundJoystick = joysticks.Find(i => i.joystickName == joystick);
		if(foundJoystick == null)
			return Vector2.zero;

		return foundJoystick.value;
	}

	/// <summary>
	/// Disabling also deactivates the controls' GameObjects, which stops their LateUpdate resets
	/// until re-enabled.
	/// </summary>
	public void SetState(bool enable) {
		isActive = enable;

		if(pointer != null)
			pointer.SetActive(isActive);

		if(buttons != null && buttons.Count > 0) {
			foreach(GazeButton button in buttons) {
				button.gameObject.SetActive(isActive);
			}
		}

		if(joysticks != null && joysticks.Count > 0) {
			foreach(GazeJoystick joystick in joysticks) {
				joystick.gameObject.SetActive(isActive);
			}
		}
	}

	public Vector3 GetGazeDirection() {
		return transform.forward;
	}
}
