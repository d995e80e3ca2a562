/*
 * Sets up the level's frame rate and audio, and decides which scene loads next. On start it picks
 * the base mixer snapshot and fades listener volume up from silence. EndOfLevel sets returnToMenu
 * and schedules ReturnToMenu 12 seconds later. ReturnToMenu loads menuScene when that flag is set
 * and the name is not empty, and otherwise reloads the active scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

public class ChristmasGameMode : MonoBehaviour {

    [SerializeField]
    private string menuScene;
    [SerializeField]
    private AudioMixer audioMixer;
    [HideInInspector]
    public bool returnToMenu;
    private static ChristmasGameMode _instance;

    /// <summary>
    /// Finds the component in the scene on first use and caches it. It returns null when none
    /// exists, so callers check for null.
    /// </summary>
    public static ChristmasGameMode instance {
        get {
            if (_instance == null)
                _instance = FindObjectOfType<ChristmasGameMode>();
            return _instance;
        }
    }

    void Start () {
        // vSync has to be off for targetFrameRate to take effect.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 60;
        SetAudioMixerSnapshot(false);
        returnToMenu = false;
        AudioListener.volume = 0f;
        FadeVolume(1f);
    }

    void Update () {

    }

    public void FadeVolume(float targetVol) {
        StartCoroutine(FadeVolumeCo(targetVol));
    }

    IEnumerator FadeVolumeCo(float targetVol) {
        // Each step closes deltaTime × 0.6 of the remaining gap, so the volume approaches the
        // target more and more slowly. The 0.03 snap below is what ends the loop. At 60 fps, going
        // from 0 toward 1, the first step is about 0.01.
        while (AudioListener.volume != targetVol) {
            AudioListener.volume = Mathf.Lerp(AudioListener.volume, targetVol, Time.deltaTime * 0.6f);
            yield return new WaitForFixedUpdate();
            if (Mathf.Abs(AudioListener.volume - targetVol) < 0.03f) {
                AudioListener.volume = targetVol;
            }
        }
    }

    public void SetAudioMixerSnapshot(bool collision) {
        if (audioMixer == null)
            return;
        AudioMixerSnapshot[] snapshots = new AudioMixerSnapshot[2];
        snapshots[0] = audioMixer.FindSnapshot("Base");
        snapshots[1] = audioMixer.FindSnapshot("Collision");
        float[] weights = new float[2];
        // The weights are exclusive: false gives Base 1 and Collision 0, true the reverse. The mix
        // blends to them over 0.2 seconds.
        weights[0] = collision ? 0f : 1f;
        weights[1] = collision ? 1f : 0f;
        audioMixer.TransitionToSnapshots(snapshots, weights, 0.2f);
    }

    public void ReturnToMenu() {
        if (returnToMenu && menuScene != string.Empty) {
            Debug.Log("Return to menu.");
            SceneManager.LoadScene(menuScene);
        } else {
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }
    }

    public void EndOfLevel() {
        returnToMenu = true;
        Invoke("ReturnToMenu", 12f);
    }
}
