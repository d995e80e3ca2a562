/*
 * GazeController calls Press every frame the gaze rests on this button, and the dwell time builds
 * until timeThreshold sets pressed. LateUpdate clears time and pressed on any frame without a
 * Press, and it drives the fill bar and the animator.
 */
using UnityEngine;
using UnityEngine.UI;

public class GazeButton : MonoBehaviour {

	public string buttonName;

	public InteractType type;

	public float timeThreshold;
	
	public bool pressed { get; private set; }

	public Image progressBar;
	public Animator animator;

	private float interactTime;
	private bool interaction;

	void Start () {
	
	}

	void LateUpdate() {
		UpdateAnimation();

		// Press sets interaction and this clears it, so its only job is to spot a frame without
		// gaze.
		if(interaction) {
			interaction = false;
		} else { 
			interactTime = 0;
			pressed = false;
		}
	}

	private void UpdateAnimation() {
		if(progressBar != null) {
			float fillAmount = interactTime / timeThreshold;
			fillAmount = Mathf.Clamp(fillAmount, 0, 1);

			progressBar.fillAmount = fillAmount;
		}

		if(animator != null) {
			if(pressed && !animator.GetBool("Press")) {
				animator.SetBool("Press", true);
			} else if(!pressed && animator.GetBool("Press")) {
				animator.SetBool("Press", false);
			}
		}
	}

	public bool Press() {
		interaction = true;
		interactTime += Time.deltaTime;

		if(interactTime >= timeThreshold) {
			pressed = true;
			// Click type is pressed for one frame, then the dwell starts over; other types stay
			// pressed while gazed.
			if(type == InteractType.Click)
				interactTime = 0;
		} else {
			pressed = false;
		}

		return pressed;
	}
}
