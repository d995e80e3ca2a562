/*
 * Turns mouse movement while Fire1 is held into a virtual joystick in [-1,1], and reports whether
 * a tracked GearVR remote or the touchpad is current. Movement during the first inputStab seconds
 * of a hold is ignored. After that, movement adds up scaled by sensitivity, and joystickInput
 * eases toward the total at controlSpeed.
 */
using UnityEngine;

public class TouchController : MonoBehaviour {

	public Vector2 joystickInput { get; private set; }
	public GearVrControllerType currentController { get; private set; }

	public float sensitivity = 0.2f;
	public float inputStab = 0.2f;
	public float controlSpeed = 3;

	float stabTimer;

	Vector2 desiredInput;

	static TouchController _instance;
	public static TouchController instance { 
		get { 
			if(_instance == null)
				_instance = FindObjectOfType<TouchController>();
			return _instance; 
		}
	}

	void Start () {
		currentController = GearVrControllerType.Touch;
	}

	void Update () {
		UpdateJoystickInput();
		UpdateControllerType();
	}

	void UpdateJoystickInput() {
		if(Input.GetButton("Fire1")) {
			// The delay keeps the first finger contact from moving the stick; with inputStab 0.2,
			// drift in the first 0.2 s of a hold is ignored.
			if(stabTimer > inputStab) {
				Vector2 XY = new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"));
				desiredInput = new Vector2(desiredInput.x + XY.x*sensitivity, desiredInput.y + XY.y*sensitivity);
				desiredInput.x = Mathf.Clamp(desiredInput.x, -1, 1);
				desiredInput.y = Mathf.Clamp(desiredInput.y, -1, 1);
			}

			stabTimer += Time.deltaTime;
		} else {
			stabTimer = 0;
			// Releasing resets the target, so joystickInput eases back to zero instead of
			// snapping.
			desiredInput = new Vector2(0,0);
		}

		joystickInput = Vector2.Lerp(joystickInput, desiredInput, Time.deltaTime * controlSpeed);
	}

	public bool GetTap() {
		return Input.GetButtonUp("Fire1");
	}

	public bool GetTouch() {
		return Input.GetButton("Fire1");
	}

	void UpdateControllerType() {
		if(OVRInput.IsControllerConnected(OVRInput.Controller.LTrackedRemote) || OVRInput.IsControllerConnected(OVRInput.Controller.RTrackedRemote)) {
			if(currentController != GearVrControllerType.GearVr)
				currentController = GearVrControllerType.GearVr;
		} else {
			if(currentController != GearVrControllerType.Touch)
				currentController = GearVrControllerType.Touch;
		}
	}
}
