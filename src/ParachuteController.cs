/*
 * Runs the player through a parachute level as a state machine. A trigger press in Start fades the
 * screen and, once it is black, loads the player onto the catapult; a second press after the fade
 * launches it, and the CatapultRelease message switches to Fly and path following. Trigger volumes
 * the player enters are dispatched by name to open the parachute, change steering, fire level
 * events, act as traps, advance the tutorial or end the level. Each frame forwards joystick input
 * and sets the player's speed from a curve chosen by state. A collision ends the run and hands
 * over to a second camera after a fast fade.
 */
using UnityEngine;
using System;

public class ParachuteController : MonoBehaviour
{
    // internal
    private ParachutePlayerState state;
    private float moveTimer;

    // properties
    public AnimationCurve moveSpeedCurve;
    public AnimationCurve stopSpeedCurve;

    // assets
    public ParachutePlayer player;
    public Parachute parachute;
    public Catapult catapult;
    public GameObject fan;
    public Material parachuteNotOverlayedMat;
    public Renderer parachuteRenderer;
    public BezierPath path;

    public CameraEffectsHandler mainCamera;
    public CameraEffectsHandler collisionCamera;

    [SerializeField]
    public AudioClipData collisionEffect;

    [SerializeField]
    public AudioClipData parachuteDamageEffect;

    [SerializeField]
    public AudioClipData parachuteOpenEffect;

    AudioSource audioSource;

    void Start()
    {
        state = ParachutePlayerState.Start;

        player.Init(gameObject, path, 0.001f);

        // The collision camera stays off until SwitchToCollisionCamera hands over to it.
        collisionCamera.gameObject.SetActive(false);

        mainCamera.FadeScreen("FadeIn");

        audioSource = GetComponent<AudioSource>();
    }

    void Update()
    {
        // Input is forwarded every frame whatever the state; only the speed update depends on
        // state.
        LaunchPlayer();
        UpdateInput();

        UpdateMoveSpeed();
    }

    void OnTriggerEnter(Collider collider)
    {
        EventTrigger eventTrigger = collider.gameObject.GetComponent<EventTrigger>();
        if (eventTrigger != null)
        {
            // Names are compared in independent if blocks, but each is a different literal, so at
            // most one branch runs per trigger.
            if (eventTrigger.triggerName == "OpenParachute")
            {
                // Entering Parachute leaves moveTimer running, so the move speed curve continues
                // rather than restarting.
                state = ParachutePlayerState.Parachute;
                parachute.OpenParachute();

                player.SetSteeringParameters(eventTrigger.paramVector.x, eventTrigger.paramVector.y);

                // A positive paramFloat recalibrates steering by storing the controller's current
                // orientation as relativeJoyRot.
                if(eventTrigger.paramFloat > 0)
                {
                    ControllerHandler.instance.relativeJoyRot = ControllerHandler.instance.orientation;
                }

                fan.SendMessage("StartFan", SendMessageOptions.DontRequireReceiver);


                if (audioSource != null && parachuteOpenEffect != null)
                {
                    audioSource.PlayOneShot(parachuteOpenEffect.audioClip, parachuteOpenEffect.volume);
                }
            }

            if (eventTrigger.triggerName == "SetSteering")
            {
                player.SetSteeringParameters(eventTrigger.paramVector.x, eventTrigger.paramVector.y);
            }

            if (eventTrigger.triggerName == "LevelEvent")
            {
                if (eventTrigger.paramGameObject != null)
                {
                    eventTrigger.paramGameObject.SendMessage("EventTrigger", SendMessageOptions.DontRequireReceiver);
                }
            }
            
            
            if (eventTrigger.triggerName == "Trap")
            {
                // A trap is handled exactly like a collision.
                CollisionOccurred();
            }

            if (eventTrigger.triggerName == "Tutorial")
            {
                if (TutorialHandler.instance != null)
                {
                    TutorialHandler.instance.NextEntry();
                }
            }

            if (eventTrigger.triggerName == "EndOfLevel")
            {
                if (ParachuteGameMode.instance != null)
                {
                    // Only raises the flag; the menu scene is loaded when ReturnToMenu runs.
                    ParachuteGameMode.instance.returnToMenu = true;
                }
            }

            if (eventTrigger.triggerName == "EnemySound")
            {
                if (eventTrigger.paramGameObject != null)
                {
                    eventTrigger.paramGameObject.SendMessage("PlaySoundEffect", SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    private void LaunchPlayer()
    {
        if (ControllerHandler.instance.getTriggerDown)
        {
            // While the in-game menu is open, a press leaves the level instead of driving the
            // launch sequence.
            if (InGameMenuObject.instance != null && InGameMenuObject.instance.isActive)
            {
                if (ParachuteGameMode.instance != null)
                {
                    ParachuteGameMode.instance.returnToMenu = true;
                    ParachuteGameMode.instance.ReturnToMenu();
                }

                return;
            }

            if (state == ParachutePlayerState.Start)
            {
                if (InGameMenuObject.instance != null)
                {
                    InGameMenuObject.instance.onStart = false;
                }
                
                // The state changes only if the fade is accepted, so a refused fade leaves the
                // player in Start to try again.
                if (mainCamera.FadeScreen("FadeOutIn"))
                {
                    state = ParachutePlayerState.CatapultLoad;
                    mainCamera.OnScreenBlack += LoadCatapult;
                }
            }
            else if (state == ParachutePlayerState.CatapultLoad && !mainCamera.fadeInProgress)
            {
                // Reached only once the load fade has finished; presses during the fade are
                // ignored.
                state = ParachutePlayerState.CatapultLaunch;
                catapult.Launch();
            }
        }
    }

    private void LoadCatapult(object sender, EventArgs e)
    {
        mainCamera.OnScreenBlack -= LoadCatapult;

        // Hands the player transform to the catapult, which pins it to the launch pad until
        // release.
        catapult.AddProjectile(player.transform);

        if (TutorialHandler.instance != null)
        {
            TutorialHandler.instance.NextEntry();
        }
    }

    private void UpdateInput()
    {
        Vector2 inputValue = ControllerHandler.instance.joystickInput;
        player.SetInput(inputValue);
    }
       
    private void UpdateMoveSpeed()
    {
        // Speed is driven only in Fly, Parachute and Damage; in Dead and the launch states it is
        // left unchanged.
        if (state != ParachutePlayerState.Fly && state != ParachutePlayerState.Parachute && state != ParachutePlayerState.Damage)
        {
            return;
        }


        if (state == ParachutePlayerState.Damage)
        {
            // FanDamage resets moveTimer, so Damage plays stopSpeedCurve from time 0, and clamping
            // to the last key holds its final value afterwards.
            moveTimer = Mathf.Clamp(moveTimer, 0f, stopSpeedCurve.keys[stopSpeedCurve.length - 1].time);
            player.SetSpeed(stopSpeedCurve.Evaluate(moveTimer));
        }
        else
        {
             moveTimer = Mathf.Clamp(moveTimer, 0f, moveSpeedCurve.keys[moveSpeedCurve.length - 1].time);
            player.SetSpeed(moveSpeedCurve.Evaluate(moveTimer));
            
        }


        // Incremented after evaluation, so the first frame after a reset samples the curve at 0.
        moveTimer += Time.deltaTime;
    }

    public void CatapultRelease()
    {
        // Only a release during CatapultLaunch counts, so repeated messages have no effect.
        if (state != ParachutePlayerState.CatapultLaunch)
            return;


        state = ParachutePlayerState.Fly;

        player.FollowPath(true);
        player.SetSteeringParameters(0.0f, 0.0f);


        moveTimer = 0.0f;

        if (TutorialHandler.instance != null)
        {
            TutorialHandler.instance.NextEntry();
        }
    }

    public void CollisionOccurred()
    {
        player.FollowPath(false);
        player.SetSteeringParameters(0.0f, 0.0f);

        // The camera switch waits for OnFadeFinished, and the handler removes itself so it runs
        // once.
        mainCamera.FadeScreen("FadeOutFast");
        mainCamera.OnFadeFinished += SwitchToCollisionCamera;

        // Dead stops UpdateMoveSpeed and leaves only the menu branch of LaunchPlayer reachable.
        state = ParachutePlayerState.Dead;


        if (audioSource != null && collisionEffect != null)
        {
            audioSource.PlayOneShot(collisionEffect.audioClip, collisionEffect.volume);
        }

        fan.SendMessage("StopFan", SendMessageOptions.DontRequireReceiver);
    }

    void SwitchToCollisionCamera(object sender, EventArgs e)
    {
        mainCamera.OnFadeFinished -= SwitchToCollisionCamera;
        mainCamera.ChangeCamera(collisionCamera.gameObject);
    }

    public void FanDamage()
    {
        state = ParachutePlayerState.Damage;

        parachuteRenderer.material = parachuteNotOverlayedMat;

        moveTimer = 0.0f;

        fan.SendMessage("DamageFan", SendMessageOptions.DontRequireReceiver);
    }

    public void ParachuteDamage()
    {
        parachute.DamageParachute();

        // The state is left unchanged here, so the current speed curve keeps being sent to the
        // player while it falls.
        player.FollowPath(false);

        // Expects a Rigidbody on this GameObject and turns it into a physics body that falls under
        // gravity with rotation frozen.
        Rigidbody body = GetComponent<Rigidbody>();
        body.constraints = RigidbodyConstraints.FreezeRotation;
        body.useGravity = true;
        body.isKinematic = false;


        if (audioSource != null && parachuteDamageEffect != null)
        {
            audioSource.PlayOneShot(parachuteDamageEffect.audioClip, parachuteDamageEffect.volume);
        }
    }
}
