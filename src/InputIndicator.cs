/*
 * Shows four direction images and tints each between min and max by ControllerHandler's joystick
 * input along its direction. When indicatorEnabled is false, all four images are hidden. Images
 * left unassigned are skipped.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputIndicator : MonoBehaviour {

	public Image left;
	public Image right;
	public Image up;
	public Image down;

	public Color min;
	public Color max;

	public bool indicatorEnabled;

	void Start () {
	
	}

	void Update () {
		if(!indicatorEnabled) {
			// The activeInHierarchy check avoids calling SetActive every frame once the state
			// already matches.
			if(left != null && left.gameObject.activeInHierarchy)
				left.gameObject.SetActive(false);

			if(right != null && right.gameObject.activeInHierarchy)
				right.gameObject.SetActive(false);

			if(up != null && up.gameObject.activeInHierarchy)
				up.gameObject.SetActive(false);

			if(down != null && down.gameObject.activeInHierarchy)
				down.gameObject.SetActive(false);
		} else {
			if(left != null && !left.gameObject.activeInHierarchy)
				left.gameObject.SetActive(true);

			if(right != null && !right.gameObject.activeInHierarchy)
				right.gameObject.SetActive(true);

			if(up != null && !up.gameObject.activeInHierarchy)
				up.gameObject.SetActive(true);

			if(down != null && !down.gameObject.activeInHierarchy)
				down.gameObject.SetActive(true);

			if(left != null)
				left.color = Color.Lerp(min, max, (ControllerHandler.instance.joystickInput.x <= 0) ? Mathf.Abs(ControllerHandler.instance.joystickInput.x) : 0);

			if(right != null)
				right.color = Color.Lerp(min, max, (ControllerHandler.instance.joystickInput.x >= 0) ? Mathf.Abs(ControllerHandler.instance.joystickInput.x) : 0);

			if(up != null)
				up.color = Color.Lerp(min, max, (ControllerHandler.instance.joystickInput.y >= 0) ? Mathf.Abs(ControllerHandler.instance.joystickInput.y) : 0);
			
			if(down != null)
				down.color = Color.Lerp(min, max, (ControllerHandler.instance.joystickInput.y <= 0) ? Mathf.Abs(ControllerHandler.instance.joystickInput.y) : 0);
		}
	}
}
