using UnityEngine;

/// <summary>
/// Drives along path after EventTrigger at a constant speed and sounds the horn after hornDelay.
/// </summary>
public class TrapTrain : MonoBehaviour
{
    public BezierPath       path;
    public Animator         animator;   //애니메이터 컴포넌트
    public AudioClipData    hornEffect; //경적 소리

    private bool            endOfPath;  //경로 이동 종료 여부
    private bool            followPath; //경로 이동 활성화
    private Vector3         waypoint;   //다음 이동 위치
    private Vector3         lookDirection;//바라보는 방향
    private float           pathProgress;   //경로의 진행도

    public float            moveSpeed =3;   //이동 속도
    /// <summary>
    /// 0.01 gives 100 steps, so the waypoints are coarser than the roadrunner's.
    /// </summary>
    public float            pathResolution = 0.01f; //경로 해상도
    public float            rotationSpeed=3;//회전 속도

    public float            hornDelay = 3;  //경적소리 경적 딜레이
    private AudioSource     audioSource;    //사운드 출력

    // Use this for initialization
    void Start ()
    {
        waypoint = default(Vector3);
        pathProgress = 0;
        audioSource = GetComponent<AudioSource>();
    }
	
	// Update is called once per frame
	void Update ()
    {
        UpdatePositionOnPath();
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
        while (Vector3.Distance(transform.position, waypoint) <= movement * 1.1f && endOfPath == false) //전체 경로 처리
        {
            // May take several waypoints per frame when they lie within 1.1 times this frame's
            // movement.
            GetNextWaypoint();
        }

        //이동
        transform.position = Vector3.MoveTowards(transform.position, waypoint, movement);

        if (lookDirection != Vector3.zero)
        {
            //회전
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(lookDirection),
                Time.deltaTime * rotationSpeed);
        }
    }

    private void GetNextWaypoint()
    {
        if (path == null)
            return;

        if (pathProgress >= 1)
        {
            endOfPath = true;
            return;
        }

        Vector3 prevWaypoint = waypoint;

        waypoint = path.GetPositionAtPercentage(pathProgress);

        // The first call samples twice so lookDirection starts along the path.
        if (pathProgress == 0)
        {
            prevWaypoint = waypoint;
            pathProgress += pathResolution;
            waypoint = path.GetPositionAtPercentage(pathProgress);
        }
        else
        {
            pathProgress += pathResolution;
        }

        // The clamp makes the endpoint at exactly 1 the last sample before endOfPath.
        pathProgress = Mathf.Clamp(pathProgress, 0, 1);

        lookDirection = waypoint - prevWaypoint;
    }

    public void EventTrigger()
    {
        // Only the first call acts; animator must be assigned.
        if (followPath == true)
            return;

        followPath = true;

        animator.SetTrigger("Move");
        GetNextWaypoint();

	    // The looping engine sound and the horn both need an AudioSource.
	    if(audioSource != null)
	    {
	        audioSource.loop = true;
	        audioSource.Play();

            // The horn is invoked by method name, so renaming Horn silently drops it.
            Invoke("Horn", hornDelay);
	    }
    }

    private void Horn()
    {
        if (hornEffect == null || audioSource == null)
            return;

        audioSource.PlayOneShot(hornEffect.audioClip, hornEffect.volume);
    }
}
