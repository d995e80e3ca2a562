/*
 * Moves a handcar along a BezierPath by stepping a progress value from 0 to 1 and heading toward
 * the sampled points. Init must run first, movement starts only after FollowPath(true), and
 * HandcarController feeds speed, breaking, roll, rotation and input through the setters. Each
 * frame it reads the rail normal, moves and turns the car, and then eases currentSpeed toward its
 * target using the breaking rule and drives the animators from that speed.
 */
using UnityEngine;

public class HandcarPlayer : MonoBehaviour
{
    public bool endOfPath { get; private set; }
    public bool inited { get; private set; }
    public bool followPath { get; private set; }
    public bool breaking { get; private set; }
    public float currentSpeed { get; private set; }

    public Transform railChecker;

    public Animator animator;
    public Animator breakAnimator;

    public LayerMask obstacleLayers;

    /// <summary>
    /// True only after SetBreaking received a ratio above zero; without it, break input has no
    /// effect.
    /// </summary>
    private bool breakable;
    private Vector3 nextWaypoint;
    private Vector3 lookDirection;
    private Vector3 upDirection;
    private Vector3 desiredUpDirection;
    private float pathProgress;
    private float pathResolution;
    private float moveSpeed;
    private float acceleration;
    private GameObject controller;
    private bool breakInput;
    private BezierPath path;
    private float rollSpeed;
    private float waypointRotationFollowSpeed;


    public float startProgress = 0.0f;
    public float startWaypointRotationFollowSpeed = 10.0f;
    public float breakSpeed = 5.0f;
    public float startRollSpeed = 8.0f;
    public float animationSpeedScale = 3.0f;
    private float breakRatio = 0.3f;

    // Use this for initialization
    void Start()
    {

    }

    public void Init(GameObject controller, BezierPath path, float pathResolution)
    {
        if(path == null || controller == null)
        {
            return;
        }
        this.path = path;
        this.controller = controller;
        this.pathResolution = pathResolution;
        nextWaypoint = new Vector3();
        upDirection = Vector3.up;
        desiredUpDirection = Vector3.up;
        rollSpeed = startRollSpeed;
        waypointRotationFollowSpeed = startWaypointRotationFollowSpeed;

        pathProgress = 0.0f;
        inited = true;

        // A positive startProgress, clamped to 0..1, places the car partway along the path, e.g.
        // 0.5 at the midpoint sample.
        if (startProgress > 0)
        {
            startProgress = Mathf.Clamp(startProgress, 0.0f, 1.0f);
            Vector3 startPosition = path.GetPositionAtPercentage(startProgress);
            pathProgress = startProgress;
            transform.position = startPosition;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (inited == false)
        {
            return;
        }

        // Speed is updated after the move, so each frame moves at the previous frame's speed.
        UpdateUpDirection();
        UpdatePositionOnPath();
        Breaking();
    }

    private void UpdatePositionOnPath()
    {
        if(followPath == false || endOfPath == true || path == null)
        {
            return;
        }

        if(desiredUpDirection != Vector3.zero)
        {
            // The up vector eases toward the rail normal at rollSpeed, which gives a gradual roll
            // on banked rails.
            upDirection = Vector3.Lerp(upDirection, desiredUpDirection, Time.deltaTime * rollSpeed);
        }

        float distToMove = Time.deltaTime * currentSpeed;

        // Waypoints within 1.1 times this frame's step are passed over, so MoveTowards does not
        // stop short on a nearby point; e.g. speed 10 at 0.016 s gives a step of 0.16, so points
        // closer than 0.176 are skipped.
        while (Vector3.Distance(transform.position, nextWaypoint) <= distToMove * 1.1f && endOfPath == false)
        {
            GetNextWaypoint();
        }

        transform.position = Vector3.MoveTowards(transform.position, nextWaypoint, distToMove);

        if(lookDirection != Vector3.zero && upDirection != Vector3.zero)
        {
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(lookDirection, upDirection), Time.deltaTime * waypointRotationFollowSpeed);
        }
    }

    private void Breaking()
    {
        if(breakInput == true && breakable == true)
        {
                // Breaking pulls speed down to moveSpeed × (1 − breakRatio), e.g. 10 × 0.7 = 7;
                // once speed is at or below that, it is pulled back toward moveSpeed, so it
                // settles near the floor while input is held.
                if(currentSpeed > (moveSpeed * (1.0f - breakRatio)))
                {
                    currentSpeed = Mathf.Lerp(currentSpeed, moveSpeed * (1.0f - breakRatio), Time.deltaTime * breakSpeed);
                }
                else
                {
                    currentSpeed = Mathf.Lerp(currentSpeed, moveSpeed, Time.deltaTime * acceleration);
                }

                breaking = true;

                if (breakAnimator.GetBool("Break") == false)
                {
                    breakAnimator.SetBool("Break", true);
                }
        }
        else
        {
            // The Lerp factor is clamped at 1, so large acceleration values reach moveSpeed in a
            // single frame.
            currentSpeed = Mathf.Lerp(currentSpeed, moveSpeed, Time.deltaTime * acceleration);

            breaking = false;

            if (breakAnimator.GetBool("Break") == true)
            {
                breakAnimator.SetBool("Break", false);
            }
        }

        if (animator != null)
        {
            if (currentSpeed > 0)
            {
                if (animator.GetBool("Move") == false)
                {
                    animator.SetBool("Move", true);
                }
            }
            else
            {
                if (animator.GetBool("Move") == true)
                {
                    animator.SetBool("Move", false);
                }
            }

            //Animation speed
            animator.speed = animationSpeedScale * currentSpeed;
        }
    }

    private void GetNextWaypoint()
    {
        if(path == null)
        {
            return;
        }

        // Reaching 1 sets endOfPath, which stops both the skip loop and any further movement.
        if (pathProgress >= 1.0f)
        {
            endOfPath = true;
            return;
        }
        Vector3 lastWaypoint = nextWaypoint;
        nextWaypoint = path.GetPositionAtPercentage(pathProgress);

        // At the start, the first sample serves as both the last and the next point and progress
        // steps once more, so lookDirection is a real segment.
        if(pathProgress == 0)
        {
            lastWaypoint = nextWaypoint;
            pathProgress += pathResolution;
            nextWaypoint = path.GetPositionAtPercentage(pathProgress);
        }
        else
        {
            pathProgress += pathResolution;
        }
        // Clamping makes the final sample land on 1, e.g. 0.9999 + 0.0003 becomes 1.0; the call
        // after that ends the path.
        pathProgress = Mathf.Clamp(pathProgress, 0.0f, 1.0f);

        lookDirection = nextWaypoint - lastWaypoint;
    }

    // Update up direction depending on the rail
    private void UpdateUpDirection()
    {
        Ray ray = new Ray(railChecker.position, -railChecker.up);
        RaycastHit hit;
        // Casts 4 units down from railChecker against the Rail layer only; on a miss the previous
        // normal is kept.
        if (Physics.Raycast(ray, out hit, 4, 1 << LayerMask.NameToLayer("Rail")))
        {
            desiredUpDirection = hit.normal;
        }
    }

    public void FollowPath(bool enable)
    {
        // A repeat call with the same value does nothing, so enabling twice does not skip a
        // waypoint.
        if(followPath == enable)
        {
            return;
        }

        followPath = enable;
        if(followPath == true)
        {
            GetNextWaypoint();
        }
    }

    public void SetSpeed(float speed, float acceleration)
    {
        moveSpeed = speed;
        this.acceleration = acceleration;
    }

    public void SetBreaking(float breakRatio)
    {
        breakRatio = Mathf.Clamp(breakRatio, 0.0f, 1.0f);
        this.breakRatio = breakRatio;
        breakable = breakRatio > 0.0f;
    }

    public void SetRollSpeed(float rollSpeed)
    {
        this.rollSpeed = rollSpeed;
    }

    public void SetFollowRotation(float followRotation)
    {
        waypointRotationFollowSpeed = followRotation;
    }

    public void SetInput(bool breakInput)
    {
        this.breakInput = breakInput;
    }
}
