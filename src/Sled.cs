/*
 * Plays the sled's looping slide sound and particle effects while sliding. It also bends the pitch
 * from the public speed and steer values. StartSlide and StopSlide switch this on and off;
 * SledController writes speed every frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class Sled : MonoBehaviour {

    public List<ParticleSystem> effects;
    public AudioClip stopSound;
    public AudioSource sledAudioSource;
    public float steerPitchMod = 5f;
    public float speedPitchMod = 0.2f;
    public float pitchChangeSpeed = 3f;

    private float desiredPitch;
    private bool updatePitch;

    [HideInInspector]
    public float steer;
    [HideInInspector]
    public float speed;

    void Start () {
        updatePitch = false;
        sledAudioSource.loop = true;
        sledAudioSource.Stop();
        foreach (ParticleSystem part in effects) {
            part.Stop();
        }
    }

    void Update () {
        if (updatePitch) {
            // With the defaults, speed 10 and steer 0.1 give 10 × 0.2 + 0.1 × 5 = 2.5. The pitch
            // then eases toward it at pitchChangeSpeed.
            desiredPitch = speed * speedPitchMod + steer * steerPitchMod;
            sledAudioSource.pitch = Mathf.Lerp(sledAudioSource.pitch, desiredPitch, Time.deltaTime * pitchChangeSpeed);
        }
    }

    public void StartSlide(bool isLandSound) {
        sledAudioSource.Play();
        // The loop starts at pitch 0 and rises. The desiredPitch of 1 set here only holds until
        // Update recomputes it.
        sledAudioSource.pitch = 0f;
        desiredPitch = 1f;

        if (isLandSound) {
            // On landing, pitch is set to 1 so the stop sound plays at normal pitch. The loop then
            // eases on from 1.
            sledAudioSource.pitch = 1f;
            sledAudioSource.PlayOneShot(stopSound);
        }

        foreach(ParticleSystem part in effects) {
            part.Play();
        }
        updatePitch = true;
    }

    public void StopSlide() {
        updatePitch = false;
        sledAudioSource.Stop();
        // Pitch goes back to 1 so later sounds from this source are not played at the slide pitch.
        sledAudioSource.pitch = 1f;
        foreach (ParticleSystem part in effects) {
            part.Stop();
        }
    }
}
