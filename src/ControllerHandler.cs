/*
 * Chooses the active input type for the current VR platform each frame and shows only the scene
 * objects tied to that type. It then turns raw input into a shared set of values: trigger state,
 * controller orientation and a two-axis joystick value. Update runs detection, trigger, rotation
 * and joystick steps in that order, and later steps read what earlier ones wrote this frame. Other
 * scripts read these values through the lazily found singleton, and they can raycast from the
 * active pointer with GetPointedObject.
 */
using UnityEngine;
using System.Collections.Generic;

public class ControllerHandler : MonoBehaviour
{
	/// <summary>
	/// Finds the first ControllerHandler in the scene on first access and caches it, so the scene
	/// is expected to hold exactly one.
	/// </summary>
	public static ControllerHandler instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = FindObjectOfType<ControllerHandler>();
			}
			return _instance;
		}	
	}
	private static ControllerHandler _instance;

	#region Public Properties
	public MobileControllerType currentController { get; private set; }
	public bool getTrigger { get; private set; }
	public bool getTriggerDown { get; private set; }
	/// <summary>
	/// Read on Cardboard to choose between the joystick and gaze objects; a change is picked up on
	/// the next UpdateController.
	/// </summary>
	public bool enableJoyControl { get; set; }

	public Quaternion orientation { get; private set; }

	public Vector2 joystickInput { get; private set; }
	/// <summary>
	/// Reference rotation that joystick directions are measured from when useRelativeJoysticRot is
	/// set. On Gear VR types, setting it also recenters the active controller so the headset
	/// tracking and the stored reference stay in step.
	/// </summary>
	public Quaternion relativeJoyRot 
	{
		get { return rJoyRot; }
		set
		{
			if(currentController == MobileControllerType.GearVRL || currentController == MobileControllerType.GearVRR)
			{
				OVRInput.RecenterController(OVRInput.Controller.Active);
				rJoyRot = value;
			}
			else
			{
				rJoyRot = value;
			}
		}
	}
	#endregion

	#region public objects
	/// <summary>
	/// Each list holds the objects shown only while the matching input type is active.
	/// </summary>
	public List<GameObject> touch;
	public List<GameObject> gearVRL;
	public List<GameObject> gearVRR;
	public List<GameObject> daydream;
	public List<GameObject> joystick;
	public List<GameObject> gaze;
	/// <summary>
	/// Ray origins for GetPointedObject. Touchpad and joystick modes use gazePointer as well.
	/// </summary>
	public Transform gearVRLPointer;
	public Transform gearVRRPointer;
	public Transform daydreamPointer;
	public Transform gazePointer;
	#endregion
	
	#region Private Members
	[SerializeField]
	private MobileControllerType debugController;
	[SerializeField]
	private GameObject controllerDisconnectedMsg;

	[SerializeField] 
	private bool useRelativeJoysticRot;

	[SerializeField]
	private float joystickTouchSensitivity = 1f;
	[SerializeField]
	private float joystickTouchEaseSpeed = 1f;
	[SerializeField]
	private float joystickMotionSensitivity = 1f;

	private Quaternion rJoyRot;

	/// <summary>
	/// Only the Daydream branch changes this; on other platforms it stays true after Start.
	/// </summary>
	private bool controllerConnected;
	#endregion
	
	void Start () 
	{
		// Acts as the fallback type when InitController matches no branch, for example on an
		// unlisted platform or a Daydream handedness that is neither left nor right.
		currentController = MobileControllerType.Touchpad;
		// The message starts hidden because the controller is assumed connected until Daydream
		// reports otherwise.
		controllerDisconnectedMsg.SetActive(false);
		controllerConnected = true;

		InitController();
	}
	
	void Update () 
	{
		// UpdateTrigger reads the type and connection state chosen here, and UpdateJoyInput reads
		// the orientation set by UpdateRotation, so this order matters.
		UpdateController();
		UpdateTrigger();
		UpdateRotation();
		UpdateJoyInput();
	}

	/// <summary>
	/// Hides the objects of every input type, so the callers can enable one set without any
	/// leftovers.
	/// </summary>
	void DisableControllerObjects()
	{
		foreach(GameObject o in touch)
		{
			o.SetActive(false);
		}
		foreach(GameObject o in gearVRL)
		{
			o.SetActive(false);
		}
		foreach(GameObject o in gearVRR)
		{
			o.SetActive(false);
		}
		foreach(GameObject o in daydream)
		{
			o.SetActive(false);
		}
		foreach(GameObject o in joystick)
		{
			o.SetActive(false);
		}
		foreach(GameObject o in gaze)
		{
			o.SetActive(false);
		}
	}

	void InitController()
	{
		// Everything is hidden first. A platform that matches no branch therefore ends up with no
		// controller objects shown.
		DisableControllerObjects();

		if(PlatformSettings.instance.platform == MobilePlatform.GearVR)
		{
			if(OVRInput.IsControllerConnected(OVRInput.Controller.LTrackedRemote))
			{
				foreach(GameObject o in gearVRL)
				{
					o.SetActive(true);
				}
				currentController = MobileControllerType.GearVRL;
			}
			else if(OVRInput.IsControllerConnected(OVRInput.Controller.RTrackedRemote))
			{
				foreach(GameObject o in gearVRR)
				{
					o.SetActive(true);
				}
				currentController = MobileControllerType.GearVRR;
			}
			else
			{
				foreach(GameObject o in touch)
				{
					o.SetActive(true);
				}
				currentController = MobileControllerType.Touchpad;
			}
		}
		else if(PlatformSettings.instance.platform == MobilePlatform.Daydream)
		{
			// Both handedness values share the same daydream objects; only the recorded controller
			// type differs.
			if(GvrSettings.Handedness == GvrSettings.UserPrefsHandedness.Left)
			{
				foreach(GameObject o in daydream)
				{
					o.SetActive(true);
				}
				currentController = MobileControllerType.DaydreamL;
			}
			else if(GvrSettings.Handedness == GvrSettings.UserPrefsHandedness.Right)
			{
				foreach(GameObject o in daydream)
				{
					o.SetActive(true);
				}
				currentController = MobileControllerType.DaydreamR;
			}
		}
		else if(PlatformSettings.instance.platform == MobilePlatform.Cardboard)
		{
			if(enableJoyControl)
			{
				foreach(GameObject o in joystick)
				{
					o.SetActive(true);
				}
				currentController = MobileControllerType.Joystick;
			}
			else
			{
				foreach(GameObject o in gaze)
				{
					o.SetActive(true);
				}
				currentController = MobileControllerType.Gaze;
			}
		}
	}

	/// <summary>
	/// Repeats the choice made in InitController each frame, but each branch compares against
	/// currentController so the objects are rebuilt only when the type actually changes.
	/// </summary>
	void UpdateController()
	{		
		if(PlatformSettings.instance.platform == MobilePlatform.GearVR)
		{
			if(currentController != MobileControllerType.GearVRL &&
			   OVRInput.IsControllerConnected(OVRInput.Controller.LTrackedRemote))
			{
				DisableControllerObjects();
				foreach(GameObject o in gearVRL)
				{
					o.SetActive(true);
				}
				currentController = MobileControllerType.GearVRL;
			}
			else if(currentController != MobileControllerType.GearVRR &&
			        OVRInput.IsControllerConnected(OVRInput.Controller.RTrackedRemote))
			{
				DisableControllerObjects();
				foreach(GameObject o in gearVRR)
				{
					o.SetActive(true);
				}
				currentController = MobileControllerType.GearVRR;
			}
			else if(currentController != MobileControllerType.Touchpad && 
			        !OVRInput.IsControllerConnected(OVRInput.Controller.RTrackedRemote) && 
			        !OVRInput.IsControllerConnected(OVRInput.Controller.LTrackedRemote))
			{
				DisableControllerObjects();
				foreach(GameObject o in touch)
				{
					o.SetActive(true);
				}
				currentController = MobileControllerType.Touchpad;
			}
		}
		else if(PlatformSettings.instance.platform == MobilePlatform.Daydream)
		{
			if(currentController != MobileControllerType.DaydreamL &&
			   GvrSettings.Handedness == GvrSettings.UserPrefsHandedness.Left)
			{
				DisableControllerObjects();
				foreach(GameObject o in daydream)
				{
					o.SetActive(true);
				}
				currentController = MobileControllerType.DaydreamL;
			}
			else if(currentController != MobileControllerType.DaydreamR &&
			        GvrSettings.Handedness == GvrSettings.UserPrefsHandedness.Right)
			{
				DisableControllerObjects();
				foreach(GameObject o in daydream)
				{
					o.SetActive(true);
				}
				currentController = MobileControllerType.DaydreamR;
			}

			// The disconnect message is toggled only when the connection state changes, not every
			// frame.
			if(GvrControllerInput.State != GvrConnectionState.Connected)
			{
				if(controllerConnected)
				{
					controllerConnected = false;

					controllerDisconnectedMsg.SetActive(true);
				}
			}
			else
			{
				if(!controllerConnected)
				{
					controllerConnected = true;

					controllerDisconnectedMsg.SetActive(false);
				}
			}
		}
		else if(PlatformSettings.instance.platform == MobilePlatform.Cardboard)
		{
			if(enableJoyControl && currentController != MobileControllerType.Joystick)
			{
				DisableControllerObjects();
				foreach(GameObject o in joystick)
				{
					o.SetActive(true);
				}
				currentController = MobileControllerType.Joystick;

			}
			else if(!enableJoyControl && currentController != MobileControllerType.Gaze)
			{
				DisableControllerObjects();
				foreach(GameObject o in gaze)
				{
					o.SetActive(true);
				}
				currentController = MobileControllerType.Gaze;
			}
		}
	}

	void UpdateTrigger()
	{
		// While the Daydream controller is disconnected, both trigger values read false, so held
		// or pressed input never leaks through.
		if(!controllerConnected)
		{
			getTrigger = false;
			getTriggerDown = false;
			return;
		}

		switch(currentController)
		{
		case MobileControllerType.Touchpad:
			// For touchpad the down flag is set when the touch ends this frame, while getTrigger
			// stays true for as long as the pad is touched.
			getTriggerDown = OVRInput.GetUp(OVRInput.Touch.PrimaryTouchpad, OVRInput.Controller.Active);
			getTrigger = OVRInput.Get(OVRInput.Touch.PrimaryTouchpad, OVRInput.Controller.Active);
			break;
		case MobileControllerType.GearVRL:
		case MobileControllerType.GearVRR:
			// On Gear VR remotes, either the index trigger or button One counts as the trigger.
			getTriggerDown = OVRInput.GetDown(OVRInput.Button.PrimaryIndexTrigger, OVRInput.Controller.Active) ||
			OVRInput.GetDown(OVRInput.Button.One, OVRInput.Controller.Active);
			getTrigger = OVRInput.Get(OVRInput.Button.PrimaryIndexTrigger, OVRInput.Controller.Active) ||
				OVRInput.Get(OVRInput.Button.One, OVRInput.Controller.Active);
			break;
		case MobileControllerType.DaydreamR:
		case MobileControllerType.DaydreamL:
			// On Daydream, either the click button or the app button counts as the trigger.
			getTriggerDown = (GvrControllerInput.ClickButtonDown || GvrControllerInput.AppButtonDown);
			getTrigger = GvrControllerInput.ClickButton || GvrControllerInput.AppButton;
			break;
		// Gaze and joystick modes do not change the trigger values here, so they keep whatever
		// they last held.
		case MobileControllerType.Gaze:
			break;
		case MobileControllerType.Joystick:
			break;
		}
	}

	void UpdateRotation()
	{
		switch(currentController)
		{
		case MobileControllerType.Touchpad:
		case MobileControllerType.Joystick:
		case MobileControllerType.Gaze:
			// These modes have no tracked controller, so orientation is reset to identity and
			// joystick input derived from it is not used.
			orientation = Quaternion.identity;
			break;
		case MobileControllerType.GearVRL:
			orientation = OVRInput.GetLocalControllerRotation(OVRInput.GetActiveController());
			// An identity rotation is used as the sign of no tracking data, and it resets the
			// relative reference as well.
			if(orientation == Quaternion.identity)
			{
				rJoyRot = Quaternion.identity;
			}
			break;
		case MobileControllerType.GearVRR:
			orientation = OVRInput.GetLocalControllerRotation(OVRInput.GetActiveController());
			if(orientation == Quaternion.identity)
			{
				rJoyRot = Quaternion.identity;
			}
			break;
		case MobileControllerType.DaydreamR:
		case MobileControllerType.DaydreamL:
			// When the user recenters the Daydream controller, its new orientation becomes the
			// reference for relative joystick input.
			if(GvrControllerInput.Recentered)
			{
				rJoyRot = GvrControllerInput.Orientation;
			}
			orientation = GvrControllerInput.Orientation;
			break;
		}
	}

	/// <summary>
	/// Casts up to 100 units from the pointer of the current type and returns the object of the hit
	/// transform, or null when nothing is hit.
	/// </summary>
	public GameObject GetPointedObject()
	{
		if(currentController == MobileControllerType.Touchpad || 
		   currentController == MobileControllerType.Gaze ||
		   currentController == MobileControllerType.Joystick)
		{
			Ray ray = new Ray(gazePointer.position, gazePointer.forward);
			RaycastHit hit;
			
			if(Physics.Raycast(ray, out hit, 100f))
			{
				return hit.transform.gameObject;
			}
		}
		else if(currentController == MobileControllerType.GearVRR)
		{
			Ray ray = new Ray(gearVRRPointer.position, gearVRRPointer.forward);
			RaycastHit hit;
			
			if(Physics.Raycast(ray, out hit, 100f))
			{
				return hit.transform.gameObject;
			}
		}
		else if(currentController == MobileControllerType.GearVRL)
		{
			Ray ray = new Ray(gearVRLPointer.position, gearVRLPointer.forward);
			RaycastHit hit;
			
			if(Physics.Raycast(ray, out hit, 100f))
			{
				return hit.transform.gameObject;
			}
		}
		else if(currentController == MobileControllerType.DaydreamL ||
		        currentController == MobileControllerType.DaydreamR)
		{
			Ray ray = new Ray(daydreamPointer.position, daydreamPointer.forward);
			RaycastHit hit;
			
			if(Physics.Raycast(ray, out hit, 100f))
			{
				return hit.transform.gameObject;
			}
		}
		return null;
	}

	void UpdateJoyInput()
	{
		switch(currentController)
		{
		// While the touchpad is held, mouse-axis deltas are added to the previous value, so the
		// stick moves like a drag and stays put when the finger rests.
		case MobileControllerType.Touchpad:
			if(getTrigger)
			{
				Vector2 joy = new Vector2(
					joystickInput.x + Input.GetAxis("Mouse X") * joystickTouchSensitivity, 
					joystickInput.y + Input.GetAxis("Mouse Y") * joystickTouchSensitivity);
				// Each axis is clamped to [-1, 1], so dragging farther past an edge has no effect.
				joystickInput = new Vector2(Mathf.Clamp(joy.x, -1f, 1f), Mathf.Clamp(joy.y, -1f, 1f));
			}
			else
			{
				// On release the value eases back toward zero. At 60 fps with ease speed 1, it
				// moves about 1.7% of the way each frame.
				joystickInput = Vector2.Lerp(joystickInput, Vector2.zero, Time.deltaTime*joystickTouchEaseSpeed);
			}
			break;
		case MobileControllerType.GearVRL:
		case MobileControllerType.GearVRR:
			// The controller's pointing direction becomes the stick. Its x and y parts give
			// left/right and up/down tilt: a 30° turn to the right gives x = sin 30° = 0.5, and
			// with motion sensitivity 2 that becomes 1.
			Vector3 dir = (orientation) * Vector3.forward;
			if(useRelativeJoysticRot)
			{
				// The reference rotation is undone first, so pointing in the recentered direction
				// gives (0, 0).
				dir = Quaternion.Inverse(rJoyRot)*(orientation)*Vector3.forward;
			}
			joystickInput = new Vector2(
				Mathf.Clamp(dir.x*joystickMotionSensitivity, -1f, 1f),
				Mathf.Clamp(dir.y*joystickMotionSensitivity, -1f, 1f));
			break;
		case MobileControllerType.DaydreamR:
		case MobileControllerType.DaydreamL:
			Vector3 dir2 = (orientation)*Vector3.forward;
			if(useRelativeJoysticRot)
			{
				dir2 = Quaternion.Inverse(rJoyRot)*(orientation)*Vector3.forward;
			}
			joystickInput = new Vector2(
				Mathf.Clamp(dir2.x*joystickMotionSensitivity, -1f, 1f),
				Mathf.Clamp(dir2.y*joystickMotionSensitivity, -1f, 1f));
			break;
		// Gaze and joystick modes leave joystickInput at its last value.
		case MobileControllerType.Gaze:
			break;
		case MobileControllerType.Joystick:
			break;
		}
	}
}
