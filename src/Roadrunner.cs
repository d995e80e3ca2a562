using UnityEngine;

/// <summary>
/// Runs along path once after EventTrigger. Its speed comes from speedCurve over the elapsed time.
/// </summary>
public class Roadrunner : MonoBehaviour
{
    public AnimationCurve   speedCurve;     //속도 값	
    public BezierPath       path;           //경로
    public Animator         animator;       //애니메이터
    public GameObject       startParticles; //출발 이펙트
    public AudioClipData    startEffect;    //출발 사운드

    private bool            endOfPath;      //경로 움직임 종료
    private bool            followPath;     //경로 움직임 활성화
    private Vector3         waypoint;       //다음 위치
    private Vector3         lookDirection;  //바라보는 방향
    private float           pathProgress;   //경로 진행도

    private float           moveTimer;      //이동시간

    /// <summary>
    /// 0.001 gives about 1000 steps over the whole path.
    /// </summary>
    public float            pathResolution = 0.001f;    //경로 해상도
    public float            rotationSpeed=3;            //회전속도

    private AudioSource     audioSource;    //사운드 출력

    // Use this for initialization
    void Start ()
    {
        waypoint = default(Vector3);
        pathProgress = 0;
        startParticles.SetActive(false);
        audioSource = GetComponent<AudioSource>();
    }
	
	// Update is called once per frame
	void Update ()
    {
        UpdatePositionOnPath();
    }

    /// <summary>
    /// Speed is sampled before the timer advances, so the first frame uses the curve at 0. The
    /// timer is clamped to the last key's time, which holds the final speed. speedCurve needs at
    /// least one key.
    /// </summary>
    private void UpdatePositionOnPath()
    {
        //경로 움직임 비 활성화 & 종료 지점을 지났으면
        //& 다음 움직일 경로(Path)가 없으면
        if (followPath == false || endOfPath == true || path == null)
            return;

        //속도 커브에서의 속도 값을 이동 속도로 사용
        float speed = speedCurve.Evaluate(moveTimer);

        //이동시간 증가
        moveTimer += Time.deltaTime;

        //이동 시간 범위
        moveTimer = Mathf.Clamp(moveTimer, 0, speedCurve.keys[speedCurve.length -1].time);
        
        //이동할 거리
        float movement = Time.deltaTime * speed;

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
        //다음에 갈 길이 없을 경우
        if (path == null) 
            return;

        //경로 끝에 도달 할 경우
        if (pathProgress >= 1)
        {
            // At the end the particles turn off and the audio is muted and stopped.
            startParticles.SetActive(false);
            
            if(audioSource != null)
            {
                audioSource.volume = 0;
                audioSource.Stop();
            }
            endOfPath = true;
            return;
        }

        //이전 위치 백업
        Vector3 prevWaypoint = waypoint;

        //다음 위치 계산
        waypoint = path.GetPositionAtPercentage(pathProgress);

        //지금 위치가 없을 경우
        if(pathProgress == 0)
        {
            prevWaypoint = waypoint;
            pathProgress += pathResolution;
            waypoint = path.GetPositionAtPercentage(pathProgress);
        }
        else
        {
            pathProgress += pathResolution;
        }

        pathProgress = Mathf.Clamp(pathProgress, 0, 1);

        lookDirection = waypoint - prevWaypoint;
    }

    public void EventTrigger()
    {
        // Only the first call acts. moveTimer restarts the speed curve, and GetNextWaypoint sets
        // the first target.
        if (followPath == true)
            return;

        startParticles.SetActive(true);
        followPath = true;
        moveTimer = 0;


        GetNextWaypoint();


        if(audioSource != null && startEffect != null)
        {
            audioSource.PlayOneShot(startEffect.audioClip, startEffect.volume);
        }

        animator.SetTrigger("Run");
    }

    /// <summary>
    /// Replays the start clip with no state checks.
    /// </summary>
    public void PlaySoundEffect()
    {
        if(audioSource != null && startEffect != null)
        {
            audioSource.PlayOneShot(startEffect.audioClip, startEffect.volume);
        }
    }
}
