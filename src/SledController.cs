/*
 * Runs the player's level flow as a state machine in state. In Start, a trigger press shows the
 * first Santa and moves to CatapultLoad. When Santa reaches the catapult it calls SantaArrived.
 * The catapult's event and a screen fade then place the sled at startPosition, in StartSlide. A
 * second press starts sliding along the path (Slide). Trigger colliders are dispatched by name in
 * TriggerHandler. Traps, falls and collisions end in Dead and a cut to the collision camera. The
 * EndOfLevel trigger fades out, and ChristmasGameMode schedules the return to the menu.
 */
using UnityEngine;

public class SledController : MonoBehaviour {

    public SledPlayer player;
    public GameObject firstSanta;
    public GameObject magicEffect;
    public Sled sled;
    public RoadrunnerCatapult catapult;
    public GameObject sledBase;
    public GameObject sledPlayer;
    public GameObject christmasDecoration;
    public Transform startPosition;
    public float startSpeed;
    public float startAcceleration;
    public CameraEffectsHandler mainCamera;
    public CameraEffectsHandler collisionCamera;
    public AudioClipData collisionEffect;
    private SledPlayerState state;
    private float moveTimer;
    private AudioSource audioSource;

    public BezierPath path;

    void Start () {
        // At start only the sled base shows; the launch sequence later shows the decoration and
        // the first Santa.
        christmasDecoration.SetActive(false);
        firstSanta.SetActive(false);
        sledBase.SetActive(true);
        sledPlayer.SetActive(false);
        state = SledPlayerState.Start;
        collisionCamera.gameObject.SetActive(false);
        mainCamera.FadeScreen("FadeIn");
        audioSource = GetComponent<AudioSource>();
    }

    void Update () {
        LaunchPlayer();
        UpdateInput();
        UpdateMoveSpeed();
        CheckAbyss();
    }
    void OnTriggerEnter(Collider collider) {
        EventTrigger eventTrigger = collider.gameObject.GetComponent<EventTrigger>();
        if (eventTrigger != null) {
            TriggerHandler(eventTrigger);
        }
    }

    /// <summary>
    /// Triggers are also handled while they overlap, so one overlapping the sled without a fresh
    /// enter still fires. isFired stops it from firing every frame.
    /// </summary>
    void OnTriggerStay (Collider collider) {
        EventTrigger eventTrigger = collider.gameObject.GetComponent<EventTrigger>();
        if (eventTrigger != null) {
            TriggerHandler(eventTrigger);
        }
    }
    
    void TriggerHandler(EventTrigger eventTrigger) {

        // The flag lives on the trigger object itself, so each trigger fires once until its
        // isFired is cleared.
        if (eventTrigger.isFired)
            return;
        
        eventTrigger.isFired = true;
        
        if (eventTrigger != null) {
            if (eventTrigger.triggerName == "SetSteering") {
                player.SetSteeringParameters(eventTrigger.paramFloat);
                // A positive x copies the controller's current orientation into relativeJoyRot.
                if (eventTrigger.paramVector2.x > 0f) {
                    ControllerHandler.instance.relativeJoyRot = ControllerHandler.instance.orientation;
                }
            }
            else if (eventTrigger.triggerName == "SetSpeed") {
                // x carries the target speed and y the acceleration, in the same order StartSlide
                // passes startSpeed and startAcceleration.
                player.SetSpeed(eventTrigger.paramVector2.x, eventTrigger.paramVector2.y);
            }
            else if (eventTrigger.triggerName == "LevelEvent") {
                if (eventTrigger.paramGameObject != null) {
                    eventTrigger.paramGameObject.SendMessage("EventTrigger", SendMessageOptions.RequireReceiver);
                }
            }
            else if (eventTrigger.triggerName == "SetLevel") {
                // The message goes to the trigger's own object, so a SetLevel receiver such as
                // LevelGroupHandler must be on that same object.
                eventTrigger.gameObject.SendMessage("SetLevel", SendMessageOptions.RequireReceiver);
            }
            else if (eventTrigger.triggerName == "Trap") {
                CollisionOccurred();
            }
            else if (eventTrigger.triggerName == "SetSanta") {
                eventTrigger.paramGameObject.SetActive(eventTrigger.paramFloat > 0f ? true : false);
            }
            else if (eventTrigger.triggerName == "Magic") {
                magicEffect.SetActive(true);
                eventTrigger.paramGameObject.GetComponent<Animator>().SetTrigger("Magic");
                // The animated object's parent is destroyed after 0.9 seconds, the same delay
                // after which the decoration is switched on.
                Destroy(eventTrigger.paramGameObject.transform.parent.gameObject, 0.9f);
                Invoke("EnableChristmasDecoration", 0.9f);
            }
            else if (eventTrigger.triggerName == "Tutorial") {
                if (TutorialHandler.instance != null) {
                    TutorialHandler.instance.NextEntry();
                }
            }
            else if (eventTrigger.triggerName == "GetReady") {
                if (TutorialHandler.instance != null) {
                    if (eventTrigger.paramFloat > 0f) {
                        TutorialHandler.instance.SetGetReady(true);
                    }
                    else {
                        TutorialHandler.instance.SetGetReady(false);
                    }
                }
            }
            else if (eventTrigger.triggerName == "EndOfLevel") {
                // ChristmasGameMode changes scene 12 seconds after this call, so the fade-out
                // scheduled below at 8 seconds starts first.
                if (ChristmasGameMode.instance != null) {
                    ChristmasGameMode.instance.EndOfLevel();
                }
                Invoke("EndOfLevel", 8f);
                // Finish still counts as a moving state in UpdateMoveSpeed, so the sled keeps
                // getting its speed while its sound is stopped.
                state = SledPlayerState.Finish;
                moveTimer = 0f;
                if (eventTrigger.paramGameObject != null) {
                    eventTrigger.paramGameObject.SendMessage("FinishLevel", SendMessageOptions.RequireReceiver);
                }
                sled.StopSlide();
            }
            else if (eventTrigger.triggerName == "EnemySound") {
                if (eventTrigger.paramGameObject != null) {
                    eventTrigger.paramGameObject.SendMessage("PlaySoundEffect", SendMessageOptions.RequireReceiver);
                }
            }
            else if (eventTrigger.triggerName == "Fly") {
                // A positive paramFloat means take off. Zero resumes sliding quietly, and a
                // negative value resumes with the landing sound.
                if (eventTrigger.paramFloat > 0f) {
                    sled.StopSlide();
                }
                else {
                    sled.StartSlide(eventTrigger.paramFloat < 0f ? true : false);
                }
            }
            else if (eventTrigger.triggerName == "Abyss") {
                // Leaves the path and hands the sled to physics with gravity. It pushes the sled
                // forward at twice the current speed and treats it as a collision after 6 seconds.
                // CheckAbyss does the same with half the speed.
                player.FollowPath(false);
                Rigidbody body = GetComponent<Rigidbody>();
                body.constraints = RigidbodyConstraints.FreezeRotation;
                body.useGravity = true;
                body.isKinematic = false;
                body.AddForce(transform.forward * (player.currentSpeed * 2f), ForceMode.Acceleration);
                sled.StopSlide();
                Invoke("CollisionOccurred", 6f);
                player.SetSteeringParameters(0f);
            }
           
        }
    }

    void EndOfLevel() {
        ChristmasGameMode.instance.FadeVolume(0f);
        mainCamera.FadeScreen("FadeOut");
    }

    void EnableChristmasDecoration() {
        christmasDecoration.SetActive(true);
    }

    /// <summary>
    /// While on the path, casts a ray 100 units straight down from the player pivot each frame. A
    /// hit on an object tagged Abyss hides that object so it acts only once, then starts the same
    /// fall as the Abyss trigger.
    /// </summary>
    void CheckAbyss() {
        if (!player.followPath)
            return;
        Ray ray = new Ray(player.pivot.position, Vector3.down);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 100f))
        {
            if (hit.transform.tag == "Abyss")
            {
                hit.transform.gameObject.SetActive(false);
                player.FollowPath(false);
                Rigidbody body = GetComponent<Rigidbody>();
                body.constraints = RigidbodyConstraints.FreezeRotation;
                body.useGravity = true;
                body.isKinematic = false;
                body.AddForce(transform.forward * (player.currentSpeed / 2f), ForceMode.Acceleration);
                sled.StopSlide();
                Invoke("CollisionOccurred", 6f);
                player.SetSteeringParameters(0f);
            }
        }
    }

    void LaunchPlayer() {
        if (ControllerHandler.instance.getTriggerDown) {
            // A press while the in-game menu is active goes to the menu instead of advancing the
            // state.
            if (InGameMenuObject.instance != null && InGameMenuObject.instance.isActive) {
                if (ChristmasGameMode.instance != null) {
                    ChristmasGameMode.instance.returnToMenu = true;
                    ChristmasGameMode.instance.ReturnToMenu();
                }
                return;
            }
            
            // Only Start and StartSlide react to the press; every other state ignores it.
            if (state == SledPlayerState.Start) {
                if (InGameMenuObject.instance != null) {
                    InGameMenuObject.instance.onStart = false;
                }
                state = SledPlayerState.CatapultLoad;
                firstSanta.SetActive(true);
                if (TutorialHandler.instance != null) {
                    TutorialHandler.instance.NextEntry();
                }
            }
            else if (state == SledPlayerState.StartSlide) {
                StartSlide();
                if (TutorialHandler.instance != null) {
                    TutorialHandler.instance.NextEntry();
                }
            }
        }
    }

    public void SantaArrived() {
        catapult.LaunchCatapult();
        // CatapultLaunched unsubscribes itself when called, so handlers do not pile up.
        catapult.OnCatapultLaunched += CatapultLaunched;
    }

    void CatapultLaunched(object sender, System.EventArgs e) {
        catapult.OnCatapultLaunched -= CatapultLaunched;
        state = SledPlayerState.CatapultLaunched;
        // ReadyToStart is hooked only if FadeScreen returns true. Otherwise the state stays
        // CatapultLaunched, which the trigger press ignores.
        if (mainCamera.FadeScreen("FadeOutIn")) {
            mainCamera.OnScreenBlack += ReadyToStart;
        }
    }

    /// <summary>
    /// Runs while the screen is black, so swapping the base sled for the player sled and moving to
    /// startPosition happen unseen.
    /// </summary>
    void ReadyToStart(object sender, System.EventArgs e) {
        firstSanta.SetActive(false);
        transform.position = startPosition.position;
        transform.rotation = startPosition.rotation;
        sledPlayer.SetActive(true);
        sledBase.SetActive(false);
        mainCamera.OnScreenBlack -= ReadyToStart;
        state = SledPlayerState.StartSlide;
        if (TutorialHandler.instance != null) {
            TutorialHandler.instance.NextEntry();
        }
        player.Init(gameObject, path, 0.001f, startPosition);
    }

    void StartSlide() {
        state = SledPlayerState.Slide;
        sled.StartSlide(false);
        player.FollowPath(true);
        player.SetSteeringParameters(0f);
        moveTimer = 0f;
        player.SetSpeed(startSpeed, startAcceleration);
    }

    void UpdateInput() {
        Vector2 dir = ControllerHandler.instance.joystickInput;
        player.SetInput(dir);
    }

    void UpdateMoveSpeed() {
        // Speed goes to the sled only in StartSlide, Slide, Damage and Finish; any other state
        // sends 0. moveTimer counts time in those states and is reset at slide start and at the
        // finish.
        if (state != SledPlayerState.StartSlide && state != SledPlayerState.Slide && state != SledPlayerState.Damage && state != SledPlayerState.Finish) {
            sled.speed = 0f;
            return;
        }
        sled.speed = player.currentSpeed;
        moveTimer += Time.deltaTime;
    }

    public void CollisionOccurred() {
        // Dead is final here, so a second trap or the delayed call after a fall does nothing.
        if (state == SledPlayerState.Dead)
            return;
        player.FollowPath(false);
        player.SetSteeringParameters(0f);
        mainCamera.FadeScreen("FadeOutFast");
        // The camera swap waits for the fast fade to finish. Its handler removes itself, so the
        // swap runs once.
        mainCamera.OnFadeFinished += SwitchToCollisionCamera;
        state = SledPlayerState.Dead;
        if (audioSource != null && collisionEffect != null)
            audioSource.PlayOneShot(collisionEffect.audioClip, collisionEffect.volume);
        sled.StopSlide();
    }

    void SwitchToCollisionCamera(object sender, System.EventArgs e) {
        mainCamera.OnFadeFinished -= SwitchToCollisionCamera;
        mainCamera.ChangeCamera(collisionCamera.gameObject);
    }
}
