/*
 * Shows a gift when EventTrigger is called and moves it from startPos toward endPos. When the
 * player comes within minPlayerDist, it plays the collect animation and sound once and hides the
 * gift disableTime seconds later.
 */
using UnityEngine;

public class Gift : MonoBehaviour {

    public GameObject gift;
    public Animator animator;
    public Transform startPos;
    public Transform endPos;
    public float minPlayerDist = 3f;

    public Transform player;
    public AudioSource audioSource;
    public AudioClip collectSound;
    private bool collected;
    public float moveSpeed = 1f;
    public float disableTime = 1f;

    void Start () {
        DisableGift();
    }

    void Update () {
        // Movement stops within 0.5 units of endPos instead of at exact arrival.
        if (gift.activeInHierarchy && Vector3.Distance(gift.transform.position, endPos.position) > 0.5f) {
            gift.transform.position = Vector3.MoveTowards(gift.transform.position, endPos.position, moveSpeed * Time.deltaTime);
        }

        // collected is never reset, so this component collects only once, even if EventTrigger
        // shows the gift again.
        if (gift.activeInHierarchy && Vector3.Distance(player.position, gift.transform.position) <= minPlayerDist && !collected) {
            collected = true;
            animator.SetTrigger("Collect");
            if (audioSource != null && collectSound != null)
                audioSource.PlayOneShot(collectSound);
            Invoke("DisableGift", disableTime);
        }
    }

    public void EventTrigger() {
        gift.SetActive(true);
        animator.SetTrigger("Start");
        gift.transform.position = startPos.position;
    }

    void DisableGift() {
        gift.SetActive(false);
    }
    
}
