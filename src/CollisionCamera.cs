/*
 * Handles the camera that is switched to after a collision. When it becomes active it fades in,
 * and after `length` seconds it fades out. When the fade-out finishes it returns the first game
 * mode it finds to the menu. The same fixed order of game-mode singletons is checked when applying
 * the audio snapshot and when returning.
 */
using UnityEngine;
using System;

public class CollisionCamera : MonoBehaviour
{
	private CameraEffectsHandler effectsHandler;

	/// <summary>
	/// Seconds between the start of the fade-in and the start of the fade-out.
	/// </summary>
	public float length = 5f;

	void Start()
	{
	}

	void Update()
	{
	}

	/// <summary>
	/// Receives the message sent by CameraEffectsHandler.ChangeCamera. The effects handler is
	/// looked up lazily because this may run before the component is cached.
	/// </summary>
	public void CameraChanged()
	{
		if(effectsHandler == null)
		{
			effectsHandler = GetComponent<CameraEffectsHandler>();
		}
		if(effectsHandler == null) return;

		effectsHandler.FadeScreen("FadeIn");
		// Scheduled by name, so renaming FadeOut breaks the delayed call without any compile
		// error.
		Invoke("FadeOut", length);

		// Only the first non-null game mode in this order gets the snapshot change.
		if(ParachuteGameMode.instance != null)
		{
			ParachuteGameMode.instance.SetAudioMixerSnapshot(true);
		}
		else if(WingsuiteGameMode.instance != null)
		{
			WingsuiteGameMode.instance.SetAudioMixerSnapshot(true);
		}
		else if(HanggliderGameMode.instance != null)
		{
			HanggliderGameMode.instance.SetAudioMixerSnapshot(true);
		}
		else if(HandcarGameMode.instance != null)
		{
			HandcarGameMode.instance.SetAudioMixerSnapshot(true);
		}
		else if(ChristmasGameMode.instance != null)
		{
			ChristmasGameMode.instance.SetAudioMixerSnapshot(true);
		}
	}

	private void FadeOut()
	{
		if(effectsHandler == null)
		{
			effectsHandler = GetComponent<CameraEffectsHandler>();
		}
		if(effectsHandler == null) return;

		// The handler is subscribed even if FadeScreen refused to start. In that case ReturnToMenu
		// runs when whatever fade is in progress finishes.
		effectsHandler.FadeScreen("FadeOut");
		effectsHandler.OnFadeFinished += ReturnToMenu;
	}

	private void ReturnToMenu(object sender, EventArgs e)
	{
		// Unsubscribes first, so each FadeOut leads to at most one return to the menu.
		effectsHandler.OnFadeFinished -= ReturnToMenu;

		if(ParachuteGameMode.instance != null)
		{
			ParachuteGameMode.instance.ReturnToMenu();
		}
		else if(WingsuiteGameMode.instance != null)
		{
			WingsuiteGameMode.instance.ReturnToMenu();
		}
		else if(HanggliderGameMode.instance != null)
		{
			HanggliderGameMode.instance.ReturnToMenu();
		}
		else if(HandcarGameMode.instance != null)
		{
			HandcarGameMode.instance.ReturnToMenu();
		}
		else if(ChristmasGameMode.instance != null)
		{
			ChristmasGameMode.instance.ReturnToMenu();
		}
	}
}
