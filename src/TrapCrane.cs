/*
 * Once triggered, the object flies toward attackPos each frame; within attackDistance it damages
 * the player by message, sends RemoveDangerObject to itself, then flies to escapePos and destroys
 * itself when within attackDistance of it. EventTrigger starts this only once, loops the
 * AudioSource and sends FanDamage to the player.
 */
using UnityEngine;

public class TrapCrane : MonoBehaviour
{
    public GameObject       player;         //플레이어
    public Transform        attackPos;      //경로
    public Transform        escapePos;      //탈출 경로
    public float            moveSpeed = 5;  //이동 속도
    public float            attackDistance = 2;//공격 거리
    public Animator         animator;       //애니메이터
    
    private bool isActive;      //기계 팔 발동 여부
    /// <summary>
    /// Set once and never cleared, so the attack branch runs until the first hit only.
    /// </summary>
    private bool escapeMode;    //기계 팔이 공격 을 했는 지 여부

	// Use this for initialization
	void Start ()
    {
        
	}
	
	// Update is called once per frame
	void Update ()
    {
        Move();
    }

    private void Move()
    {
        if (isActive == false)
            return;

        if (escapeMode == false)
        {
            this.transform.LookAt(attackPos);
            transform.position = Vector3.MoveTowards(transform.position, attackPos.position, Time.deltaTime * moveSpeed);

            // escapeMode flips in the same frame the distance drops below attackDistance, so
            // ParachuteDamage is sent once; with attackDistance 2 it fires at 1.9 units.
            if (Vector3.Distance(transform.position, attackPos.position) < attackDistance 
                && escapeMode == false)
            {
                escapeMode = true;
                player.SendMessage("ParachuteDamage", SendMessageOptions.DontRequireReceiver);
                this.SendMessage("RemoveDangerObject", SendMessageOptions.DontRequireReceiver);
            }
        }
        else
        {
            this.transform.LookAt(escapePos);
            transform.position = Vector3.MoveTowards(transform.position, escapePos.position, Time.deltaTime * moveSpeed);

            if (Vector3.Distance(transform.position, escapePos.position) < attackDistance)
            {
                // Reuses attackDistance as the arrival radius at escapePos.
                Destroy(gameObject);
            }
        }
    }

    public void EventTrigger()
    {
        if (isActive == true)
            return;

        isActive = true;
        animator.SetTrigger("Fly");

        AudioSource audioSource = GetComponent<AudioSource>();
        if(audioSource != null)
        {
            audioSource.loop = true;
            audioSource.Play();
        }

        player.SendMessage("FanDamage", SendMessageOptions.DontRequireReceiver);
    }
}
