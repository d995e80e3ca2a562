using UnityEngine;

/// <summary>
/// Moves a sled rider along a Bezier path in small sampled steps, at a speed that eases toward a
/// target. It shifts a pivot sideways within a set range according to steering input. A forward
/// sphere cast reports obstacle hits to the controller object. Init must run before Update does
/// anything, and movement and steering only happen after FollowPath(true).
/// </summary>
public class SledPlayer : MonoBehaviour
{
	public bool endOfPath { get; private set; }
	public bool inited { get; private set; }
	public bool followPath { get; private set; }
	public float currentSpeed { get; private set; }

	#region Editor Params
	public Transform head;
	public Transform pivot;
    public LayerMask obstacleLayers;

    [HideInInspector]
	public InputIndicator inputIndicator;

	/// <summary>
	/// Rate at which the rider's rotation blends toward the current waypoint direction.
	/// </summary>
	public float waypointRotationFollowSpeed = 10f;
	public float steeringMoveSpeed = 5f;
	public float collisionCheckDistance = 3f;

	/// <summary>
	/// Rate at which steeringInput follows new input values in SetInput.
	/// </summary>
	public float inputAdjustment = 1f;

	public Sled sled;
	#endregion

	#region Private Vars
	private Vector3 nextWaypoint;
	private Vector3 lookDirection;

	/// <summary>
	/// Fraction of the path already sampled, from 0 to 1. Each waypoint step adds pathResolution.
	/// </summary>
	private float pathProgress;
	private float pathResolution;
	private float moveSpeed;
	private float acceleration;

	/// <summary>
	/// Maximum sideways pivot offset, in either direction. A value of 0 means steering is off and
	/// the pivot is pulled back to center.
	/// </summary>
	private float maxDistanceFromPath;
	private float desiredDistanceFromPath;

	private BezierPath path;
	private GameObject controller;

	private float steeringInput;
	#endregion

	#region Snow Effect
	[HideInInspector]
	public ParticleSystem moveSnow;
	[HideInInspector]
	public ParticleSystem idleSnow;
	#endregion

	void Start()
	{
	}

	/// <summary>
	/// Silently does nothing when the path or controller is null, and inited then stays false.
	/// </summary>
	public void Init(GameObject controller, BezierPath path, float pathResolution, Transform startPos)
	{
		if(path == null || controller == null) return;

		this.path = path;
		this.controller = controller;

		this.pathResolution = pathResolution;
		nextWaypoint = startPos.position;
		pathProgress = 0f;
		
		// At progress 0 this samples both the start of the path and the next point. This gives a
		// lookDirection that is not zero, which the LookRotation just below needs.
		GetNextWaypoint();

		transform.position = nextWaypoint;
		transform.rotation = Quaternion.LookRotation(lookDirection);

		inited = true;
	}

	void Update()
	{
		if(!inited) return;
        
		UpdatePositionOnPath();
		Steering();
		CheckCollision();
	}

	/// <summary>
	/// Switches the particle systems only when the idle one is playing the wrong way for the
	/// current state.
	/// </summary>
	void SnowEffect()
	{
		if(!followPath || endOfPath || currentSpeed == 0f)
		{
            if (!idleSnow.isPlaying)
            {
                idleSnow.Play();
                moveSnow.Stop();
            }
		}
		else
		{
            if (idleSnow.isPlaying)
            {
                idleSnow.Stop();
                moveSnow.Play();
            }
		}
	}

	void UpdatePositionOnPath()
	{
		if(!followPath || endOfPath || path == null) return;

		// Speed approaches the target rather than jumping to it. With acceleration 2 and a 0.02 s
		// frame, 4% of the gap is closed each frame.
		currentSpeed = Mathf.Lerp(currentSpeed, moveSpeed, Time.deltaTime * acceleration);
		float step = Time.deltaTime * currentSpeed;

		// Skips every waypoint closer than 110% of this frame's step. At speed 10 and a 0.02 s
		// frame the step is 0.2, so waypoints within 0.22 are passed over. The rider never stalls
		// on a point it has already reached.
		while(Vector3.Distance(transform.position, nextWaypoint) <= step * 1.1f && !endOfPath)
		{
			GetNextWaypoint();
		}

		transform.position = Vector3.MoveTowards(transform.position, nextWaypoint, step);

		// LookRotation is skipped for a zero vector, which happens when two samples are at the
		// same place.
		if(lookDirection != Vector3.zero)
		{
			transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(lookDirection), 
				Time.deltaTime * waypointRotationFollowSpeed);
		}
	}

	void Steering()
	{
		if(!followPath || head == null) return;

		float input = steeringInput;
		// With steering off, a large positive input pulls the offset toward 0 fast. At steering
		// speed 5 and a 0.02 s frame, the factor is 0.5 and the offset halves each frame.
		if(maxDistanceFromPath == 0f)
		{
			input = 5f;
		}

		if(input < 0f)
		{
			desiredDistanceFromPath = Mathf.Lerp(desiredDistanceFromPath, -maxDistanceFromPath, 
				Time.deltaTime * steeringMoveSpeed * Mathf.Abs(input));
		}
		else if(input > 0f)
		{
			desiredDistanceFromPath = Mathf.Lerp(desiredDistanceFromPath, maxDistanceFromPath, 
				Time.deltaTime * steeringMoveSpeed * Mathf.Abs(input));
		}

		Vector3 previousPivotPos = pivot.localPosition;
		pivot.localPosition = new Vector3(desiredDistanceFromPath, 0f, 0f);
		// The sled's steer value is the size of this frame's pivot movement, not the offset
		// itself.
		sled.steer = Vector3.Distance(previousPivotPos, pivot.localPosition);

		if(maxDistanceFromPath != 0f)
		{
			// Tilts the sled model up to 20° per unit of input, but only when steering is enabled.
			sled.transform.localRotation = Quaternion.Euler(0f, steeringInput * 20f, 0f);
		}
	}

	void GetNextWaypoint()
	{
		if(path == null) return;

		// Once all of the path has been sampled, movement stops for good at the last waypoint.
		if(pathProgress >= 1f)
		{
			endOfPath = true;
			return;
		}

		Vector3 previousWaypoint = nextWaypoint;
		// The waypoint is sampled at the current progress before progress is advanced.
		nextWaypoint = path.GetPositionAtPercentage(pathProgress);

		if(pathProgress == 0f)
		{
			previousWaypoint = nextWaypoint;
			pathProgress += pathResolution;
			nextWaypoint = path.GetPositionAtPercentage(pathProgress);
		}
		else
		{
			pathProgress += pathResolution;
		}

		// Keeps the last sample at exactly 1. With a resolution of 0.3, progress goes 0.3, 0.6,
		// 0.9 and then 1 rather than 1.2.
		pathProgress = Mathf.Clamp(pathProgress, 0f, 1f);
		lookDirection = nextWaypoint - previousWaypoint;
	}

	void CheckCollision()
	{
		Vector3 toWaypoint = nextWaypoint - transform.position;
		// No cast happens when the rider sits exactly on its next waypoint.
		if(toWaypoint == Vector3.zero) return;

		Ray ray = new Ray(head.position, transform.forward);
		RaycastHit hit;

		// A sphere cast of radius 0.5 along the rider's forward direction. Any hit on the obstacle
		// layers sends CollisionOccurred to the controller each frame that the hit lasts.
		if(Physics.SphereCast(ray, 0.5f, out hit, collisionCheckDistance, obstacleLayers.value))
		{
			controller.SendMessage("CollisionOccurred", gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void SetInput(Vector2 input)
	{
		// Only touchpad and tracked-controller types change steering; in gaze and joystick modes
		// steeringInput keeps its last value.
		if(ControllerHandler.instance.currentController == MobileControllerType.Touchpad)
		{
			steeringInput = Mathf.Lerp(steeringInput, input.x, Time.deltaTime * inputAdjustment);
		}
		else if(ControllerHandler.instance.currentController == MobileControllerType.GearVRL ||
		        ControllerHandler.instance.currentController == MobileControllerType.GearVRR ||
		        ControllerHandler.instance.currentController == MobileControllerType.DaydreamL ||
		        ControllerHandler.instance.currentController == MobileControllerType.DaydreamR)
		{
			steeringInput = Mathf.Lerp(steeringInput, input.x, Time.deltaTime * inputAdjustment);
		}
	}

	public void FollowPath(bool enable)
	{
		// Setting the same value again does nothing, so a repeat call does not advance the path by
		// an extra step.
		if(followPath == enable) return;

		followPath = enable;
		if(followPath)
		{
			GetNextWaypoint();
		}
	}

	public void SetSpeed(float speed, float acceleration)
	{
		moveSpeed = speed;
		this.acceleration = acceleration;
	}

	public void SetSteeringParameters(float distance)
	{
		maxDistanceFromPath = distance;
		// The input indicator is shown only when there is room to steer.
		if(distance > 0f)
		{
			inputIndicator.indicatorEnabled = true;
		}
		else
		{
			inputIndicator.indicatorEnabled = false;
		}
	}
}
