/*
 * Keeps the rock kinematic with its ConstantForce off until the first EventTrigger; after a random
 * delay Action makes it physical, applies startForce as an impulse, enables the constant force,
 * plays sound and dust, and shows the barricade. preheatRockEffect decides whether falling-rock
 * particles start at trigger time or in Action. Start expects a Rigidbody and ConstantForce on
 * this object.
 */
using UnityEngine;

public class TrapRock : MonoBehaviour
{
    public AudioClipData    soundEffect;    //사운드 효과
    public float            minDelay;       //최소 딜레이
    public float            maxDelay = 5;   //최대 딜레이
    public bool             preheatRockEffect;  //돌 이펙트 시작 전 사전 가열 여부
    public Vector3          startForce;     //시작 힘
    public ParticleSystem   fallingRocksEffect; //돌 이펙트
    public ParticleSystem trailDust;    //발자국 이펙트
    public GameObject       barricadeObject;//막기 오브젝트

    private Rigidbody       rb;         //물리 연산 객체
    private ConstantForce   cf;         //이동 속도&회전 정보
    private bool            fired;      //발동 여부
    private AudioSource     audioSource;//오디오 출력

    // Use this for initialization
    void Start ()
    {
        fired = false;
        rb = GetComponent<Rigidbody>();
        // Kinematic so gravity and forces leave the rock in place until Action.
        rb.isKinematic = true;

        cf = GetComponent<ConstantForce>();
        cf.enabled = false;

        audioSource = GetComponent<AudioSource>();

        if(fallingRocksEffect != null)
        {
            fallingRocksEffect.Stop();
            // Clear removes particles already emitted, so nothing shows before the trap fires.
            fallingRocksEffect.Clear();
        }

        if(trailDust != null)
        {
            trailDust.Stop();
            trailDust.Clear();
        }

        if(barricadeObject != null)
        {
            barricadeObject.SetActive(false);
        }
    }
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    public void EventTrigger()
    {
        if (fired == true)
            return;

        fired = true;
        // With minDelay 0 and maxDelay 5 the rock drops anywhere from 0 to 5 seconds later.
        Invoke("Action", Random.Range(minDelay, maxDelay));
        
        if(preheatRockEffect == true && fallingRocksEffect != null)
        {
            fallingRocksEffect.Play();
        }
    }

    private void Action()
    {
        // Must precede AddForce, since an impulse on a kinematic body does not move it.
        rb.isKinematic = false;
        rb.AddForce(startForce, ForceMode.Impulse);
        cf.enabled = true;

        if(audioSource != null && soundEffect != null)
        {    
            audioSource.PlayOneShot(soundEffect.audioClip, soundEffect.volume);
        }

        SendMessage("RemoveDangerObject", SendMessageOptions.DontRequireReceiver);

        // Started here only when not preheated, so a running effect is not restarted.
        if(fallingRocksEffect != null && preheatRockEffect == false)
        {
            fallingRocksEffect.Play();
        }

        if(trailDust != null)
        {
            trailDust.Play();
        }

        if(barricadeObject != null)
        {
            barricadeObject.SetActive(true);
        }
    }
}
