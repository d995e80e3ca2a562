/*
 * Sets up the handcar level. On Start it turns off vSync, targets 60 fps, sets the base audio mix,
 * and picks one of the paths at random, initialising the HandcarController with that path's
 * BezierPath and deactivating the others. Other scripts reach it through the cached instance
 * property and set returnToMenu before ReturnToMenu chooses between reloading the level and
 * loading the menu scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class HandcarGameMode : MonoBehaviour
{
    [SerializeField]
    private string menuScene;
    [SerializeField]
    private AudioMixer audioMixer;
    [HideInInspector]
    public bool returnToMenu;
    public List<GameObject> paths;

    private static HandcarGameMode _instance;
    public static HandcarGameMode instance
    {
        get
        {
            // Looks the object up in the scene and caches it; if none exists it returns null and
            // looks again on the next access.
            if(_instance == null)
            {
                _instance = FindObjectOfType<HandcarGameMode>();
            }
            return _instance;
        }
    }

    void Start()
    {
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 60;
        SetAudioMixerSnapshot(false);

        returnToMenu = false;
        InitLevel();
    }

    void Update()
    {
        
    }

    public void SetAudioMixerSnapshot(bool collision)
    {
        if (audioMixer == null)
        {
            return;
        }
        AudioMixerSnapshot[] snapshots = new AudioMixerSnapshot[2];
        snapshots[0] = audioMixer.FindSnapshot("Base");
        snapshots[1] = audioMixer.FindSnapshot("Collision");

        // A collision gives weights {0, 1} and no collision gives {1, 0}; the mix blends to them
        // over 0.2 seconds.
        float weightBase = collision == true ? 0.0f : 1.0f;
        float weightCollision = collision == true ? 1.0f : 0.0f;
        float[] weights = new float[2] {weightBase, weightCollision};
        audioMixer.TransitionToSnapshots(snapshots, weights, 0.2f);
    }


    public void ReturnToMenu()
    {
        // Without the flag, or with no menu scene set, the current scene reloads and the level
        // restarts.
        if (returnToMenu == false || menuScene == string.Empty)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }
        else
        {
            Debug.Log("Return to menu.");
            UnityEngine.SceneManagement.SceneManager.LoadScene(menuScene);
        }
    }

    private void InitLevel()
    {
        // The int overload of Random.Range excludes the max, so with 3 paths the index is 0, 1 or
        // 2.
        int randomPath = Random.Range(0, paths.Count);

        for (int i = 0; i < paths.Count; i++)
        {
            if (i == randomPath)
            {
                BezierPath path = paths[i].GetComponentInChildren<BezierPath>();
                if (path != null)
                {
                    HandcarController controller = FindObjectOfType<HandcarController>();
                    if (controller != null)
                    {
                        controller.Init(path);
                    }
                }
            }
            else
            {
                paths[i].SetActive(false);
            }
        }
    }
}
