using UnityEngine;

/// <summary>
/// Follows path in fixed distance steps. Gaze buttons steer and crouch, and callers query obstacles
/// through CheckCollision.
/// </summary>
public class SkateboardPlayer : MonoBehaviour
{
    public Transform head;                  //고개 객체
    public Transform pivot;                 //피벗 객체
    public BezierPath path;                 //이동경로
    public LayerMask obstacleLayers;        //장애물 레이어

    public float waypointDistance = 0.1f;   //이동 거리
    public float waypointRotation =10;      //회전 정보
    public float steeringMoveSpeed =5;      //방향 이동 속도
    public float steeringRotationSpeed = 15;//방향 회전 속도
    public float crouchTransitionSpeed=5;   //앉을 때 변하는 정보 
    public float crouchTranslation =0.5f;     //앉을 때 이동하는 거리

    public bool endOfPath { get; private set; } //경로 종료 여부
    public bool isCrouch { get; private set; }  //앉는 동작 여부

    private bool followPath;                //경로 이동 활성화 여부
    private bool steeringActive;            //조향 활성화 여부
    private Vector3 nextWaypoint;           //다음 위치
    private Vector3 lookDirection;          //바라보는 방향
    private Vector3 originalHeadPosition;   //기본 고개 위치
    private Vector3 desiredHeadPosition;    //희망 고개 위치
    private float pathProgress;           //경로 진행도
    private float moveSpeed;                //이동 속도

    private float maxDistanceFromPath;      //경로와의 최대 거리
    private float desiredDistanceFromPath;
    private float maxSteeringRotation;
    private float desiredSteeringRotation;

    // Use this for initialization
    void Start ()
    {
        // Without a path, originalHeadPosition stays zero and the crouch logic measures from the
        // origin.
        if (path == null)
            return;

        // Starting at the current position makes the first lookDirection point from the player to
        // the start of the path.
        nextWaypoint = transform.position;
        pathProgress = 0;
        desiredHeadPosition = originalHeadPosition = head.localPosition;
    }
	
	// Update is called once per frame
	void Update ()
    {
        UpdatePositionOnPath();
        Steering();
    }

    private void UpdatePositionOnPath()
    {
        //경로 움직임 비 활성화 & 종료 지점을 지났으면
        //& 다음 움직일 경로(Path)가 없으면
        if(followPath == false || endOfPath == true || path == null)
            return;

        //nextWayPoint와 커맨드에서 넘어온 waypointDistance 비교 
        if (Vector3.Distance(transform.position, nextWaypoint) < waypointDistance * 0.2f)
        {
            // Advances one waypoint per frame once closer than 20% of waypointDistance; 0.1 gives
            // 0.02.
            GetNextWaypoint();
        }

        //이동
        transform.position = Vector3.MoveTowards(transform.position, nextWaypoint, Time.deltaTime * moveSpeed);

        if(lookDirection != Vector3.zero)
        {
            //회전
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(lookDirection),
				Time.deltaTime * waypointRotation);
        }
    }

    private void Steering()
    {
        if (steeringActive == false || followPath == false || head == null)
            return;

        // Left is checked first, so holding both buttons steers left. Left moves toward negative
        // distance with positive rotation.
        if (GazeController.instance.GetButton("Left") ||
            desiredDistanceFromPath < -maxDistanceFromPath)
        {
            desiredDistanceFromPath = Mathf.Lerp(desiredDistanceFromPath, -maxDistanceFromPath, Time.deltaTime * steeringMoveSpeed);

            desiredSteeringRotation = Mathf.Lerp(desiredSteeringRotation, maxSteeringRotation, Time.deltaTime * steeringRotationSpeed);
        }
        else if (GazeController.instance.GetButton("Right") ||
                    desiredDistanceFromPath > maxDistanceFromPath)
        {
            desiredDistanceFromPath = Mathf.Lerp(desiredDistanceFromPath, maxDistanceFromPath, Time.deltaTime * steeringMoveSpeed);

            desiredSteeringRotation = Mathf.Lerp(desiredSteeringRotation, -maxSteeringRotation, Time.deltaTime * steeringRotationSpeed);
        }
        else
        {
            // With no button, rotation eases to zero while the side distance is kept.
            desiredSteeringRotation = Mathf.Lerp(desiredSteeringRotation, 0, Time.deltaTime * steeringRotationSpeed);
        }

        if(GazeController.instance.GetButton("Down"))
        {
            desiredHeadPosition = new Vector3(originalHeadPosition.x, originalHeadPosition.y - crouchTranslation, originalHeadPosition.z);
        }
        else
        {
            desiredHeadPosition = originalHeadPosition;
        }

        // Read from the head's real offset before this frame's move, so it lags the button. A
        // crouchTranslation of 0.5 counts as crouched past 0.25.
        if (Vector3.Distance(originalHeadPosition, head.localPosition) > crouchTranslation * 0.5f)
        {
            isCrouch = true;
        }
        else
        {
            isCrouch = false;
        }

        head.localPosition = Vector3.Lerp(head.localPosition, desiredHeadPosition, Time.deltaTime * crouchTransitionSpeed);

        // The clamps run after the lerps, so the limits hold even when the parameters shrink
        // mid-run.
        desiredDistanceFromPath = Mathf.Clamp(desiredDistanceFromPath, -maxDistanceFromPath, maxDistanceFromPath);
        desiredSteeringRotation = Mathf.Clamp(desiredSteeringRotation, -maxSteeringRotation, maxSteeringRotation);

		pivot.localPosition = new Vector3(desiredDistanceFromPath, 0, 0);

        pivot.localRotation = Quaternion.Euler(0, 0, desiredSteeringRotation);
    }

    private void GetNextWaypoint()
    {
        //다음에 갈 길이 없을 경우. 이동 경로(path)가 없을 경우
        if (path == null)
            return;

        //지정 경로의 가장 마지막 점을 갔을 경우
        if (nextWaypoint == path.GetPositionAtPercentage(1))
        {
            endOfPath = true;
            return;
        }

        //이전 위치 정보 백업
        Vector3 prevWaypoint = nextWaypoint;

        //다음 위치 계산
        nextWaypoint = path.GetPositionByDistance(pathProgress);

        //이동 거리 갱신
        pathProgress += waypointDistance;

        //이전 위치에서 다음 위치의 rotation 계산
        lookDirection = nextWaypoint - prevWaypoint;
    }

    public void FollowPath(bool enable)
    {
        //경로 이동이 활성화 된 채 설정을 하려 할 경우
        if (followPath == enable)
            return;

        followPath = enable;

        if(followPath == true)
        {
            //경로 이동 활성화.
            GetNextWaypoint();
        }
    }

    public void SetSpeed(float speed)
    {
        moveSpeed = speed;
    }

    /// <summary>
    /// Enabling resets the side distance to the path but keeps the current rotation.
    /// </summary>
    public void SetSteering(bool enable)
    {
        if (steeringActive == enable)
            return;

        steeringActive = enable;

        if(steeringActive == true)
        {
            desiredDistanceFromPath = 0;
        }
    }

    public void SetSteeringParameters(float distance, float rotation)
    {
        maxDistanceFromPath = distance;
        maxSteeringRotation = rotation;
    }

    /// <summary>
    /// Casts a ray of the given length from the head toward the next waypoint. Returns false when
    /// not following or when already at the waypoint.
    /// </summary>
    public bool CheckCollision(float distance)
    {
        //경로 이동 비활성화.
        if (followPath == false)
            return false;

        //현재 위치와 다음 웨이포인트까지의 방향
        Vector3 heading = nextWaypoint - transform.position;

        //방향 정보가 없을 경우
        if (heading == Vector3.zero)
            return false;

        //head 기준으로 진행 방향
        Ray ray = new Ray(head.transform.position, heading);

        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, distance, obstacleLayers.value))
        {
            // Obstacle detected!
            return true;
        }

        return false;
    }
}
