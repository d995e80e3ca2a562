using UnityEngine;
using System.Linq;

public class HanggliderController : MonoBehaviour
{
	//Animation curve defining speed of the player along the path
	//The x-axis is measure in time and the y-axis defines the speed
	public AnimationCurve moveSpeedCurve;

	public HanggliderPlayer player;
	public Transform launchPos;
	public GameObject hanggliderBase;
	public GameObject hangglider;
	public CameraEffectsHandler mainCamera;
	public CameraEffectsHandler collisionCamera;

	public AudioClipData collisionEffect;

	private HanggliderPlayerState state;
	private float moveTimer;
	public BezierPath path;
	
	private AudioSource audioSource;
	private float volumeSpeedScale;

	// Use this for initialization
	void Start ()
	{
		//Set game state to start
		state = HanggliderPlayerState.Start;
		//Set the player to follow the path
		player.Init(gameObject, path, 0.001f);
		
		//Set defaults
		hangglider.SetActive(false);
		hanggliderBase.SetActive(true);
		collisionCamera.gameObject.SetActive(false);
		
		//Start the camera
		mainCamera.FadeScreen("FadeIn");
		
		//Try to get an audio source from this game object to adjust volume
		audioSource = GetComponent<AudioSource>();
		
		//Get the maximum key value in the ease curve - this equates to the top speed of the hang glider
		//Speed is also directly correlated to volume, where 0 is mute and max speed is max volume so use
		//this value to determine the volume scale on the audio source
		float maxKeyValue = moveSpeedCurve.keys.ToList().Max(i => i.value);
		// Volume is speed times this scale, so top speed plays at 1. A curve peaking at 4 gives a
		// scale of 0.25. An empty curve makes Max throw, and a peak of 0 makes the scale infinite.
		volumeSpeedScale = 1f / maxKeyValue;
	}

	// Update is called once per frame
	void Update ()
	{
		// LaunchPlayer runs first, so a launch that resets moveTimer takes effect before
		// UpdateMoveSpeed in the same frame.
		LaunchPlayer();
		UpdateInput();
		UpdateMoveSpeed();
	}

	void OnTriggerEnter (Collider collider)
	{
		//Check to see if we hit an event trigger
		EventTrigger eventTrigger = collider.gameObject.GetComponent<EventTrigger>();
		if (eventTrigger != null)
		{
			//Switch based on the name of the trigger (we can have multiple triggers but using the same script) and apply parameters if they exist
			
			//Sets the max rotation and distance from the path
			if (eventTrigger.triggerName == "SetSteering")
			{
				// paramVector2 holds the distance limits, and the x and y of paramVector hold the
				// rotation limits.
				player.SetSteeringParameters(eventTrigger.paramVector2, new Vector2(eventTrigger.paramVector.x, eventTrigger.paramVector.y));
				if (eventTrigger.paramFloat > 0)
				{
					//Updates the current actual input joystick position relative to the orientation for smoother transitions
					ControllerHandler.instance.relativeJoyRot = ControllerHandler.instance.orientation;
				}
			}
			//Moves object along pre-determined path or rotation
			else if (eventTrigger.triggerName == "LevelEvent")
			{
				if (eventTrigger.paramGameObject != null)
				{
					// SendMessage finds the method by name, and with DontRequireReceiver a target
					// without that method is ignored silently.
					eventTrigger.paramGameObject.SendMessage("EventTrigger", SendMessageOptions.DontRequireReceiver);
				}
			}
			//Gives the player a boost
			else if (eventTrigger.triggerName == "Booster")
			{
				if (eventTrigger.paramGameObject != null)
				{
					eventTrigger.paramGameObject.SendMessage("Boost", SendMessageOptions.DontRequireReceiver);
				}
			}
			//This is a player trap trigger
			else if (eventTrigger.triggerName == "Trap")
			{
				CollisionOccurred();
			}
			//Event for the tutorial text
			else if (eventTrigger.triggerName == "Tutorial")
			{
				if (TutorialHandler.instance != null)
				{
					TutorialHandler.instance.NextEntry();
				}
			}
			else if (eventTrigger.triggerName == "EndOfLevel")
			{
				if (HanggliderGameMode.instance != null)
				{
					// Only the flag is set here; the scene changes later, when ReturnToMenu runs.
					HanggliderGameMode.instance.returnToMenu = true;
				}
			} else if (eventTrigger.triggerName == "EnemySound")
			{
				if (eventTrigger.paramGameObject != null)
				{
					eventTrigger.paramGameObject.SendMessage("PlaySoundEffect", SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}

	private void LaunchPlayer ()
	{
		//Launch is triggered by gazing on the object
		if (ControllerHandler.instance.getTriggerDown)
		{
			//If the menu pops up and the player gazes on the object again, then it should return to the menu
			if (InGameMenuObject.instance != null && InGameMenuObject.instance.isActive)
			{
				if (HanggliderGameMode.instance != null)
				{
					HanggliderGameMode.instance.returnToMenu = true;
					HanggliderGameMode.instance.ReturnToMenu();
				}
				return;
			}

			//This is the first time the object has been gazed upon
			if (state == HanggliderPlayerState.Start)
			{
				//Turn off the in game menu
				if (InGameMenuObject.instance != null)
				{
					InGameMenuObject.instance.onStart = false;
				}

				//Start the screen fade from black
				if (mainCamera.FadeScreen("FadeOutIn"))
				{
					//Change the state to ready to start the object on a new path
					state = HanggliderPlayerState.Ready;
					//We call the HanggliderReady function when the screen has completely faded to black
					mainCamera.OnScreenBlack += HanggliderReady;
				}
			} else if (state == HanggliderPlayerState.Ready)
			{
				// A press during the fade is ignored, so the glider cannot launch before
				// HanggliderReady has moved it to launchPos.
				if (mainCamera.fadeInProgress) return;

				//Upon second gaze on the object we call the HanggliderStart function to start the object on the path
				state = HanggliderPlayerState.Fly;
				HanggliderStart();
			}
		}
	}

	//Event function to setup the object when the camera screen is black so it is ready to fly down the mountain
	private void HanggliderReady (object sender, System.EventArgs e)
	{
		//Remove subsribed function from the event
		mainCamera.OnScreenBlack -= HanggliderReady;
		
		//Reset the player position
		player.transform.position = launchPos.position;
		//Enable the hang glider
		hangglider.SetActive(true);
		hanggliderBase.SetActive(false);
		
		//First tutorial step - player is desired to launch themselvesfrom the object
		if (TutorialHandler.instance != null)
		{
			TutorialHandler.instance.NextEntry();
		}
	}

	//Issue input from the player to the player object
	private void UpdateInput ()
	{
		Vector2 input = ControllerHandler.instance.joystickInput;
		
		player.SetInput(input);
	}

	//Issues a new move speed to the player object based on the animation curve which is evaluated over time
	private void UpdateMoveSpeed ()
	{
		//This function is irrelevant if the object is not flying
		if (state != HanggliderPlayerState.Fly)
			return;

		//Clamp the animation curve which defines the ease of the player along the path
		moveTimer = Mathf.Clamp(moveTimer, 0f, moveSpeedCurve.keys[moveSpeedCurve.length-1].time);
		
		//Get the new move speed based on the animation curver
		float tempMoveSpeed = moveSpeedCurve.Evaluate(moveTimer);
		
		//Update the move speed in the path following component
		player.SetSpeed(tempMoveSpeed);
		
		//Move the timer forward
		moveTimer += Time.deltaTime;
		
		//Adjust the traveling sound effect of the wind using a scaled version of the current speed of the object
		if (audioSource != null)
		{
			audioSource.volume = tempMoveSpeed * volumeSpeedScale;
		}
	}

	//Prepares the player object to fly along the path
	private void HanggliderStart ()
	{
		//Can only follow a path when the player is ready to fly
		if (state != HanggliderPlayerState.Fly)
			return;

		//Prepare the player object to fly
		player.FollowPath(true);

		//Initialise forward local position and direction
		player.SetSteeringParameters(Vector2.zero, Vector2.zero);
		//Reset the move timer
		moveTimer = 0f;
		
		//Look loop the sound and play it back, if it exists
		if (audioSource != null)
		{
			audioSource.loop = true;
			audioSource.Play();
		}
		
		//Start tutorial step 2 - player is asked to move their head in the direction they want to travel
		if (TutorialHandler.instance != null)
		{
			TutorialHandler.instance.NextEntry();
		}
	}

	/// <summary>
	/// Also reached by name from HanggliderPlayer through SendMessage. FollowPath(false) stops that
	/// player's collision checks, so the message does not keep arriving every frame.
	/// </summary>
	public void CollisionOccurred ()
	{
		//Stop the player object
		player.FollowPath(false);
		player.SetSteeringParameters(Vector2.zero, Vector2.zero);
		
		//Fade the camera screen camera really fast so the collision camera can be used to show a more impactful collision event
		//By default the player would fall to the ground and continue to move along some small distance with the terrain distracting the player and looking a bit untidy
		mainCamera.FadeScreen("FadeOutFast");
		//When the screen is completely black the function SwitchToCollisionCamera is called
		mainCamera.OnFadeFinished += SwitchToCollisionCamera;
		
		//Stop the player being able to do anything when crashed
		state = HanggliderPlayerState.Dead;
		
		//If the audio source exists then turn off the flying noise and play the collision effect
		if (audioSource != null)
		{
			audioSource.Stop();
			// The wind volume was scaled to speed. Resetting it to 1 lets the collision clip play
			// at its own volume, since PlayOneShot scales by the source volume.
			audioSource.volume = 1f;
			if (collisionEffect != null)
			{
				audioSource.PlayOneShot(collisionEffect.audioClip, collisionEffect.volume);
			}
		}
	}

	//Event function called when the screen fade has finished and is completely black
	private void SwitchToCollisionCamera (object sender, System.EventArgs e)
	{
		//Remove subscribed function from the event
		mainCamera.OnFadeFinished -= SwitchToCollisionCamera;
		
		//Make the camera a child of the collision camera game object, which is already positioned in a cool spot, to display a cool crash camera effect
		mainCamera.ChangeCamera(collisionCamera.gameObject);
	}
}
