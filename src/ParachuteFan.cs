/*
 * Plays a looping fan sound whose pitch follows one of three curves when the fan starts, is
 * damaged or stops, and then wanders randomly around the pitch the curve ended on. Start and
 * damage requests are ignored while a curve is running; a stop first cancels any running curve.
 */
using UnityEngine;
using System.Collections;

public class ParachuteFan : MonoBehaviour
{
    public AnimationCurve startCurve;
    public AnimationCurve damageCurve;
    public AnimationCurve stopCurve;

    public float pitchLift = 0.2f;
    public float liftSpeed = 3.0f;

    AudioSource audioSource;

    bool pitchInProgress;

    float pitchBase;
    float desiredPitch;

    void Start()
    {
        audioSource = GetComponent<AudioSource>();
        if (audioSource != null)
        {
            audioSource.Stop();
        }

        pitchInProgress = false;
        desiredPitch = 0.0f;
        pitchBase = 0.0f;
    }

    void Update()
    {
        RandomPitchLift();
    }

    private void RandomPitchLift()
    {
        if (audioSource == null || !audioSource.isPlaying || pitchInProgress)
            return;


        if (Mathf.Abs(audioSource.pitch - desiredPitch) < 0.01f)
        {
            // Each time the pitch gets within 0.01 of the current target, a new target is drawn in
            // pitchBase ± pitchLift.
            desiredPitch = pitchBase + Random.Range(-pitchLift, pitchLift);
        }

        audioSource.pitch = Mathf.Lerp(audioSource.pitch, desiredPitch, Time.deltaTime * liftSpeed);
    }

    public void StartFan()
    {
        if (audioSource == null || pitchInProgress)
            return;


        audioSource.loop = true;
        audioSource.Play();

        StartCoroutine(SetPitch(startCurve));
    }

    public void StopFan()
    {
        if (audioSource == null)
            return;

        // Cancelling here lets the stop curve take over mid-start or mid-damage; SetPitch sets
        // pitchInProgress again.
        StopAllCoroutines();

        audioSource.loop = true;
        audioSource.Play();

        StartCoroutine(SetPitch(stopCurve));
    }

    public void DamageFan()
    {
        if (audioSource == null || pitchInProgress)
            return;


        audioSource.loop = true;
        audioSource.Play();

        StartCoroutine(SetPitch(damageCurve));
    }

    IEnumerator SetPitch(AnimationCurve curve)
    {
        pitchInProgress = true;

        float currentTime = 0.0f;
        while (currentTime < curve.keys[curve.length - 1].time)     // length returns amount of keys
        {
            // While paused, the curve time is frozen but the loop keeps yielding every frame.
            if (!PlatformSettings.instance.gamePaused)
            {
                float newPitch = curve.Evaluate(currentTime);
                currentTime += Time.deltaTime;

                audioSource.pitch = newPitch;
            }

            yield return new WaitForEndOfFrame();
        }

        audioSource.pitch = curve.Evaluate(currentTime);

        // A curve ending at 0 stops the sound, which also ends the random wander, since that needs
        // isPlaying.
        if (audioSource.pitch == 0)
        {
            audioSource.Stop();
        }

        // The final pitch becomes the centre of the random wander: a start curve ending at 1 with
        // pitchLift 0.2 gives targets between 0.8 and 1.2.
        pitchBase = desiredPitch = audioSource.pitch;

        pitchInProgress = false;
    }
}
