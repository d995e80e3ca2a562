/*
 * Moves Santa along a Bezier path and reacts to the trigger colliders Santa passes. Speed eases
 * toward a target that triggers can change. The path is walked in steps of pathResolution,
 * measured as a fraction of the path. Each step sets the next waypoint and two facing directions:
 * one for Santa and one further ahead for the deer. Triggers can hand over to the player
 * controller at the catapult, drop gifts, change speed, toggle objects or play a laugh. Movement
 * stops for good once progress passes 1.
 */
using UnityEngine;

public class Santa : MonoBehaviour {

    public AudioSource audioSource;
    public SledController player;
    public GameObject roadRunner;
    public Animator roadrunnerAnimator;
    public AudioClip laugh;

    private bool followPath = false;
    private bool endOfPath = false;
    
    public BezierPath path;
    
    private Vector3 nextWaypoint;
    private Vector3 lookDirection;
    private Vector3 deerLookDirection;
    
    private float pathProgress = 0f;
    
    public float moveSpeed;
    public float pathResolution;
    public float waypointRotationFollowSpeed = 10f;
    public float acceleration;

    public Transform deerTransform;

    private float currentSpeed;
    private float desiredSpeed;

    void Start() {
        // Both speeds start at moveSpeed, so there is no easing until a SetSpeed trigger changes
        // desiredSpeed.
        currentSpeed = desiredSpeed = moveSpeed;
        if (path != null) {
            pathProgress = 0.0f;
            nextWaypoint = new Vector3();
        }
        // followPath starts false, so this call turns following on and fetches the first waypoint.
        this.FollowPath(true);
    }
    
    void Update() {
        UpdatePositionOnPath();
    }

    public void FinishLevel() {
        this.FollowPath(false);
    }

    public void RoadrunnerOnBoard() {
        roadRunner.SetActive(true);
     }

    void OnTriggerEnter(Collider collider) {
        EventTrigger eventTrigger = collider.gameObject.GetComponent<EventTrigger>();
        if (eventTrigger != null) {
            if (eventTrigger.triggerName == "LaunchCatapult") {
                if (player != null)
                    player.SantaArrived();
            }
            else if (eventTrigger.triggerName == "Gift") {
                roadrunnerAnimator.SetTrigger("Drop");
                // The gift object needs an EventTrigger receiver, such as Gift, or RequireReceiver
                // logs an error.
                eventTrigger.paramGameObject.SendMessage("EventTrigger", SendMessageOptions.RequireReceiver);
            }
            else if (eventTrigger.triggerName == "SetSpeed") {
                desiredSpeed = eventTrigger.paramFloat;
            }
            else if (eventTrigger.triggerName == "SetSanta") {
                // Any positive paramFloat activates the object; zero or a negative value
                // deactivates it.
                eventTrigger.paramGameObject.SetActive(eventTrigger.paramFloat > 0f ? true : false);
            }
            else if (eventTrigger.triggerName == "SantaLaugh") {
                if (audioSource != null && laugh != null)
                    audioSource.PlayOneShot(laugh);
            }
        }
    }

    public void FollowPath(bool enable) {
        if (path == null)
            return;
        // A repeated call with the same value returns early, so the waypoint is not advanced
        // twice.
        if (followPath == enable)
            return;

        followPath = enable;

        if (followPath)
            GetNextWaypoint();
    }

    void GetNextWaypoint() {
        if (path == null)
            return;
        // endOfPath is set only when a step is asked for after progress has reached 1. That way
        // the waypoint at 1 is still reached first.
        if (pathProgress >= 1f) {
            endOfPath = true;
            return;
        }
        Vector3 prevWaypoint = nextWaypoint;
        nextWaypoint = path.GetPositionAtPercentage(pathProgress);
        // The deer looks four steps ahead. With pathResolution 0.01 at progress 0.5, it looks at
        // 0.54, clamped to the path end.
        Vector3 lookPos = path.GetPositionAtPercentage(Mathf.Clamp(pathProgress + 4f * pathResolution, 0f, 1f));
        // At the start, the previous and next points would be the same, which gives a zero
        // direction. Advancing one extra step avoids that.
        if (pathProgress == 0f) {
            prevWaypoint = nextWaypoint;
            pathProgress += pathResolution;
            nextWaypoint = path.GetPositionAtPercentage(pathProgress);
        }
        else {
            pathProgress += pathResolution;
        }
        pathProgress = Mathf.Clamp(pathProgress, 0f, 1f);
        lookDirection = nextWaypoint - prevWaypoint;
        deerLookDirection = lookPos - prevWaypoint;
    }

    void UpdatePositionOnPath() {
        if (!followPath || endOfPath || path == null)
            return;

        // Each frame closes deltaTime × acceleration of the gap between the current and desired
        // speed.
        currentSpeed = Mathf.Lerp(currentSpeed, desiredSpeed, Time.deltaTime * acceleration);

        float movementPerSecond = Time.deltaTime * currentSpeed;

        // Skips every waypoint this frame's move would reach, with a 10% margin, so Santa does not
        // stall on points already behind.
        while (Vector3.Distance(transform.position, nextWaypoint) <= movementPerSecond * 1.1f && !endOfPath) {
            GetNextWaypoint();
        }

        transform.position = Vector3.MoveTowards(transform.position, nextWaypoint, movementPerSecond);

        // LookRotation of a zero vector is not usable, so the rotation is held while two waypoints
        // coincide.
        if (lookDirection != Vector3.zero)
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(lookDirection), Time.deltaTime * waypointRotationFollowSpeed);
        
        if (deerLookDirection != Vector3.zero)
            deerTransform.rotation = Quaternion.Lerp(deerTransform.rotation, Quaternion.LookRotation(deerLookDirection), Time.deltaTime * waypointRotationFollowSpeed);
        
    }
    
}
