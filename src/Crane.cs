/*
 * Moves a crane object in two modes. While attached to a parent, it circles by spinning that
 * parent and bobs its local height toward random targets. EventTrigger detaches it and switches to
 * following a Bézier path, with speed taken from speedCurve and the path sampled into waypoints at
 * pathResolution steps until progress reaches 1. PlaySoundEffect plays a clip and, half the time,
 * repeats it.
 */
using UnityEngine;
using System;

public class Crane : MonoBehaviour
{
    bool endOfPath;
    bool followPath;

    // movement
    public float pathResolution = 0.01f;
    public AnimationCurve speedCurve;

    Vector3 waypoint;
    Vector3 lookDirection;
    public float rotationSpeed = 3.0f;
    float pathProgress = 0.0f;
    float moveTimer = 0.0f;

    // circle movement
    public float lifRange = 3.0f;
    public float liftSpeed = 5.0f;
    public float circleSpeed = 2.0f;
    float desiredCircleLift = 0.0f;

    // assets
    public BezierPath path;

    public Animator animator;

    public GameObject startParticles;

    [SerializeField]
    public AudioClipData startEffect;

    [SerializeField]
    public AudioClipData soundEffect;

    void Start()
    {
        animator.SetTrigger("Fly");

        waypoint = new Vector3();
        pathProgress = 0.0f;

        startParticles.SetActive(false);
    }

    void Update()
    {
        CircleMove();
        UpdatePositionOnPath();
    }

    private void CircleMove()
    {
        if (followPath)
            return;


        if (transform.parent != null)
        {
            // Turns the parent by circleSpeed degrees every frame, not scaled by deltaTime, so the
            // orbit speed depends on the frame rate.
            transform.parent.Rotate(Vector3.up, circleSpeed);

            // A new random height in [-lifRange, lifRange] is picked only once the current one is
            // within 0.1.
            if(Mathf.Abs(transform.localPosition.y - desiredCircleLift) < 0.1f)
            {
                desiredCircleLift = UnityEngine.Random.Range(-lifRange, lifRange);
            }

            transform.localPosition = Vector3.Lerp(transform.localPosition, new Vector3(transform.localPosition.x, desiredCircleLift, transform.localPosition.z), Time.deltaTime * liftSpeed);
        }
    }

    void UpdatePositionOnPath()
    {
        if (!followPath || endOfPath)
            return;
        if (path == null)
            return;


        // update movement according to normalized speed
        float speed = speedCurve.Evaluate(moveTimer);
        moveTimer += Time.deltaTime;

        // Clamping to the last key's time holds the speed at the curve's final value once the
        // curve has run out.
        moveTimer = Mathf.Clamp(moveTimer, 0.0f, speedCurve.keys[speedCurve.length - 1].time);

        // The loop below skips every waypoint within 1.1 steps, so the object does not stop short
        // of a waypoint it could reach this frame; endOfPath ends the loop once progress has hit
        // 1.
        float distPerFrame = Time.deltaTime * speed;

        // if end of path reached, choose next waypoint
        while (Vector3.Distance(transform.position, waypoint) <= distPerFrame * 1.1f && !endOfPath)
        {
            GetNextWaypoint();
        }

        // update hinge position
        transform.position = Vector3.MoveTowards(
            transform.position,
            waypoint,
            distPerFrame
        );


        // update rotation
        if (lookDirection != Vector3.zero)
        {
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(lookDirection), Time.deltaTime * rotationSpeed);
        }
    }

    void GetNextWaypoint()
    {
        if (path == null)
            return;

        // check progress percentage of bezier path
        if (pathProgress >= 1f)
        {
            endOfPath = true;
            return;
        }

        Vector3 lastWaypoint = waypoint;

        // get new waypoint
        waypoint = path.GetPositionAtPercentage(pathProgress);
        
        // On the first call the start is sampled twice, at 0 and at pathResolution, so
        // lookDirection is not zero from the outset.
        if (pathProgress == 0)
        {
            lastWaypoint = waypoint;

            pathProgress += pathResolution;

            // get new waypoint
            waypoint = path.GetPositionAtPercentage(pathProgress);
        }
        else
        {
            // update percentage to next 
            pathProgress += pathResolution;
        }
        // Clamping makes the last sample land exactly at 1 (with pathResolution 0.01, 0.995 + 0.01
        // becomes 1), and the call after that sets endOfPath.
        pathProgress = Mathf.Clamp(pathProgress, 0f, 1f);

        // update look direction
        lookDirection = waypoint - lastWaypoint;
    }

    /// <summary>
    /// Ignored once following has begun; otherwise the path starts from its beginning with
    /// moveTimer at 0.
    /// </summary>
    public void EventTrigger()
    {
        if (followPath)
            return;

        transform.parent = null;
        startParticles.SetActive(true);

        followPath = true;

        moveTimer = 0.0f;
        GetNextWaypoint();


        AudioSource audioSource = GetComponent<AudioSource>();
        if (audioSource != null && startEffect != null)
        {
            audioSource.PlayOneShot(startEffect.audioClip, startEffect.volume);
        }
    }

    public void PlaySoundEffect()
    {
        AudioSource audioSource = GetComponent<AudioSource>();
        if (audioSource != null && soundEffect != null)
        {
            audioSource.PlayOneShot(soundEffect.audioClip, soundEffect.volume);

            // The integer Range excludes its max, so this is 0 or 1, and about half the calls
            // replay the clip 0.5 s later.
            if (UnityEngine.Random.Range(0, 2) == 1)
            {
                Invoke("DoubleSoundEffect", 0.5f);
            }
        }
    }

    void DoubleSoundEffect()
    {
        AudioSource audioSource = GetComponent<AudioSource>();
        if (audioSource != null && soundEffect != null)
        {
            audioSource.PlayOneShot(soundEffect.audioClip, soundEffect.volume);
        }
    }
}
