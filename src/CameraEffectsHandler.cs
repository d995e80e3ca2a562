/*
 * Drives a full-screen overlay's intensity, either set directly or animated over time by a named
 * curve, and moves control between cameras. FadeScreen picks a curve by name and starts a
 * coroutine that samples it once per fixed step. The coroutine raises OnScreenBlack once, when the
 * overlay is nearly opaque, and OnFadeFinished at the end. While a fade runs, both SetOverlay and
 * FadeScreen are refused.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class FadeCurve
{
	public string name;
	public AnimationCurve curve;
}

public class CameraEffectsHandler : MonoBehaviour
{
	public bool fadeInProgress { get; private set; }
	public float currentIntensity { get; private set; }
	public event EventHandler OnFadeFinished;
	public event EventHandler OnScreenBlack;

	#region Private Vars
	public List<FadeCurve> fadeCurves;

	private ScreenOverlay screenOverlay;
	#endregion

	void Start()
	{
		// Goes through SetOverlay so the overlay component is fetched before Update first reads
		// it.
		SetOverlay(1f);
	}

	void Update()
	{
		// Mirrors the overlay value once per frame, so readers may see a value up to one frame
		// old.
		currentIntensity = screenOverlay.intensity;
	}

	public void SetOverlay(float value)
	{
		if(fadeInProgress) return;

		if(screenOverlay == null)
		{
			screenOverlay = GetComponent<ScreenOverlay>();
		}

		// A value of 1.4 becomes 1 and a value of -0.2 becomes 0.
		value = Mathf.Clamp(value, 0f, 1f);
		screenOverlay.intensity = value;
	}

	public bool FadeScreen(string fadeType)
	{
		if(fadeInProgress) return false;

		if(screenOverlay == null)
		{
			screenOverlay = GetComponent<ScreenOverlay>();
		}

		// Takes the first curve whose name matches exactly, so later entries with the same name
		// are never played.
		FadeCurve fade = fadeCurves.Find(i => i.name == fadeType);
		if(fade == null) return false;

		StartCoroutine(FadeScreenCo(fade.curve));

		return true;
	}

	private IEnumerator FadeScreenCo(AnimationCurve curve)
	{
		fadeInProgress = true;

		// The fade lasts until the time of the curve's last key. With a last key at 2 s and a
		// fixed step of 0.02 s it runs for about 100 unpaused steps.
		float length = curve.keys[curve.length-1].time;
		float time = 0f;

		bool blackEventFired = false;

		while(time < length)
		{
			// While the game is paused, time does not advance and the overlay is left as it is, so
			// the fade resumes where it stopped.
			if(!PlatformSettings.instance.gamePaused)
			{
				float intensity = curve.Evaluate(time);
				time += Time.fixedDeltaTime;
				screenOverlay.intensity = intensity;

				// The flag limits the black event to one firing per fade, even if the curve stays
				// above 0.98 for many steps.
				if(intensity > 0.98f && !blackEventFired && OnScreenBlack != null)
				{
					blackEventFired = true;
					OnScreenBlack(gameObject, null);
				}
			}
			yield return new WaitForFixedUpdate();
		}

		// Fires before fadeInProgress is cleared, so a handler that calls FadeScreen from here
		// gets false.
		if(OnFadeFinished != null)
		{
			OnFadeFinished(gameObject, null);
		}

		fadeInProgress = false;
	}

	public void ChangeCamera(GameObject newCamera)
	{
		// Does nothing when this camera is inactive, so a switch is never started from a camera
		// that is not in use.
		if(!gameObject.activeInHierarchy) return;

		newCamera.SetActive(true);
		// The new camera is activated first so that its scripts can receive the message; missing
		// receivers are allowed.
		newCamera.SendMessage("CameraChanged", SendMessageOptions.DontRequireReceiver);
		gameObject.SetActive(false);
	}
}
