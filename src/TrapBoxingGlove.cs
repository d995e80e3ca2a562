/*
 * Acts as a one-shot trap: the first EventTrigger schedules Action after a random delay between 0
 * and maxDelay seconds, and later triggers are ignored through fired. Action fires the Hit
 * animation, plays the sound, and sends RemoveDangerObject to this GameObject's components.
 */
using UnityEngine;

public class TrapBoxingGlove : MonoBehaviour
{
    public AudioClipData    soundEffect;//사운드 효과
    public float            maxDelay=5; //최대 딜레이
    public Animator         animator;   //애니메이터
    private bool            fired;      //발동 여부

    private AudioSource     audioSource;//오디오 출력
    // Use this for initialization
    void Start ()
    {
        fired = false;
        audioSource = GetComponent<AudioSource>();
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
        // Action is invoked by name, so renaming it breaks the delayed call silently.
        Invoke("Action", Random.Range(0, maxDelay));
    }

    private void Action()
    {
        if (animator != null)
        {
            animator.SetTrigger("Hit");
        }
        
        if (audioSource != null && soundEffect != null)
        {
            audioSource.PlayOneShot(soundEffect.audioClip, soundEffect.volume);
        }

        SendMessage("RemoveDangerObject", SendMessageOptions.DontRequireReceiver);
    }
}
