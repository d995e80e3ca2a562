/*
 * Writes a frame rate plus ControllerHandler's joystick input to the sibling Text each frame;
 * GearVR reads the rate from OVRPlugin and Daydream uses a locally smoothed estimate.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoHandler : MonoBehaviour {
	Text text;

	private float fps;

	void Awake() {
		text = GetComponent<Text>();
	}

	void Update() {
		if(PlatformSettings.instance.platform == MobilePlatform.GearVR) {
			text.text = (int)OVRPlugin.GetAppFramerate() + " FPS";
		} else {
			text.text = (int)fps + " FPS";
		}

		Vector2 input = ControllerHandler.instance.joystickInput;

		text.text += "\n" + input;
	}

	void LateUpdate() {
		if(PlatformSettings.instance.platform == MobilePlatform.Daydream) {
			float smoothing = Time.unscaledDeltaTime;
			// The weight dt/(0.5+dt) acts like a half-second time constant; at 60 fps it is about
			// 0.032.
			float amount = smoothing / (0.5f + smoothing);

			float invDelta = 1.0f / Time.unscaledDeltaTime;
			fps = Mathf.Lerp(fps, invDelta, amount);
		}
	}
}
