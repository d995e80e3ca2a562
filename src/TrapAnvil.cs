using UnityEngine;

public class TrapAnvil : MonoBehaviour
{
	public Animator crane1Anim; // Place Unity animator object here (Crane)
	public Animator crane2Anim; // Place Unity animator object here (Crane)
	public GameObject anvil; // Place animvil object here.
	public GameObject ropes; // Place ropes holding crane object here
	public Transform player; // Place main player camera object here
	public BezierPath path; // The path the object should follow
	
	//The distance from the player from which we can start to drop it from this object
	//Avoids integration issues with two objects being in the same place
	public float playerDistance = 100f;
	
	public float moveSpeed = 3f; // Set progress rate
	/// <summary>
	/// The step is added to a 0 to 1 progress value, so 0.01 gives about a hundred waypoints.
	/// </summary>
	public float pathResolution = 0.01f; // Time, in seconds, between waypoints along the path. Lower values mean more precise movements at a dense number of positions along the path but may decrease performance due to the number of vector calculations which need to take place.

	public float rotationSpeed = 3f; // Set progress rate
	public float maxDelay = 5f; // The maximum delay before this object can be removed
	
	public AudioClipData soundEffect;

	//The audio source which plays the drop sound
	public AudioSource audioSource;

	private bool endOfPath;
	private bool followPath;
	private bool fired;
	private bool dropped;
	private Vector3 waypoint;
	private Vector3 lookDirection;
	private float pathProgress;

	//Called just as the object is loaded but before the first Update()
	void Start ()
	{
		fired = false;
		dropped = false;
		//Make sure the anvil is ready to fall when the time arrives
		Rigidbody anvilRigidbody = anvil.GetComponent<Rigidbody>();
		// Kept kinematic so physics leaves it hanging until Action runs.
		anvilRigidbody.isKinematic = true;
	}

	// Update is called once per frame
	void Update ()
	{
		UpdatePositionOnPath();
		CheckPlayer();
	}

	private void UpdatePositionOnPath ()
	{
		//We don't adjust the position if they shouldn't be following or there is no path
		if (!followPath || endOfPath || path == null)
			return;

		//First the position is determined by moving towards the next waypoint
		float moveSpeed = Time.deltaTime * this.moveSpeed;
		while (Vector3.Distance(transform.position, waypoint) <= moveSpeed*1.1f && !endOfPath)
			GetNextWaypoint();

		transform.position = Vector3.MoveTowards(transform.position, waypoint, moveSpeed);

		//Smoothly adjusts the rotation of the object towards the direction of movement
		//This means that the object isn't constrained to rotation along a spline as these can cairse jumpling movements due to the rapid change in orientation
		if (lookDirection != Vector3.zero)
			transform.rotation = Quaternion.Lerp (transform.rotation, Quaternion.LookRotation(lookDirection), Time.deltaTime * rotationSpeed);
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
			Vector3 lastWaypoint = waypoint;
			waypoint = path.GetPositionAtPercentage(pathProgress);

			//This is a fix to a bug that arrises on the first frame. It appears that the position is calculated incorrectly on this frame
			//An additional step needs to be taken to get the correct waypoint result otherwise the object travels in a straight line to the second waypoint
			if (pathProgress == 0f)
			{
				//We force the lastWaypoint to be the same as the calculated waypoint to ensure no change in rotation is recognised
				lastWaypoint = waypoint;
				//Then we add an extra step here to get the correct waypoint
				pathProgress += pathResolution;
				waypoint = path.GetPositionAtPercentage(pathProgress);
			} else
				pathProgress += pathResolution;

			//Clamp the progress along the curve from 0 to 1
			pathProgress = Mathf.Clamp(pathProgress, 0f, 1f);

			//Calculate the new forward direction for the player object
			lookDirection = waypoint - lastWaypoint;
		}
	}

	//Called when the event trigger is activated by the player passing through it
	public void EventTrigger ()
	{
		//If the trap has already been initiated there is nothing left to do
		if (fired)
			return;
		
		//Make sure the anvil is set to fire
		fired = true;
		//Release the anvil from the crane
		crane1Anim.SetTrigger("Fly");
		// Both crane animators need a trigger named Fly.
		crane2Anim.SetTrigger("Fly");

		//Start following the path so the anvil can track the player
		followPath = true;
		// Without this call the first target would be the world origin left in waypoint.
		GetNextWaypoint();
	}

	//Check the player position from the anvil so the drop time can be determined
	private void CheckPlayer ()
	{
		if (!fired || dropped)
			return;

		// The distance is measured from this object, not from the anvil.
		if (Vector3.Distance(transform.position, player.position) < playerDistance)
		{
			//Release the anvil
			dropped = true;
			//Start a wait timer before removing the dangerous anvil from the level
			Invoke("Action", maxDelay);
		}
	}
	
	//Drops the anvil from the crane
	private void Action ()
	{
		//Make sure the anvil is not chained to the crane anymore
		Rigidbody anvilRigidbody = anvil.GetComponent<Rigidbody>();
		// It becomes dynamic and is unparented together, so it falls freely instead of moving with
		// this object along the path.
		anvilRigidbody.isKinematic = false;
		anvil.transform.parent = null;
		ropes.SetActive(false);
		
		//If the audio source exists then play the drop sound
		if (audioSource != null && soundEffect != null)
		{
			audioSource.PlayOneShot(soundEffect.audioClip, soundEffect.volume);
		}
		
		//Inform the object manager to stop tracking this object for danger
		SendMessage("RemoveDangerObject", SendMessageOptions.DontRequireReceiver);
	}
}
