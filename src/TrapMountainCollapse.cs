/*
 * Keeps a rock kinematic and still until EventTrigger. After a random delay of up to maxDelay it
 * becomes dynamic, takes an impulse of startForce, and plays its sound and dust.
 */
using UnityEngine;

public class TrapMountainCollapse : MonoBehaviour
{
    public float maxDelay = 5.0f;

    public ParticleSystem dustEffect;

    public Vector3 startForce;

    private Rigidbody rb;
    private bool fired;

    private AudioSource audioSource;

	// Use this for initialization
	void Start ()
    {
        fired = false;

        rb = GetComponent<Rigidbody>();
        rb.isKinematic = true;

        audioSource = GetComponent<AudioSource>();
        if (audioSource != null)
        {
            audioSource.loop = false;
            audioSource.Stop();
        }


        if (dustEffect != null)
        {
            dustEffect.Stop();
            dustEffect.Clear();
        }
    }
	
	// Update is called once per frame
	void Update ()
    {
        if(audioSource == null || dustEffect == null)
        {
            return;
        }

		// Dust is tied to the sound, so it stops once the clip has finished.
		if(audioSource.isPlaying == false && dustEffect.isPlaying)
        {
            dustEffect.Stop();
        }
	}

    public void EventTrigger()
    {
        if(fired)
        {
            return;
        }
        // fired makes the collapse happen only once.
        fired = true;

        Invoke("Action", Random.Range(0.0f, maxDelay));
    }

    private void Action()
    {
        rb.isKinematic = false;
        rb.AddForce(startForce, ForceMode.Impulse);

        if(audioSource != null)
        {
            audioSource.Play();

            if (dustEffect != null)
            {
                dustEffect.Play();
            }
        }

        // Sends RemoveDangerObject to the components on this GameObject; with DontRequireReceiver,
        // none of them has to handle it.
        SendMessage("RemoveDangerObject", SendMessageOptions.DontRequireReceiver);
    }
}
