/*
 * Shows one tutorial entry at a time by fading its Text alpha up to alpha and the others to zero,
 * plus a separate get-ready entry. HandcarController advances it with NextEntry at launch steps
 * and on Tutorial triggers; once currentEntry passes the end of the list, every entry fades out.
 * Fades run as coroutines in fixed steps and hold while the game is paused.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialHandler : MonoBehaviour
{
    public List<GameObject> tutorialEntries;
    public GameObject getReady;

    private int currentEntry = 0;
    /// <summary>
    /// Latest target alpha for each entry; an older fade coroutine exits as soon as a newer one
    /// changes the target.
    /// </summary>
    private Dictionary<GameObject, float> fadeTargets = new Dictionary<GameObject, float>();

    public float alpha = 0.7f;
    public float fadeSpeed = 5.0f;

    private static TutorialHandler _instance;
    public static TutorialHandler instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<TutorialHandler>();
            }
            return _instance;
        }
    }

    void Start()
    {
        SetCurrentEntry();
        SetGetReady(false);
    }

    void Update()
    {

    }

    public void SetGetReady(bool enable)
    {
        if(getReady == null)
        {
            return;
        }
        
        if (enable)
        {
            StartCoroutine(Fade(getReady, alpha));
        }
        else
        {
            StartCoroutine(Fade(getReady, 0.0f));
        }
    }

    public void NextEntry()
    {
        currentEntry += 1;
        SetCurrentEntry();
    }

    private void SetCurrentEntry()
    {
        for(int i = 0; i < tutorialEntries.Count; i++)
        {
            if(i == currentEntry)
            {
                StartCoroutine(Fade(tutorialEntries[i], alpha));
            }
            else
            {
                StartCoroutine(Fade(tutorialEntries[i], 0.0f));
            }
        }
    }

    private IEnumerator Fade(GameObject entry, float alpha)
    {
        // An entry without a Text finishes at once.
        Text text = entry.GetComponentInChildren<Text>();
        fadeTargets[entry] = alpha;

        if(text != null)
        {
            // Each step closes fixedDeltaTime × fadeSpeed of the gap, e.g. 0.02 × 5 = 10%; within
            // 0.05 of the target it snaps so the loop can end.
            while (text.color.a != alpha && fadeTargets[entry] == alpha)
            {
                if (!PlatformSettings.instance.gamePaused)
                {
                    text.color = Color.Lerp(text.color, new Color(text.color.r, text.color.g, text.color.b, alpha), Time.fixedDeltaTime * fadeSpeed);

                    if (Mathf.Abs(text.color.a - alpha) < 0.05f)
                    {
                        text.color = new Color(text.color.r, text.color.g, text.color.b, alpha);
                    }
                }
                yield return new WaitForFixedUpdate();
            }
        }
    }
}
