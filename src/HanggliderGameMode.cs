using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

public class HanggliderGameMode : MonoBehaviour
{
	[SerializeField] private string menuScene;
	[SerializeField] AudioMixer audioMixer;
	
	[HideInInspector] public bool returnToMenu;
	
	//----------------------------------------
	//	Singleton Code
	//----------------------------------------
	
	private static HanggliderGameMode _instance;
	/// <summary>
	/// Looks up the scene object on first use, and again whenever the cached one is null or
	/// destroyed. It returns null when the scene has none, which callers check.
	/// </summary>
	public static HanggliderGameMode instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<HanggliderGameMode>();
			}
			
			return _instance;
		}
	}
	
	//----------------------------------------
	//	Setup
	//----------------------------------------
	
	void Start ()
	{
		//Set VSYNC and frame rate. These two functions combined appear to smooth the visuals in the VR demo.
		QualitySettings.vSyncCount = 0;
		Application.targetFrameRate = 60;
		
		//Set the default audio mixer mode
		SetAudioMixerSnapshot(false);
		
		//Reset value
		returnToMenu = false;
	}

	void Update ()
	{
	}
	
	//Chnages between collision sound (crashing into an object) and the default
	public void SetAudioMixerSnapshot (bool collision)
	{
		if (audioMixer == null)
			return;
	
		//Get default and collision audio snapshots
		AudioMixerSnapshot[] snapshot = new AudioMixerSnapshot[2];
		snapshot[0] = audioMixer.FindSnapshot("Base");
		snapshot[1] = audioMixer.FindSnapshot("Collision");
			
		//This array takes in weighting values - for our purpose we should only have one snaphot active at a time
		float[] weighting = { collision ? 0f : 1f , collision ? 1f : 0f};
		
		//Set the new snaphot
		audioMixer.TransitionToSnapshots(snapshot, weighting, 0.2f);
	}
	
	//Loads the first screen
	public void ReturnToMenu ()
	{
		//Load the first scene if there is no menu defined
		if (!returnToMenu || menuScene == string.Empty)
		{
			SceneManager.LoadScene(SceneManager.GetActiveScene().name);
		} else
		{
			//Load the range selection scene
			Debug.Log("Return to menu.");
			SceneManager.LoadScene(menuScene);
		}
	}
}
