using UnityEngine;

/// <summary>
/// Follows the path only after EventTrigger, at speeds read from speedCurve or boostCurve.
/// EventTrigger, Boost and PlaySoundEffect are reached by name through SendMessage, so renaming
/// them breaks those calls silently.
/// </summary>
public class Boar : MonoBehaviour
{
	//The curve which defines the speed of the boar in movement along the path
	//The x-axis is time and the y-axis is the movement speed - 0 is a stop and higher values equate to faster movement speeds
	public AnimationCurve speedCurve;

	//The curve which define the boar's movement speed when boosted
	public AnimationCurve boostCurve;

	//Time, in seconds, between waypoints along the path. Lower values mean more precise movements at a dense number of positions along the path but may decrease performance due to the number of vector calculations which need to take place.
	public float pathResolution = 0.001f;

	//The speed of rotation of the player object to follow the path
	public float rotationSpeed = 3f;

	//Scriptable rendered object placed along the path which is followed by this object
	public BezierPath path;

	//The animator for the boar
	public Animator animator;

	//The effect which displays when the boar starts running down the slope
	public GameObject startParticles;

	//The sound effect the boar plays when it starts running down the slope
	public AudioClipData startEffect;

	private bool endOfPath;
	private bool followPath;
	private bool boost;
	private Vector3 waypoint;
	private Vector3 lookDirection;
	private float pathProgress;
	private float moveTimer;
	
	private AudioSource audioSource;

	// Use this for initialization
	void Start ()
	{
		//Start at default location
		waypoint = default(Vector3);
		pathProgress = 0f;
		
		//Make sure the effect is turned off
		startParticles.SetActive(false);
		
		//Try to grab the audio source automatically, otherwise declare it to be null
		audioSource = GetComponent<AudioSource>();
	}

	void Update ()
	{
		UpdatePositionOnPath();
	}

	private void UpdatePositionOnPath ()
	{
		if (!followPath || endOfPath || path == null)
			return;

		float tempMoveSpeed = 0f;
		//Move speed of the boar on the path is derived from the ease in-out curve
		//If the boar has been boosted then the boost curve is used
		if (boost)
		{
			// Both curves need at least one key, because with none keys[length-1] throws. The
			// speed is read before the timer advances, so the first frame uses the value at time
			// 0.
			tempMoveSpeed = boostCurve.Evaluate(moveTimer);
			moveTimer += Time.deltaTime;
			//We clamp the movement between 0 and the last key of the curve - it is not allowed to move beyond this
			moveTimer = Mathf.Clamp(moveTimer, 0f, boostCurve.keys[boostCurve.length-1].time);
		} else {
			tempMoveSpeed = speedCurve.Evaluate(moveTimer);
			moveTimer += Time.deltaTime;
			//We clamp the movement between 0 and the last key of the curve - it is not allowed to move beyond this
			moveTimer = Mathf.Clamp(moveTimer, 0f, speedCurve.keys[speedCurve.length-1].time);
		}
		// Curve values are units per second, so multiplying by the frame time gives this frame's
		// distance.
		float moveSpeed = Time.deltaTime * tempMoveSpeed;

		//First the position is determined by moving towards the next waypoint
		while (Vector3.Distance(transform.position, waypoint) <= moveSpeed*1.1f && !endOfPath)
			GetNextWaypoint();

		transform.position = Vector3.MoveTowards(transform.position, waypoint, moveSpeed);

		//Smoothly adjusts the rotation of the object towards the direction of movement
		if (lookDirection != Vector3.zero)
			transform.rotation = Quaternion.Lerp (transform.rotation, Quaternion.LookRotation(lookDirection), Time.deltaTime * rotationSpeed);
	}

	private void GetNextWaypoint ()
	{
		//Check that the path exists
		if (path == null)
			return;

		//If we have reached the end of the path we stop
		if (pathProgress >= 1f)
		{
			startParticles.SetActive(false);
			
			//And also turn off the audio source volume so we don't worry about it
			if (audioSource != null)
			{
				audioSource.volume = 0f;
				audioSource.Stop();
			}
			
			endOfPath = true;
			return;
		}

		//Get the next waypoint in the path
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

		//Clamp the path progress from 0 to 1
		pathProgress = Mathf.Clamp(pathProgress, 0f, 1f);

		//Calculate the new forward direction for the player object
		lookDirection = waypoint - lastWaypoint;
	}

	//Called when the event trigger is activated by the player passing through it
	public void EventTrigger ()
	{
		//Do nothing if the boar run has already been triggered
		if (followPath)
			return;
		
		//Enable the effect
		startParticles.SetActive(true);
		
		//Start following the path
		followPath = true;
		//Reset the move timer ready for the object to pick up speed
		moveTimer = 0f;
		//Get the first waypoint
		GetNextWaypoint();
		
		//Start the music loop
		if (audioSource != null && startEffect != null)
		{
			PlaySoundEffect();
		}
		
		//Place the boar in the running animation state
		animator.SetTrigger("Run"); 
	}

	/// <summary>
	/// Nothing here clears boost, so once set the boost curve is used from then on.
	/// </summary>
	public void Boost()
	{
		boost = true;
		//Reset the move timer ready for the object to pick up speed
		moveTimer = 0f;
	}
	
	public void PlaySoundEffect()
	{
		if (startEffect != null)
		{
			audioSource.PlayOneShot(startEffect.audioClip, startEffect.volume);
			// Random.Range with ints excludes the upper bound, so this is 0 or 1 and the sound
			// doubles half the time, 0.2 seconds apart.
			if (Random.Range(0,2) == 1)
			{
				Invoke("DoubleSoundEffect", 0.2f);
			}
		}
	}
	
	private void DoubleSoundEffect()
	{
		if (startEffect != null)
		{
			audioSource.PlayOneShot(startEffect.audioClip, startEffect.volume);
		}
	}
}
