/*
 * Holds the active mobile VR platform and shared flags, which other scripts read through instance.
 * At Awake it destroys the object lists of the other platforms. On GearVR it listens for headset
 * mount events that resume and pause time and audio; on the others it quits on Escape.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlatformSettings : MonoBehaviour {

	public MobilePlatform platform { get; private set; }

	public bool platformRequirementsPassed { get; set; }
	public bool gamePaused { get; private set; }

	public List<GameObject> daydreamGameObjects;
	public List<GameObject> gearvrGameObjects;
	public List<GameObject> cardboardGameObjects;

	public System.EventHandler HMDMounted;
	public System.EventHandler HMDUnmounted;

	[SerializeField] private MobilePlatform debugPlatform;

	private static PlatformSettings _instance;
	public static PlatformSettings instance { 
		get { 
			if(_instance == null)
				_instance = FindObjectOfType<PlatformSettings>();
			return _instance; 
		}
	}

	void Awake() {
		// platform is assigned GearVR here, so only the first branch runs with this code.
		platform = MobilePlatform.GearVR;

		if(platform == MobilePlatform.GearVR) {
			// Starts false on GearVR so EntitlementCheck can set it after its check; the other
			// platforms pass immediately.
			platformRequirementsPassed = false;
			foreach( GameObject go in daydreamGameObjects )
				Destroy ( go );
			foreach( GameObject go in cardboardGameObjects )
				Destroy( go );		

			OVRManager.HMDMounted += OnHMDMounted;
			OVRManager.HMDUnmounted += OnHMDUnmounted;
		} else if(platform == MobilePlatform.Daydream) {
			platformRequirementsPassed = true;
			foreach( GameObject go in gearvrGameObjects )
				Destroy ( go );
			foreach( GameObject go in cardboardGameObjects )
				Destroy( go );

			Input.backButtonLeavesApp = true;
		} else {
			platformRequirementsPassed = true;
			foreach( GameObject go in gearvrGameObjects )
				Destroy ( go );
			foreach( GameObject go in daydreamGameObjects )
				Destroy( go );

			Input.backButtonLeavesApp = true;
		}
	}

	void Update() {
		if(platform == MobilePlatform.Daydream || platform == MobilePlatform.Cardboard) {
			if(Input.GetKeyDown(KeyCode.Escape)) {
				Application.Quit();
			}
		}
	}

	private void OnHMDMounted() {
		if(HMDMounted != null)
			HMDMounted(this, null);

		ResumeGame();
	}

	private void OnHMDUnmounted() {
		if(HMDUnmounted != null)
			HMDUnmounted(this, null);

		PauseGame();
	}

	private void PauseGame() {
		gamePaused = true;
		AudioListener.pause = true;
		// A timeScale of 0 makes Time.deltaTime 0, which freezes deltaTime-driven logic such as
		// GazeButton dwell; unscaled time still runs.
		Time.timeScale = 0;
	}

	private void ResumeGame() {
		gamePaused = false;
		AudioListener.pause = false;
		Time.timeScale = 1;
	}
}
