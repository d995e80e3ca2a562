/*
 * Drives the player handcar's run from launch to crash. HandcarGameMode calls Init with the chosen
 * path, and Update only does its per-frame work after that: launch input, the held trigger passed
 * to HandcarPlayer as break input, and engine pitch, break audio and break particles kept in step
 * with the player. The state moves Start, Ready, Move on trigger presses, each gated by camera
 * fades, and to Dead on any collision. Trigger volumes along the track reach OnTriggerEnter, which
 * either ends the run or forwards their named command.
 */
using System;
using UnityEngine;

public class HandcarController : MonoBehaviour
{
    public HandcarPlayer player;
    public Transform positionOnHandcar;

    public float startSpeed;
    public float startAcceleration;

    public CameraEffectsHandler mainCamera;
    public CameraEffectsHandler collisionCamera;

    public float audioPitchScale;
    public AudioClipData collisionEffect;
    public AudioClipData impactEffect;

    public ParticleSystem breakEffect;
    public AudioSource breakAudioSource;
    public AnimationCurve breakAudioVolumeCurve;
    /// <summary>
    /// Seconds the break sound has been playing, used as the input to breakAudioVolumeCurve; it
    /// resets each time that sound restarts.
    /// </summary>
    private float breakAudioVolumeTimer = 0.0f;

    private HandcarPlayerState state;
    private AudioSource audioSource;

    /// <summary>
    /// Set only by Init, so the handcar ignores all input until a path has been assigned.
    /// </summary>
    private bool inited;

    void Start()
    {
        state = HandcarPlayerState.Start;
        collisionCamera.gameObject.SetActive(false);

        mainCamera.FadeScreen("FadeIn");

        audioSource = GetComponent<AudioSource>();

        if (breakAudioSource != null)
        {
            breakAudioSource.Stop();
            breakAudioSource.loop = true;
            breakAudioSource.pitch = 1.0f;
            breakAudioVolumeTimer = 0.0f;
        }

        if (breakEffect != null)
        {
            breakEffect.Stop();
            breakEffect.Clear();
        }
    }

    public void Init(BezierPath path)
    {
        // Passes this object as the player's controller with a fixed path step; at 0.0003 per
        // waypoint the path is sampled about 3,334 times between 0 and 1.
        player.Init(gameObject, path, 0.0003f);
        inited = true;
    }

    void Update()
    {
        if (inited == false)
        {
            return;
        }

        LaunchPlayer();

        UpdateInput();
        UpdateAudioPitch();
        UpdateBreakEffect();
    }

    void OnTriggerEnter(Collider collider)
    {
        // The collider's layer bit must be set in obstacleLayers, e.g. layer 9 gives 512, and 512
        // & mask equals 512 only if layer 9 is in the mask; obstacles skip the named-trigger
        // handling.
        if((player.obstacleLayers & (1 << collider.gameObject.layer)) == (1 << collider.gameObject.layer))
        {
            CollisionOccurred();
            return;
        }

        EventTrigger eventTrigger = collider.gameObject.GetComponent<EventTrigger>();

        if(eventTrigger != null)
        {
            // Each EventTrigger names one command, which decides which param field is read; an
            // unmatched name is ignored.
            if(eventTrigger.triggerName == "SetSpeed")
            {
                player.SetSpeed(eventTrigger.paramVector2.x, eventTrigger.paramVector2.y);
            }
            else if(eventTrigger.triggerName == "SetBreak")
            {
                player.SetBreaking(eventTrigger.paramFloat);
            }
            else if(eventTrigger.triggerName == "SetRollSpeed")
            {
                player.SetRollSpeed(eventTrigger.paramFloat);
            }
            else if(eventTrigger.triggerName == "SetFollowRotation")
            {
                player.SetFollowRotation(eventTrigger.paramFloat);
            }
            else if(eventTrigger.triggerName == "LevelEvent")
            {
                if(eventTrigger.paramGameObject != null)
                {
                    // DontRequireReceiver lets the target lack an EventTrigger method;
                    // DisableObject, the traps and HandcarRoadrunner each define one.
                    eventTrigger.paramGameObject.SendMessage("EventTrigger", SendMessageOptions.DontRequireReceiver);
                }
            }
            else if(eventTrigger.triggerName == "Trap")
            {
                CollisionOccurred();
            }
            else if(eventTrigger.triggerName == "SetAudio")
            {
                if(eventTrigger.paramFloat > 0.0f)
                {
                    audioSource.Play();
                }
                else
                {
                    audioSource.Stop();
                }
            }
            else if(eventTrigger.triggerName == "ImpactEffect")
            {
                audioSource.PlayOneShot(impactEffect.audioClip, impactEffect.volume);
            }
            else if(eventTrigger.triggerName == "Tutorial")
            {
                if(TutorialHandler.instance != null)
                {
                    TutorialHandler.instance.NextEntry();
                }
            }
            else if(eventTrigger.triggerName == "EndOfLevel")
            {
                if(HandcarGameMode.instance != null)
                {
                    HandcarGameMode.instance.returnToMenu = true;
                }
            }
            else if(eventTrigger.triggerName == "EnemySound")
            {
                if(eventTrigger.paramGameObject != null)
                {
                    eventTrigger.paramGameObject.SendMessage("PlaySoundEffect", SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    private void LaunchPlayer()
    {
        // getTriggerDown is the press edge, so one press moves the launch forward by at most one
        // step.
        if (ControllerHandler.instance.getTriggerDown)
        {
            if (InGameMenuObject.instance != null)
            {
                // While the in-game menu is open, a press leaves the level instead of launching;
                // returnToMenu is set first so ReturnToMenu loads the menu scene rather than
                // reloading this one.
                if (InGameMenuObject.instance.isActive)
                {
                    if (HandcarGameMode.instance != null)
                    {
                        HandcarGameMode.instance.returnToMenu = true;
                        HandcarGameMode.instance.ReturnToMenu();
                    }
                    return;
                }
            }

            if (state == HandcarPlayerState.Start)
            {
                if (InGameMenuObject.instance != null)
                {
                    InGameMenuObject.instance.onStart = false;
                }

                // The state becomes Ready only if FadeScreen accepted the fade; HandcarReady then
                // runs when the screen is fully black, so the camera move happens out of sight.
                if (mainCamera.FadeScreen("FadeOutIn"))
                {
                    state = HandcarPlayerState.Ready;
                    mainCamera.OnScreenBlack += new EventHandler(HandcarReady);
                }
            }
            else if (state == HandcarPlayerState.Ready)
            {
                // A press during the fade is ignored; the run starts only after the fade has
                // ended.
                if (mainCamera.fadeInProgress == false)
                {
                    state = HandcarPlayerState.Move;
                    HandcarStart();
                }
            }
        }
    }

    private void HandcarReady(object sender, EventArgs e)
    {
        // Unsubscribes first so the handler runs once; a new delegate for the same method removes
        // the earlier subscription.
        mainCamera.OnScreenBlack -= new EventHandler(HandcarReady);
        mainCamera.transform.parent.position = positionOnHandcar.position;

        if(TutorialHandler.instance != null)
        {
            TutorialHandler.instance.NextEntry();
        }
    }

    private void UpdateInput()
    {
        player.SetInput(ControllerHandler.instance.getTrigger);
    }

    private void HandcarStart()
    {
        if(state != HandcarPlayerState.Move)
        {
            return;
        }
        // FollowPath(true) loads the first waypoint, and SetSpeed sets the target speed the player
        // eases toward each frame.
        player.FollowPath(true);
        player.SetSpeed(startSpeed, startAcceleration);
        if (audioSource != null)
        {
            audioSource.loop = true;
            audioSource.Play();
        }

        if(TutorialHandler.instance != null)
        {
            TutorialHandler.instance.NextEntry();
        }
    }

    private void UpdateAudioPitch()
    {
        if(player.followPath == false)
        {
            return;
        }

        if(audioSource != null)
        {
            if (audioSource.isPlaying)
            {
                audioSource.pitch = player.currentSpeed * audioPitchScale;
            }
        }

        if(breakAudioSource != null)
        {
            if(player.breaking == true)
            {
                if(breakAudioSource.isPlaying == false)
                {
                    breakAudioVolumeTimer = 0.0f;
                    breakAudioSource.Play();
                }

                // Volume follows the curve over time since breaking began; the timer is clamped at
                // the last key's time, so the volume then holds the curve's end value.
                breakAudioSource.volume = breakAudioVolumeCurve.Evaluate(breakAudioVolumeTimer);
                breakAudioVolumeTimer += Time.deltaTime;
                breakAudioVolumeTimer = Mathf.Clamp(breakAudioVolumeTimer, 0.0f, breakAudioVolumeCurve.keys[breakAudioVolumeCurve.length - 1].time);
            }
            else
            {
                if(breakAudioSource.isPlaying == true)
                {
                    breakAudioSource.Stop();
                }
            }
        }
    }

    private void UpdateBreakEffect()
    {
        if(breakEffect == null)
        {
            return;
        }

        // Started and stopped only when the state changes, so the system is not restarted every
        // frame.
        if(player.breaking == true)
        {
            if(breakEffect.isPlaying == false)
            {
                breakEffect.Play();
            }
        }
        else
        {
            if(breakEffect.isPlaying == true)
            {
                breakEffect.Stop();
            }
        }
    }

    public void CollisionOccurred()
    {
        // The Dead check makes the crash run once even when several obstacles or traps are hit.
        if (state == HandcarPlayerState.Dead)
        {
            return;
        }

        player.FollowPath(false);
        // An acceleration of 1000 makes the Lerp factor reach 1 at normal frame times, so speed
        // drops to 0 at once; a ratio of 0 also clears breakable.
        player.SetSpeed(0.0f, 1000.0f);
        player.SetBreaking(0.0f);
        mainCamera.FadeScreen("FadeOutFast");
        mainCamera.OnFadeFinished += new EventHandler(SwitchToCollisionCamera);
        state = HandcarPlayerState.Dead;
        if(audioSource != null)
        {
            if (breakAudioSource != null)
            {
                breakAudioSource.Stop();
            }
            audioSource.Stop();
            // Pitch and volume are reset so the collision clip plays at its own pitch rather than
            // the speed-scaled one.
            audioSource.volume = 1.0f;
            audioSource.pitch = 1.0f;
            if (collisionEffect != null)
            {
                audioSource.PlayOneShot(collisionEffect.audioClip, collisionEffect.volume);
            }
        }
    }

    private void SwitchToCollisionCamera(object sender, EventArgs e)
    {
        mainCamera.OnFadeFinished -= new EventHandler(SwitchToCollisionCamera);
        mainCamera.ChangeCamera(collisionCamera.gameObject);
    }
}
