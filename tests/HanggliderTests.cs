using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The hang glider level; its tutorial and in-game menu.
public class HanggliderTests : GameTest
{
	HanggliderController glider;
	HanggliderPlayer player;
	TutorialHandler tutorial;
	InGameMenuObject inGameMenu;
	Boar boar;
	SoundEffect enemy;

	/// <summary>
	/// Only layer 9 is in player.obstacleLayers, so the rock at z = 80 crashes the glider only when
	/// obstacleLayer is 9. The Trap at z = 120 always does.
	/// </summary>
	void Build(int obstacleLayer)
	{
		Entitle();
		Load("Hangglider", () =>
		{
			Transform pivot, head;
			GameObject o = Rider<HanggliderGameMode>("Player", new Vector3(0f, 10f, -5f), out pivot, out head);
			player = o.AddComponent<HanggliderPlayer>();
			player.pivot = pivot;
			player.head = head;
			player.obstacleLayers = 1 << 9;
			player.inputIndicator = MenuScene.Create("Indicator", Vector3.zero).AddComponent<InputIndicator>();
			glider = o.AddComponent<HanggliderController>();
			// Speed rises from 0 to 10 over the first second of this curve.
			glider.moveSpeedCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 10f));
			glider.player = player;
			glider.launchPos = MenuScene.Create("Launch", new Vector3(0f, 10f, 0f)).transform;
			glider.hanggliderBase = MenuScene.Create("Base", Vector3.zero);
			glider.hangglider = MenuScene.Create("Glider", Vector3.zero, o.transform);
			glider.mainCamera = main;
			glider.collisionCamera = crash;
			glider.collisionEffect.audioClip = new AudioClip { name = "Crash" };
			glider.path = PhysicsTests.Path(new Vector3(0f, 10f, 0f), new Vector3(0f, 10f, 300f));

			tutorial = Tutorial();
			inGameMenu = MenuScene.Create("InGameMenu", Vector3.zero).AddComponent<InGameMenuObject>();
			inGameMenu.menuObject = MenuScene.Create("MenuSign", new Vector3(3f, 10f, -5f)).transform;
			inGameMenu.menuObject.gameObject.AddComponent<BoxCollider>();
			inGameMenu.hint = MenuScene.Create("Hint", Vector3.zero).AddComponent<UnityEngine.UI.Text>();

			boar = MenuScene.Create("Boar", new Vector3(50f, 0f, 0f)).AddComponent<Boar>();
			boar.path = PhysicsTests.Path(new Vector3(50f, 0f, 0f), new Vector3(50f, 0f, 1000f));
			// The constant curves give the boar a base speed of 1 and a boost speed of 100.
			boar.speedCurve = new AnimationCurve(new Keyframe(0f, 1f));
			boar.boostCurve = new AnimationCurve(new Keyframe(0f, 100f));
			boar.animator = boar.gameObject.AddComponent<Animator>();
			boar.startParticles = MenuScene.Create("Dust", Vector3.zero);
			enemy = MenuScene.Create("Enemy", Vector3.zero).AddComponent<SoundEffect>();
			enemy.audioSource = enemy.gameObject.AddComponent<AudioSource>();
			enemy.audioClip = new AudioClip();

			// The asserted steering bounds match these values. Pivot x stays within 2, pivot y
			// within 1, and the roll stays within 30 degrees.
			EventTrigger steering = Trigger("SetSteering", new Vector3(0f, 10f, 15f)).GetComponent<EventTrigger>();
			steering.paramVector2 = new Vector2(2f, 1f);
			steering.paramVector = new Vector3(30f, 20f, 0f);
			Trigger("LevelEvent", new Vector3(0f, 10f, 25f), boar.gameObject);
			Trigger("Booster", new Vector3(0f, 10f, 30f), boar.gameObject);
			Trigger("EnemySound", new Vector3(0f, 10f, 35f), enemy.gameObject);
			Trigger("Tutorial", new Vector3(0f, 10f, 40f));
			Trigger("EndOfLevel", new Vector3(0f, 10f, 45f));
			Trigger("Trap", new Vector3(0f, 10f, 120f));
			GameObject obstacle = MenuScene.Create("Rock", new Vector3(0f, 10f, 80f));
			obstacle.layer = obstacleLayer;
			obstacle.AddComponent<BoxCollider>();
		});
		// Only loads the level. The launch taps are left to each test.
		Engine.Run(1.2f);
	}

	/// <summary>
	/// Same tap sequence as the first test: two taps 2 seconds apart.
	/// </summary>
	void Launch()
	{
		Tap();
		Engine.Run(2f);
		Tap();
	}

	[Fact]
	public void TheGliderLaunchesFliesThroughItsTriggersAndCrashesIntoATrap()
	{
		Build(0);
		Assert.False(glider.hangglider.activeSelf);
		Assert.True(glider.hanggliderBase.activeSelf);
		Assert.InRange(main.currentIntensity, 0f, 0.2f);

		// After this tap, turning the head away for one frame does not activate the in-game menu.
		Tap();
		player.head.rotation = Quaternion.Euler(0f, 90f, 0f);
		Engine.Frame();
		Assert.False(inGameMenu.isActive);
		player.head.rotation = Quaternion.identity;
		Engine.Run(1.1f);
		// Within 1.1 s of the tap the player stands at the launch position, and the glider
		// replaces its base.
		Near(glider.launchPos.position, player.transform.position);
		Assert.True(glider.hangglider.activeSelf);
		Assert.False(glider.hanggliderBase.activeSelf);
		Engine.Run(1f);
		Tap();
		Engine.Run(1f);
		Assert.InRange(player.transform.position.z, 4f, 6f);
		Assert.InRange(glider.GetComponent<AudioSource>().volume, 0.9f, 1f);
		Engine.Run(1f);
		Assert.InRange(player.transform.position.z, 14f, 16f);
		Assert.True(player.inputIndicator.indicatorEnabled);
		// With the touchpad held, Mouse X 0.5 steers right. Pivot x becomes positive, and the roll
		// of 330–350 means 10–30 degrees the other way.
		OVRInput.SetButton(OVRInput.Touch.PrimaryTouchpad, true);
		Input.SetAxis("Mouse X", 0.5f);
		Engine.Run(1f);
		Assert.InRange(player.pivot.localPosition.x, 0.5f, 2f);
		Assert.InRange(player.pivot.localRotation.eulerAngles.z, 330f, 350f);
		OVRInput.SetButton(OVRInput.Touch.PrimaryTouchpad, false);

		// A connected remote takes over steering. A yaw of 90 degrees keeps the glider turned
		// right without the touchpad.
		OVRInput.SetConnected(OVRInput.Controller.RTrackedRemote, true);
		OVRInput.SetRotation(Quaternion.Euler(0f, 90f, 0f));
		Engine.Run(3f);
		Assert.InRange(player.pivot.localPosition.x, 1f, 2f);
		Assert.InRange(player.pivot.localRotation.eulerAngles.z, 330f, 350f);
		Assert.Contains("Run", boar.animator.triggers);
		Assert.True(boar.transform.position.z > 100f);
		Assert.Single(enemy.audioSource.oneShots);
		Assert.Equal(tutorial.alpha, Alpha(tutorial.tutorialEntries[3]));
		Assert.True(HanggliderGameMode.instance.returnToMenu);

		Engine.Run(8f);
		float crashedAt = player.transform.position.z;
		// The Trap at z = 120 stops the glider, and it stays put afterwards.
		Assert.InRange(crashedAt, 118f, 121f);
		Assert.Equal("Crash", glider.GetComponent<AudioSource>().oneShots[0].name);
		Assert.False(glider.GetComponent<AudioSource>().isPlaying);
		Assert.True(crash.gameObject.activeSelf);
		Assert.False(main.gameObject.activeSelf);
		Assert.Equal(crashedAt, player.transform.position.z);
	}

	[Fact]
	public void OnlyAnObstacleOnTheObstacleLayersCrashesTheGlider()
	{
		Build(9);
		Launch();
		Engine.Run(9f);
		Assert.InRange(player.transform.position.z, 70f, 79f);
		Assert.True(crash.gameObject.activeSelf);

		// Reset clears the first scene so the second Build starts from a fresh level.
		Engine.Reset();
		Build(0);
		Launch();
		Engine.Run(9f);
		// With the rock on layer 0 the glider passes z = 80 but has not yet reached the Trap at z
		// = 120.
		Assert.InRange(player.transform.position.z, 81f, 119f);
		Assert.False(crash.gameObject.activeSelf);
	}

	[Fact]
	public void SteeringStaysWithinTheLimits()
	{
		Build(0);
		Launch();
		OVRInput.SetConnected(OVRInput.Controller.LTrackedRemote, true);
		OVRInput.SetRotation(Quaternion.Euler(60f, -90f, 0f));
		// The steering limits must hold on every frame, not just at the end. The 0.001 margins
		// allow for float rounding.
		for(int i = 0; i < 300; i++)
		{
			Engine.Frame();
			Assert.InRange(player.pivot.localPosition.x, -2.001f, 0.001f);
			Assert.InRange(player.pivot.localPosition.y, -1.001f, 1.001f);
		}
		Assert.InRange(player.pivot.localPosition.x, -2.001f, -1.5f);
		// A full left tilt reaches about the x limit of 2. The roll of 14–30 is the opposite sign
		// to a right turn.
		Assert.InRange(player.pivot.localRotation.eulerAngles.z, 14f, 30.001f);
	}

	[Fact]
	public void TheTutorialFollowsTheLaunchAndTheGazedMenuReturnsToTheMenuBeforeTheStart()
	{
		Build(0);
		Assert.Equal(tutorial.alpha, Alpha(tutorial.tutorialEntries[0]));
		Assert.Equal(0f, Alpha(tutorial.tutorialEntries[1]));
		tutorial.SetGetReady(true);
		Engine.Run(1f);
		Assert.Equal(tutorial.alpha, Alpha(tutorial.getReady));
		tutorial.SetGetReady(false);
		Engine.Run(1f);
		Assert.Equal(0f, Alpha(tutorial.getReady));
		// Switching GetReady on and then off within one frame still leaves it fully faded out.
		tutorial.SetGetReady(true);
		Engine.Frame();
		tutorial.SetGetReady(false);
		Engine.Run(1f);
		Assert.Equal(0f, Alpha(tutorial.getReady));

		Assert.False(inGameMenu.isActive);
		player.head.rotation = Quaternion.Euler(0f, 90f, 0f);
		// Gazing at the sign for 2 seconds activates the menu. Looking away deactivates it within
		// one frame.
		Engine.Run(2f);
		Assert.True(inGameMenu.isActive);
		Assert.Equal(inGameMenu.hintAlpha, inGameMenu.hint.color.a);
		player.head.rotation = Quaternion.identity;
		Engine.Frame();
		Assert.False(inGameMenu.isActive);
		player.head.rotation = Quaternion.Euler(0f, 90f, 0f);
		Engine.Frame();

		// Before launch, the tap goes back to the menu scene even though the gaze returned only
		// one frame ago.
		Tap();
		Assert.Equal(MenuScene.Name, SceneManager.GetActiveScene().name);
	}
}
