/*
 * A scene-wide singleton for the parachute levels: it caps the frame rate at 60 with vsync off,
 * blends the audio mixer to its Base snapshot, and on ReturnToMenu reloads either the current
 * scene or the menu scene.
 */
using UnityEngine;

public class ParachuteGameMode : MonoBehaviour 
{
    [SerializeField]
    string menuScene;

    [SerializeField]
    UnityEngine.Audio.AudioMixer audioMixer;

    private static ParachuteGameMode _instance;
    public static ParachuteGameMode instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<ParachuteGameMode>();

            return _instance;
        }
    }

    [HideInInspector]
    public bool returnToMenu = false;

	void Start() 
    {
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 60;

        SetAudioMixerSnapshot(false);

        returnToMenu = false;
	}

	void Update() 
    {
	    
	}

    public void SetAudioMixerSnapshot(bool collision)
    {
        if (audioMixer == null)
            return;


        UnityEngine.Audio.AudioMixerSnapshot[] snapshots = new UnityEngine.Audio.AudioMixerSnapshot[2] { audioMixer.FindSnapshot("Base"), audioMixer.FindSnapshot("Collision") };
        // One snapshot gets full weight and the other zero, blended over 0.2 s.
        float[] weights = new float[2] { collision ? 0 : 1, collision ? 1 : 0 };

        audioMixer.TransitionToSnapshots(snapshots, weights, 0.2f);
    }

    public void ReturnToMenu()
    {
        // Without the returnToMenu flag, or with no menu scene set, the current level restarts
        // instead.
        if(!returnToMenu || menuScene == string.Empty)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }
        else
        {
            Debug.Log("Return to menu.");
            UnityEngine.SceneManagement.SceneManager.LoadScene(menuScene);
        }
    }
}
