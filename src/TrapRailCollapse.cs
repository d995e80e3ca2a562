/*
 * Holds a set of rail rigidbodies kinematic until the first EventTrigger. That call plays a
 * one-shot sound, and 0.2 seconds later each rail is released with a random impulse force and
 * torque.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrapRailCollapse : MonoBehaviour
{
    public AudioSource audioSource;
    public AudioClipData soundEffect;

    public List<Rigidbody> rails;

    public Vector3 maxForce;
    public Vector3 maxTorque;

    private bool fired;

	// Use this for initialization
	void Start ()
    {
        fired = false;

		foreach(Rigidbody rb in rails)
        {
            rb.isKinematic = true;
        }
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    public void EventTrigger()
    {
        if(fired)
        {
            return;
        }
        // Only the first call acts; later calls return at once.
        fired = true;

        if(audioSource != null && soundEffect != null)
        {
            audioSource.PlayOneShot(soundEffect.audioClip, soundEffect.volume);
        }

        Invoke("CollapseRails", 0.2f);
    }

    private void CollapseRails()
    {
        foreach(Rigidbody rb in rails)
        {
            rb.isKinematic = false;
            // Each axis gets a value between minus and plus its max, e.g. a maxForce.y of 3 gives
            // anything from -3 to 3.
            rb.AddForce(new Vector3(Random.Range(-maxForce.x, maxForce.x),
                                    Random.Range(-maxForce.y, maxForce.y),
                                    Random.Range(-maxForce.z, maxForce.z)),
                                    ForceMode.Impulse);
            // Torque is drawn per axis in the same way, so each rail tumbles differently.
            rb.AddTorque(new Vector3(Random.Range(-maxTorque.x, maxTorque.x),
                                    Random.Range(-maxTorque.y, maxTorque.y),
                                    Random.Range(-maxTorque.z, maxTorque.z)),
                                    ForceMode.Impulse);
        }
    }
}
