/*
 * Runs a scripted cart along its own BezierPath using the same waypoint stepping as HandcarPlayer,
 * but it eases speed toward moveSpeed inside the movement step and has no breaking. It stays idle
 * until EventTrigger arrives by message, then, after an optional fly animation, sound and delay,
 * it starts the cart animation, looping audio and path following. Trigger volumes it passes can
 * change its speed or push a Directionpole, and at the path's end it stops its audio and
 * deactivates itself.
 */
using UnityEngine;

public class HandcarRoadrunner : MonoBehaviour
{
    private bool endOfPath;
    private bool followPath;

    public float moveDelay = 2.2f;

    public Transform railChecker;

    private Vector3 nextWaypoint;
    private Vector3 lookDirection;
    private Vector3 upDirection;
    private Vector3 desiredUpDirection;
    private float pathProgress;

    public BezierPath path;

    public Animator cartAnimator;
    public Animator roadrunnerAnimator;

    public AudioSource audioSource;
    public AudioClipData soundEffect;

    private float currentSpeed;

    public float moveSpeed;
    public float acceleration;

    public float waypointRotationFollowSpeed = 10.0f;
    public float rollSpeed = 8.0f;

    /// <summary>
    /// Progress added per waypoint; at 0.001 the path is sampled about 1,000 times.
    /// </summary>
    public float pathResolution = 0.001f;

    // Use this for initialization
    void Start()
    {
        nextWaypoint = new Vector3();
        upDirection = Vector3.up;
        desiredUpDirection = Vector3.up;

        pathProgress = 0.0f;

        if (audioSource != null)
        {
            audioSource.loop = true;
            audioSource.Stop();
        }
    }

    // Update is called once per frame
    void Update()
    {
        UpdateUpDirection();
        UpdatePositionOnPath();
    }

    private void UpdatePositionOnPath()
    {
        if (followPath == false || endOfPath == true || path == null)
        {
            return;
        }

        // Speed eases in from zero only on frames when the cart is moving, so it accelerates out
        // of its start.
        currentSpeed = Mathf.Lerp(currentSpeed, moveSpeed, Time.deltaTime * acceleration);

        if (desiredUpDirection != Vector3.zero)
        {
            upDirection = Vector3.Lerp(upDirection, desiredUpDirection, Time.deltaTime * rollSpeed);
        }

        float distToMove = Time.deltaTime * currentSpeed;

        // Same skip rule as the player: points within 1.1 steps are passed over so the cart keeps
        // moving.
        while (Vector3.Distance(transform.position, nextWaypoint) <= distToMove * 1.1f && endOfPath == false)
        {
            GetNextWaypoint();
        }

        transform.position = Vector3.MoveTowards(transform.position, nextWaypoint, distToMove);

        if (lookDirection != Vector3.zero && upDirection != Vector3.zero)
        {
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(lookDirection, upDirection), Time.deltaTime * waypointRotationFollowSpeed);
        }
    }

    // Update up direction depending on the rail
    private void UpdateUpDirection()
    {
        Ray ray = new Ray(railChecker.position, -railChecker.up);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 4, 1 << LayerMask.NameToLayer("Rail")))
        {
            desiredUpDirection = hit.normal;
        }
    }

    private void GetNextWaypoint()
    {
        if (path == null)
        {
            return;
        }

        // Deactivating the object ends its Update calls, so the cart stays at the end.
        if (pathProgress >= 1.0f)
        {
            audioSource.Stop();
            gameObject.SetActive(false);
            endOfPath = true;
            return;
        }
        Vector3 lastWaypoint = nextWaypoint;
        nextWaypoint = path.GetPositionAtPercentage(pathProgress);

        // The first call uses one point as both ends and steps again, so the first lookDirection
        // is a real segment.
        if (pathProgress == 0)
        {
            lastWaypoint = nextWaypoint;
            pathProgress += pathResolution;
            nextWaypoint = path.GetPositionAtPercentage(pathProgress);
        }
        else
        {
            pathProgress += pathResolution;
        }
        pathProgress = Mathf.Clamp(pathProgress, 0.0f, 1.0f);

        lookDirection = nextWaypoint - lastWaypoint;
    }

    public void EventTrigger()
    {
        // Once the cart is moving, further triggers are ignored.
        if (followPath)
        {
            return;
        }
        // With a positive delay, the fly animation and sound play first and StartCart runs later
        // through Invoke; with zero or less it starts at once.
        if (moveDelay > 0.0f)
        {
            roadrunnerAnimator.SetTrigger("Fly");
            PlaySoundEffect();
            Invoke("StartCart", moveDelay);
        }
        else
        {
            StartCart();
        }
    }

    private void StartCart()
    {
        cartAnimator.SetTrigger("Move");
        // The cart animator is fixed at speed 3, independent of moveSpeed.
        cartAnimator.speed = 3.0f;

        followPath = true;
        GetNextWaypoint();

        if (audioSource != null)
        {
            audioSource.loop = true;
            audioSource.Play();
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        EventTrigger eventTrigger = collider.gameObject.GetComponent<EventTrigger>();

        if (eventTrigger != null)
        {
            if (eventTrigger.triggerName == "RoadrunnerSpeed")
            {
                // paramVector2 holds the new speed in x and the acceleration in y.
                moveSpeed = eventTrigger.paramVector2.x;
                acceleration = eventTrigger.paramVector2.y;
            }
            else if (eventTrigger.triggerName == "RoadrunnerDirectionpole")
            {
                roadrunnerAnimator.SetTrigger("Use");
                // Forwards ChangeDirection to the pole so it plays its Use animation along with
                // the roadrunner's own.
                eventTrigger.paramGameObject.SendMessage("ChangeDirection", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public void PlaySoundEffect()
    {
        if (audioSource != null && soundEffect != null)
        {
            audioSource.PlayOneShot(soundEffect.audioClip, soundEffect.volume);
        }
    }
}
