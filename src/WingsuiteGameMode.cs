using UnityEngine;

public class WingsuiteGameMode : MonoBehaviour 
{
    [SerializeField]
    string menuScene;

    [SerializeField]
    UnityEngine.Audio.AudioMixer audioMixer;

    private static WingsuiteGameMode _instance;
    public static WingsuiteGameMode instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<WingsuiteGameMode>();

            return _instance;
        }
    }

    [HideInInspector]
    public bool returnToMenu = false;

    public void SetAudioMixerSnapshot(bool collision)
    {
        if (audioMixer == null)
            return;


        UnityEngine.Audio.AudioMixerSnapshot[] snapshots = new UnityEngine.Audio.AudioMixerSnapshot[2] { audioMixer.FindSnapshot("Base"), audioMixer.FindSnapshot("Collision") };
        float[] weights = new float[2] { collision ? 0 : 1, collision ? 1 : 0 };

        audioMixer.TransitionToSnapshots(snapshots, weights, 0.2f);
    }

    public void ReturnToMenu()
    {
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
