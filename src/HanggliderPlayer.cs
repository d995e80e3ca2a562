using UnityEngine;

public class HanggliderPlayer : MonoBehaviour
{
	//This rotation dictates the speed of which the player will slowly adjust it's forward rotation to match the path
	public float waypointRotationFollowSpeed = 10f;

	//This movement dictates the speed of which the player will slowly adjust it's local left, right and up, down position to match the steering
	public float steeringMoveSpeed = 5f;

	//This rotation dictates the speed of which the player will adjust it's local left, right and up, down rotation to match the steering
	public float steeringRotationSpeed = 15f;

	//The distance from the player which will be checked for any collision forward of the player
	public float collisionCheckDistance = 3f;

	//These are the objects that are checked for collsion against the players forward position
	public LayerMask obstacleLayers;

	//This is the pivot object which will rotate depending on the directional input from the player to twist and rotate the desired rotation
	public Transform pivot;
	
	//This is the head of the object
	public Transform head;
	
	//This is the visual indicator which the player should try to direct their gaze at within the break limits
	public InputIndicator inputIndicator;

	private bool followPath;
	private Vector3 nextWaypoint;
	private Vector3 lookDirection;
	private float pathProgress;
	private float pathResolution;
	/// <summary>
	/// In units per second, set every frame by the controller while flying.
	/// </summary>
	private float moveSpeed;
	private Vector2 maxDistanceFromPath;
	private Vector2 desiredDistanceFromPath;
	private Vector2 maxSteeringRotation;
	private Vector2 desiredSteeringRotation;
	private BezierPath path;
	private GameObject controller;
	private Vector2 steeringInput;

	public float inputAdjustment = 1; // Used to change input values
	
	public bool endOfPath {get; private set;}
	public bool inited {get; private set;}
	
	// Use this for initialization
	void Start ()
	{
	}	
	
	/// <summary>
	/// Null arguments leave inited false, and Update then does nothing.
	/// </summary>
	public void Init (GameObject controller, BezierPath path, float pathResolution)
	{
		//If the inputs are not valid then we don't intialise the object
		if (path == null || controller == null)
			return;

		//Set defaults
		this.path = path;
		this.controller = controller;
		this.pathResolution = pathResolution;
		nextWaypoint = default(Vector3);
		pathProgress = 0;
		inited = true;
	}

	// Update is called once per frame
	void Update ()
	{
		if (!inited)
			return;
		
		// Position moves first, so the collision ray starts from this frame's head position and
		// aims at the waypoint just chosen.
		UpdatePositionOnPath();
		Steering();
		CheckCollision();
	}

	private void UpdatePositionOnPath ()
	{
		//We don't adjust the player if they shouldn't be flying or there is no path
		if (!followPath || endOfPath || path == null)
			return;

		//First the position is determined  by moving towards the next waypoint
		float moveSpeed = Time.deltaTime * this.moveSpeed;
		// Waypoints within 1.1 times the step are consumed, possibly several in one frame, until
		// endOfPath is set.
		while (Vector3.Distance(transform.position, nextWaypoint) <= moveSpeed*1.1f && !endOfPath)
			GetNextWaypoint();

		transform.position = Vector3.MoveTowards(transform.position, nextWaypoint, moveSpeed);

		//Smoothly adjusts the rotation of the object towards the direction of movement
		//This means that the object isn't constrained to rotation along a spline as these can cairse jumpling movements due to the rapid change in orientation
		if (lookDirection != Vector3.zero)
			transform.rotation = Quaternion.Lerp (transform.rotation, Quaternion.LookRotation(lookDirection), Time.deltaTime * waypointRotationFollowSpeed);
	}

	private void Steering ()
	{
		if (!followPath || head == null)
			return;
		
		//Steer left and hit the right limit yet?
		if (steeringInput.x > 0 || desiredDistanceFromPath.x < -maxDistanceFromPath.x)
		{
			if (desiredSteeringRotation.x < maxSteeringRotation.x)
			{
				desiredSteeringRotation.x = Mathf.Lerp(desiredSteeringRotation.x, maxSteeringRotation.x * Mathf.Abs(steeringInput.x), Time.deltaTime * steeringRotationSpeed);
			}
			if (desiredDistanceFromPath.x > -maxDistanceFromPath.x && desiredSteeringRotation.x > 0)
			{
				// The offset moves at a rate scaled by how far the lean has reached. At half the
				// maximum rotation it moves at half speed, and it does not move at all before the
				// glider leans.
				desiredDistanceFromPath.x = Mathf.Lerp(desiredDistanceFromPath.x, -maxDistanceFromPath.x, Time.deltaTime * steeringMoveSpeed * Mathf.Abs(desiredSteeringRotation.x / maxSteeringRotation.x));
			}
		//Steer right and hit the left limit yet?
		} else if (steeringInput.x < 0 || desiredDistanceFromPath.x > maxDistanceFromPath.x)
		{
			if (desiredSteeringRotation.x > -maxSteeringRotation.x)
			{
				desiredSteeringRotation.x = Mathf.Lerp(desiredSteeringRotation.x, -maxSteeringRotation.x * Mathf.Abs(steeringInput.x), Time.deltaTime * steeringRotationSpeed);
			}
			if (desiredDistanceFromPath.x < maxDistanceFromPath.x && desiredSteeringRotation.x < 0)
			{
				desiredDistanceFromPath.x = Mathf.Lerp(desiredDistanceFromPath.x, maxDistanceFromPath.x, Time.deltaTime * steeringMoveSpeed * Mathf.Abs(desiredSteeringRotation.x / maxSteeringRotation.x));
			}
		} else
		{
			// With no input the lean eases back to 0, but the offset stays where it is.
			desiredSteeringRotation.x = Mathf.Lerp(desiredSteeringRotation.x, 0f, Time.deltaTime * steeringRotationSpeed);
		}
		
		//Steer up and hit the up limit yet?
		if (steeringInput.y < 0 || desiredDistanceFromPath.y > maxDistanceFromPath.y)
		{
			if (desiredSteeringRotation.y < maxSteeringRotation.y)
			{
				desiredSteeringRotation.y = Mathf.Lerp(desiredSteeringRotation.y, maxSteeringRotation.y * Mathf.Abs(steeringInput.y), Time.deltaTime * steeringRotationSpeed);
			}
			if (desiredDistanceFromPath.y > -maxDistanceFromPath.y && desiredSteeringRotation.y > 0)
			{
				desiredDistanceFromPath.y = Mathf.Lerp(desiredDistanceFromPath.y, -maxDistanceFromPath.y, Time.deltaTime * steeringMoveSpeed * Mathf.Abs(desiredSteeringRotation.y / maxSteeringRotation.y));
			}
		//Steer down and hit the down limit yet?
		} else if (steeringInput.y > 0 || desiredDistanceFromPath.y < -maxDistanceFromPath.y)
		{
			if (desiredSteeringRotation.y > -maxSteeringRotation.y)
			{
				desiredSteeringRotation.y = Mathf.Lerp(desiredSteeringRotation.y, -maxSteeringRotation.y * Mathf.Abs(steeringInput.y), Time.deltaTime * steeringRotationSpeed);
			}
			if (desiredDistanceFromPath.y < maxDistanceFromPath.y && desiredSteeringRotation.y < 0)
			{
				desiredDistanceFromPath.y = Mathf.Lerp(desiredDistanceFromPath.y, maxDistanceFromPath.y, Time.deltaTime * steeringMoveSpeed * Mathf.Abs(desiredSteeringRotation.y / maxSteeringRotation.y));
			}
		} else
		{
			desiredSteeringRotation.y= Mathf.Lerp(desiredSteeringRotation.y, 0f, Time.deltaTime * steeringRotationSpeed);
		}
		
		//Set the steering (both position and rotation)
		pivot.localPosition = new Vector3(desiredDistanceFromPath.x - head.localPosition.x, desiredDistanceFromPath.y - head.localPosition.y, - head.localPosition.z);
		// Vertical steering becomes pitch and horizontal steering becomes roll; yaw is left to the
		// path rotation.
		pivot.localRotation = Quaternion.Euler(desiredSteeringRotation.y, 0f, desiredSteeringRotation.x);
	}

	private void GetNextWaypoint ()
	{
		//Exit early if the player does not have a path
		if (path == null)
			return;

		//Check to see if the end of the curve has been reached already
		if (pathProgress >= 1f)
		{
			endOfPath = true;
			return;
		} else {
			//Get the position of the next waypoint in the path
			Vector3 lastWaypoint = nextWaypoint;
			nextWaypoint = path.GetPositionAtPercentage(pathProgress);

			//This is a fix to a bug that arrises on the first frame. It appears that the position is calculated incorrectly on this frame
			//An additional step needs to be taken to get the correct waypoint result otherwise the object travels in a straight line to the second waypoint
			if (pathProgress == 0f)
			{
				//We force the lastWaypoint to be the same as the calculated waypoint to ensure no change in rotation is recognised
				lastWaypoint = nextWaypoint;
				//Then we add an extra step here to get the correct waypoint
				pathProgress += pathResolution;
				nextWaypoint = path.GetPositionAtPercentage(pathProgress);
			} else
				pathProgress += pathResolution;

			//Clamp the progress along the curve from 0 to 1
			pathProgress = Mathf.Clamp(pathProgress, 0f, 1f);

			//Calculate the new forward direction for the player object
			lookDirection = nextWaypoint - lastWaypoint;
		}
	}

	//Checks to see if there is any collision in a line between this player game object and
	//the next waypoint by casting a ray
	private void CheckCollision ()
	{
		//No need to check the collision if we are not following a path
		if (!followPath)
			return;
		
		//Make sure this object will be looking at something useful
		Vector3 lookDirection = nextWaypoint - transform.position;
		// At the waypoint the direction is zero and gives no usable ray, so the check is skipped.
		if (lookDirection == Vector3.zero)
			return;
		
		//Create a ray
		Ray ray = new Ray(head.transform.position, lookDirection);
		RaycastHit hit = new RaycastHit();
		
		//Cast the ray to see if any matching objects are hit
		if (Physics.SphereCast(ray, 0.5f, out hit, collisionCheckDistance, obstacleLayers.value))
		{
			//Inform the player controller that a collision occurred
			controller.SendMessage("CollisionOccurred", gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}

	//Updates the current user input in the player component
	public void SetInput (Vector2 input)
	{
		// The touchpad and the listed controllers are handled alike: x is negated and the value
		// eases toward the input by Time.deltaTime times inputAdjustment each frame. That is about
		// 1.7% of the gap at 60 fps with the default of 1. Any other controller leaves the
		// previous input in place.
		if (ControllerHandler.instance.currentController == MobileControllerType.Touchpad) {
			steeringInput.x = Mathf.Lerp(steeringInput.x, -input.x, Time.deltaTime * inputAdjustment);
			steeringInput.y = Mathf.Lerp(steeringInput.y, input.y, Time.deltaTime * inputAdjustment);
		} else if (ControllerHandler.instance.currentController == MobileControllerType.GearVRL
		           || ControllerHandler.instance.currentController == MobileControllerType.GearVRR
		           || ControllerHandler.instance.currentController == MobileControllerType.DaydreamL
		           || ControllerHandler.instance.currentController == MobileControllerType.DaydreamR)
		{
			steeringInput.x = Mathf.Lerp(steeringInput.x, -input.x, Time.deltaTime * inputAdjustment);
			steeringInput.y = Mathf.Lerp(steeringInput.y, input.y, Time.deltaTime * inputAdjustment);
		} else
		{
		}
	}

	//Enables or disables whether this object should follow a path
	public void FollowPath(bool enable)
	{
		//Previous command matched this one, no need to recalculate
		if (followPath == enable)
			return;
		
		//Update state
		followPath = enable;
		
		if (followPath == true)
			GetNextWaypoint();
	}

	//Updates the move speed on the path
	public void SetSpeed (float speed)
	{
		moveSpeed = speed;
	}

	//Updates the limits in which the player object can steer and the player can see on the screen
	public void SetSteeringParameters (Vector2 distance, Vector2 rotation)
	{
		//Set distance and rotation limits
		maxDistanceFromPath = distance;
		maxSteeringRotation = rotation;
		
		//Turn on or off the steering indicator in accordance with maximum movement of the object (not the local offset)
		if (distance != Vector2.zero || rotation != Vector2.zero)
		{
			inputIndicator.indicatorEnabled = true;
		} else
		{
			inputIndicator.indicatorEnabled = false;
		}
	}
}
