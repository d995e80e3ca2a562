/*
 * Runs the catapult sequence. LaunchCatapult sets the animator's Launch trigger, and each Anim
 * method plays the sound or effect for its stage. When the roadrunner boards, the roadrunner and
 * cap are hidden, santa is told to show its own roadrunner, and OnCatapultLaunched fires 3 seconds
 * later.
 */
using UnityEngine;

public class RoadrunnerCatapult : MonoBehaviour {

    public GameObject roadrunner;
    public GameObject cap;
    public Animator animator;
    public AudioClip catapultLaunchSound;
    public AudioClip catapultSpeedSound;
    public AudioClip catapultFinishSound;
    public AudioSource audioSource;
    public GameObject santa;
    public ParticleSystem speedEffect;

    public event System.EventHandler OnCatapultLaunched;

    public void LaunchCatapult() {
        animator.SetTrigger("Launch");
    }

    public void CatapultLaunchedAnim() {
        audioSource.PlayOneShot(catapultLaunchSound);
    }

    public void CatapultSpeedAnim() {
        speedEffect.gameObject.SetActive(true);
        audioSource.PlayOneShot(catapultSpeedSound);
    }

    public void RoadrunnerOnBoardAnim() {
        speedEffect.Stop();
        audioSource.PlayOneShot(catapultFinishSound);
        roadrunner.SetActive(false);
        cap.SetActive(false);
        Invoke("WaitForRoadrunner", 3f);
        // With RequireReceiver, Unity logs an error if santa has no RoadrunnerOnBoard receiver.
        santa.SendMessage("RoadrunnerOnBoard", SendMessageOptions.RequireReceiver);
    }

    /// <summary>
    /// This method is scheduled by its name as a string, so renaming it breaks the delayed event.
    /// </summary>
    void WaitForRoadrunner() {
        if (OnCatapultLaunched != null)
            OnCatapultLaunched(this, null);
    }
    
}
