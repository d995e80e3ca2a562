/*
 * Moves a parachuting object along a BezierPath sampled at fixed progress steps, shifts and rolls
 * a pivot from steering input, and sphere-casts ahead for obstacles. Init must succeed first
 * (non-null controller and path); until then Update returns at once. Each frame Update advances
 * along the path, then steers, then checks collision, and all three do nothing until
 * FollowPath(true) sets followPath. SetSpeed and SetSteeringParameters supply the speed and
 * steering limits, SetInput feeds steeringInput, and hits are reported to the controller object by
 * SendMessage.
 */
using UnityEngine;

public class ParachutePlayer : MonoBehaviour
{
    public Transform head;
    public Transform pivot;
    public LayerMask obstacleLayers;    //장애물 레이어
    public InputIndicator inputIndicator;

    public float waypointRotationFollowSpeed = 10;//회전 속도
    public float steeringMoveSpeed = 5;         //좌우 이동 속도
    public float steeringRotationSpeed = 15;    //좌우 회전 속도
    public float collisionCheckDistance = 3;    //충돌 체크 거리
    /// <summary>
    /// Rate factor for easing steeringInput toward new input; with 1 at 60 frames per second each
    /// call closes about 1.7% of the gap.
    /// </summary>
    public float inputAdjustment = 1;           //입력 받을 때 완충 값

    private bool followPath;                    //경로 이동 활성화
    private Vector3 nextWaypoint;               //다음 위치
    private Vector3 lookDirection;              //바라보는 방향
    private float pathProgress;               //경로의 진행도
    /// <summary>
    /// Progress step per waypoint on the 0..1 path range; 0.01 gives about 100 waypoints.
    /// </summary>
    private float pathResolution;               //경로의 해상도
    private float moveSpeed;                    //이동 속도

    private float maxDistanceFromPath;          //경로와의 최대 거리
    private float desiredDistanceFromPath;
    private float maxSteeringRotation;
    private float desiredSteeringRotation;

    private BezierPath path;                    //진행 경로
    private GameObject controller;              //컨트롤러 정보
    private float steeringInput = 0;            //핸들 입력 정보

    public bool endOfPath { get; private set; } //경로 종료 여부

    public bool inited { get; private set; }    //초기화 완료 여부

    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// If either argument is null, inited stays false and Update keeps returning early. Init does
    /// not reset endOfPath or followPath.
    /// </summary>
    public void Init(GameObject controller, BezierPath path, float pathResolution)
    {
        if (path == null || controller == null)
            return;

        this.path = path;
        this.controller = controller;
        this.pathResolution = pathResolution;
        this.nextWaypoint = default(Vector3);
        this.pathProgress = 0;
        this.inited = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (inited == false)
            return;
        
        // Runs before CheckCollision so the ray points at the waypoint chosen this frame.
        UpdatePositionOnPath();
        Steering();
        CheckCollision();
    }

    private void UpdatePositionOnPath()
    {
        //경로 움직임 비 활성화 & 종료 지점을 지났으면
        //& 다음 움직일 경로(Path)가 없으면
        if (followPath == false || endOfPath == true || path == null)
            return;

        //이동할 거리
        float movement = Time.deltaTime * moveSpeed;

        //다음 경로까지의 거리가 이동할 거리 이하일 경우
        while (Vector3.Distance(transform.position, nextWaypoint) <= movement * 1.1f && endOfPath == false) //전체 경로 처리
        {
            // Consumes every waypoint within 1.1 times this frame's movement, so a fast frame can
            // skip several; e.g. moveSpeed 10 and deltaTime 0.02 give movement 0.2, so waypoints
            // closer than 0.22 are passed over.
            GetNextWaypoint();
        }

        //이동
        transform.position = Vector3.MoveTowards(transform.position, nextWaypoint, movement);

        // LookRotation needs a nonzero direction, so rotation is left unchanged when two samples
        // coincide.
        if (lookDirection != Vector3.zero)
        {
            //회전
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(lookDirection),
                Time.deltaTime * waypointRotationFollowSpeed);
        }
    }

    /// <summary>
    /// Positive input eases the roll toward -maxSteeringRotation times |input|, e.g. max 30 and
    /// input 0.5 target -15 degrees, and moves the lateral offset toward -maxDistanceFromPath at a
    /// rate scaled by the roll fraction; negative input mirrors this.
    /// </summary>
    private void Steering()
    {
        if (followPath == false || head == null)
            return;

        if (steeringInput > 0 || desiredDistanceFromPath > maxDistanceFromPath)
        {
            if (desiredSteeringRotation > -maxSteeringRotation)
            {
                desiredSteeringRotation = Mathf.Lerp(desiredSteeringRotation, -maxSteeringRotation * Mathf.Abs(steeringInput),
                    Time.deltaTime * steeringRotationSpeed);
            }

            if (desiredDistanceFromPath > -maxDistanceFromPath && desiredSteeringRotation < 0)
            {
                // Rate shrinks with the current roll fraction: roll -15 of max 30 halves
                // steeringMoveSpeed.
                desiredDistanceFromPath = Mathf.Lerp(desiredDistanceFromPath, -maxDistanceFromPath,
                    Time.deltaTime * steeringMoveSpeed * Mathf.Abs(desiredSteeringRotation / maxSteeringRotation));
            }
        }
        else if (steeringInput < 0 || desiredDistanceFromPath < -maxDistanceFromPath)
        {
            if (desiredSteeringRotation < maxSteeringRotation)
            {
                desiredSteeringRotation = Mathf.Lerp(desiredSteeringRotation, maxSteeringRotation * Mathf.Abs(steeringInput),
                    Time.deltaTime * steeringRotationSpeed);
            }

            if (desiredDistanceFromPath < maxDistanceFromPath && desiredSteeringRotation > 0)
            {
                desiredDistanceFromPath = Mathf.Lerp(desiredDistanceFromPath, maxDistanceFromPath,
                    Time.deltaTime * steeringMoveSpeed * Mathf.Abs(desiredSteeringRotation / maxSteeringRotation));
            }
        }
        else
        {
            // Without input and within limits, only the roll relaxes to zero; the lateral offset
            // is kept.
            desiredSteeringRotation = Mathf.Lerp(desiredSteeringRotation, 0, Time.deltaTime * steeringRotationSpeed);
        }

        // Subtracts the head's local offset on every axis and adds the lateral offset on x; e.g.
        // head at (0.2, 1.5, 0) and offset 1 give pivot (0.8, -1.5, 0).
        pivot.localPosition = new Vector3( (desiredDistanceFromPath - head.localPosition.x),
                                                -head.localPosition.y,
                                                -head.localPosition.z);

        pivot.localRotation = Quaternion.Euler(0, 0, desiredSteeringRotation);
    }

    /// <summary>
    /// The first call, at progress 0, samples two points so lookDirection is nonzero at once: with
    /// resolution 0.25, prev is P(0), next is P(0.25), progress 0.25.
    /// </summary>
    private void GetNextWaypoint()
    {
        if (path == null)
            return;

        // The clamp below makes progress reach exactly 1, e.g. 0.9 plus 0.3 becomes 1, so the
        // endpoint is sampled before this ends the path.
        if (pathProgress >= 1)
        {
            endOfPath = true;
            return;
        }

        Vector3 prevWaypoint = nextWaypoint;

        nextWaypoint = path.GetPositionAtPercentage(pathProgress);

        if (pathProgress == 0)
        {
            prevWaypoint = nextWaypoint;
            pathProgress += pathResolution;
            nextWaypoint = path.GetPositionAtPercentage(pathProgress);
        }
        else
        {
            pathProgress += pathResolution;
        }
        
        pathProgress = Mathf.Clamp(pathProgress, 0, 1);

        lookDirection = nextWaypoint - prevWaypoint;
    }

    private void CheckCollision()
    {
        // 경로 활성화 X
        if (followPath == false)
            return;

        //현재 위치와 다음 웨이포인트까지의 방향
        Vector3 heading = nextWaypoint - transform.position;

        //이동이 없을 경우
        if (heading == Vector3.zero)
            return;

        //head 기준으로 진행 방향
        Ray ray = new Ray(head.transform.position, heading);

        RaycastHit hit;
        // Casts a sphere of radius 0.5 from the head toward the next waypoint, up to
        // collisionCheckDistance and only against obstacleLayers. The message is sent on every
        // frame the hit persists; DontRequireReceiver avoids an error if the controller has no
        // such method.
        if (Physics.SphereCast(ray, 0.5f, out hit, collisionCheckDistance, obstacleLayers.value))
        {
            controller.SendMessage("CollisionOccurred", gameObject, SendMessageOptions.DontRequireReceiver);
            return;
        }
    }

    /// <summary>
    /// Only input.x is used, negated, so positive x drives the negative-input branch of Steering.
    /// Controller types other than the five listed leave steeringInput unchanged.
    /// </summary>
    public void SetInput(Vector2 input)
    {
        if (ControllerHandler.instance.currentController == MobileControllerType.Touchpad)
        {
            steeringInput = Mathf.Lerp(steeringInput, -input.x, Time.deltaTime * inputAdjustment);
        }
        else if (ControllerHandler.instance.currentController == MobileControllerType.GearVRL || 
                    ControllerHandler.instance.currentController == MobileControllerType.GearVRR ||
                    ControllerHandler.instance.currentController == MobileControllerType.DaydreamL || 
                    ControllerHandler.instance.currentController == MobileControllerType.DaydreamR)
        {
            steeringInput = Mathf.Lerp(steeringInput, -input.x, Time.deltaTime * inputAdjustment);
        }
    }

    public void FollowPath(bool enable)
    {
        // Ignores repeated calls, so enabling twice does not advance an extra waypoint.
        if (followPath == enable)
            return;

        followPath = enable;

        if (followPath == true)
        {
            // Fetches a waypoint at once; otherwise movement would head toward the zero vector set
            // by Init until within one step of it.
            GetNextWaypoint();
        }
    }

    public void SetSpeed(float speed)
    {
        moveSpeed = speed;
    }

    public void SetSteeringParameters(float distance, float rotation)
    {
        maxDistanceFromPath = distance;
        maxSteeringRotation = rotation;

        // The indicator is shown when either limit is positive and hidden when both are zero or
        // less.
        if (distance > 0 || rotation > 0)
        {
            inputIndicator.indicatorEnabled = true;
        }
        else
        {
            inputIndicator.indicatorEnabled = false;
        }
    }
}
