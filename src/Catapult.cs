/*
 * Holds a projectile on an animated launch pad: AddProjectile stores it, LateUpdate pins it to the
 * pad every frame, Launch fires the animator trigger and sound, and ReleaseProjectile sends
 * CatapultRelease to the projectile and lets it go.
 */
using UnityEngine;

public class Catapult : MonoBehaviour
{
    public Transform projectile { get; private set; }
    public Transform launchPad;

    private Animator animator;

    [SerializeField]
    public AudioClipData soundEffect;

    private AudioSource audioSource;

	void Start()
	{
        animator = GetComponent<Animator>();
        audioSource = GetComponent<AudioSource>();
	}

    void LateUpdate() 
    {
        // LateUpdate runs after animation is applied, so the projectile follows the pad's animated
        // pose for that frame.
        UpdateProjectilePosition();
    }

    public void Launch() 
    {
        if (animator == null)
            return;

        animator.SetTrigger("Launch");


        if (audioSource != null && soundEffect != null)
        {
            audioSource.PlayOneShot(soundEffect.audioClip, soundEffect.volume);
        }
    }

    public void AddProjectile(Transform projectile) 
    {
        if (projectile == null)
            return;

        this.projectile = projectile;
    }

    public void ReleaseProjectile()
    {
        if (projectile == null)
            return;

        projectile.SendMessage("CatapultRelease", SendMessageOptions.DontRequireReceiver);
        projectile = null;
    }

    private void UpdateProjectilePosition()
    {
        if (projectile == null || launchPad == null)
            return;

        projectile.position = launchPad.position;
    }

}
