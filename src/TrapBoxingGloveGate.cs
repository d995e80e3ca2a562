/*
 * Cycles a gate's Hit animation on its own clock. Hit stays on for outTime and off for inTime,
 * with a one-shot sound on each strike. Particles start particleEffectDelay after a strike and
 * stop particleEffectLength later.
 */
using UnityEngine;

public class TrapBoxingGloveGate : MonoBehaviour
{
    public float inTime;
    public float outTime;
    private float timer;

    public AudioSource audioSource;
    public AudioClipData soundEffect;
    public Animator animator;

    public ParticleSystem particleEffect;
    public float particleEffectDelay = 0.2f;
    public float particleEffectLength = 3.0f;

    void Start()
    {
        particleEffect.Stop();
        particleEffect.Clear();
    }

    void Update()
    {
        // If any of these four references is missing, the gate stays idle.
        if(audioSource == null || soundEffect == null || animator == null || particleEffect == null)
        {
            return;
        }

        // timer starts at 0, so the first strike fires on the first frame; e.g. outTime 1 and
        // inTime 2 give a 3-second cycle.
        if(animator.GetBool("Hit") == false && timer < Time.time)
        {
            timer = Time.time + outTime;

            animator.SetBool("Hit", true);
            audioSource.PlayOneShot(soundEffect.audioClip, soundEffect.volume);

            Invoke("StartParticleEffect", particleEffectDelay);
        }
        else if(animator.GetBool("Hit") == true && timer < Time.time)
        {
            timer = Time.time + inTime;

            animator.SetBool("Hit", false);
        }
    }

    private void StartParticleEffect()
    {
        if(particleEffect != null)
        {
            // The isPlaying check stops a new strike from restarting or double-scheduling
            // particles that are still running.
            if(particleEffect.isPlaying == false)
            {
                particleEffect.Play();

                Invoke("StopParticleEffect", particleEffectLength);
            }
        }
    }

    private void StopParticleEffect()
    {
        if(particleEffect != null)
        {
            if (particleEffect.isPlaying)
            {
                particleEffect.Stop();
            }
        }
    }
}
