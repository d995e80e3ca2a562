using System;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;
using Xunit;

// Fades, the crash camera and the return; the headset pause.
public class EffectsTests : GameTest
{
	MonoBehaviour mode;

	void Build<T>(bool returnToMenu) where T : MonoBehaviour, new()
	{
		Entitle();
		Load("Level", () =>
		{
			mode = Level<T>(MenuScene.Create("Head", Vector3.zero).transform);
			crash.gameObject.SetActive(false);
		});
		Engine.Frame();
		Engine.SetField(mode, "returnToMenu", returnToMenu);
	}

	static float Intensity(CameraEffectsHandler camera) { return camera.GetComponent<ScreenOverlay>().intensity; }

	[Fact]
	public void AFadeFiresItsEventsAndTheCrashCameraFadesInAndReturnsToTheMenu()
	{
		Build<ParachuteGameMode>(true);
		Engine.Run(1.1f);
		int black = 0, finished = 0;
		main.OnScreenBlack += (s, e) => black++;
		main.OnFadeFinished += (s, e) => finished++;

		Assert.False(main.FadeScreen("FadeAway"));
		Assert.True(main.FadeScreen("FadeOut"));
		Engine.Run(0.5f);
		Assert.False(main.FadeScreen("FadeIn"));
		main.SetOverlay(0f);
		Assert.InRange(Intensity(main), 0.4f, 0.6f);
		Assert.Equal(0, black);
		Engine.Run(0.6f);
		Assert.Equal(1, black);
		Assert.Equal(1, finished);
		Assert.True(Intensity(main) > 0.98f);

		main.ChangeCamera(crash.gameObject);
		Assert.True(crash.gameObject.activeSelf);
		Assert.False(main.gameObject.activeSelf);
		Assert.Equal(1f, mixer.weights["Collision"]);
		Assert.Equal(0f, mixer.weights["Base"]);
		Engine.Run(1.1f);
		Assert.Equal(0f, Intensity(crash), 3);
		Engine.Run(1.5f);
		Assert.InRange(Intensity(crash), 0.3f, 0.7f);
		Assert.Equal("Level", SceneManager.GetActiveScene().name);
		Engine.Run(0.6f);
		Assert.Equal(MenuScene.Name, SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void TheCrashCameraSetsAndReturnsThroughWhicheverGameModeTheLevelHas()
	{
		foreach(Action build in new Action[] { () => Build<ParachuteGameMode>(false), () => Build<WingsuiteGameMode>(false),
			() => Build<HanggliderGameMode>(false), () => Build<HandcarGameMode>(false), () => Build<ChristmasGameMode>(false) })
		{
			Engine.Reset();
			build();
			AudioMixer levelMixer = mixer;
			GameObject levelCrash = crash.gameObject;
			main.ChangeCamera(levelCrash);
			Assert.Equal(1f, levelMixer.weights["Collision"]);
			Engine.Run(3.2f);
			Assert.Equal("Level", SceneManager.GetActiveScene().name);
			Assert.False(levelCrash);
			Assert.False(crash.gameObject.activeSelf);
			Assert.Equal(0f, mixer.weights.ContainsKey("Collision") ? mixer.weights["Collision"] : 0f);
		}
	}

	[Fact]
	public void TakingTheHeadsetOffPausesTheGameAndHoldsTheFade()
	{
		Build<ParachuteGameMode>(false);
		int unmounted = 0;
		PlatformSettings.instance.HMDUnmounted += (s, e) => unmounted++;
		main.FadeScreen("FadeIn");
		Engine.Run(0.5f);
		float intensity = Intensity(main);

		OVRManager.SetMounted(false);
		Assert.True(PlatformSettings.instance.gamePaused);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(AudioListener.pause);
		Assert.Equal(1, unmounted);
		Engine.Run(1f);
		Assert.Equal(intensity, Intensity(main));

		OVRManager.SetMounted(true);
		Assert.False(PlatformSettings.instance.gamePaused);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(AudioListener.pause);
		Engine.Run(0.2f);
		Assert.True(Intensity(main) < intensity);
	}
}
