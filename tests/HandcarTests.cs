using System.Linq;
using UnityEngine;
using Xunit;

// The handcar level.
public class HandcarTests : GameTest
{
	HandcarGameMode mode;
	HandcarController handcar;
	HandcarPlayer player;
	HandcarRoadrunner roadrunner;
	Directionpole pole;
	SoundEffect enemy;
	RailGroupHandler railGroup;
	TutorialHandler tutorial;

	/// <summary>
	/// Builds a named trigger and sets the float and Vector2 parameters its event reads. param2
	/// defaults to (0, 0).
	/// </summary>
	static GameObject Param(string name, Vector3 position, float param, Vector2 param2 = default(Vector2))
	{
		GameObject o = Trigger(name, position);
		o.GetComponent<EventTrigger>().paramFloat = param;
		o.GetComponent<EventTrigger>().paramVector2 = param2;
		return o;
	}

	/// <summary>
	/// Only layer 9 is in player.obstacleLayers (1 &lt;&lt; 9), so the rock at z = 25 stops the
	/// handcar only when obstacleLayer is 9. When braking is false, the SetBreak trigger is left
	/// out.
	/// </summary>
	void Build(int obstacleLayer, bool braking = true)
	{
		Entitle();
		Load("Handcar", () =>
		{
			mode = Level<HandcarGameMode>(MenuScene.Create("CameraRig", new Vector3(0f, 5f, -10f)).transform);
			// Two 300-long paths at x = 0 and x = 1. The first test expects exactly one of them to
			// remain active.
			for(int i = 0; i < 2; i++)
			{
				GameObject path = MenuScene.Create("Path" + i, Vector3.zero);
				PhysicsTests.Path(new Vector3(i, 0f, 0f), new Vector3(i, 0f, 300f)).transform.parent = path.transform;
				mode.paths.Add(path);
			}
			GameObject o = MenuScene.Create("Handcar", Vector3.zero);
			o.tag = "Player";
			o.AddComponent<BoxCollider>().isTrigger = true;
			o.AddComponent<Rigidbody>().isKinematic = true;
			o.AddComponent<AudioSource>();
			player = o.AddComponent<HandcarPlayer>();
			player.railChecker = o.transform;
			player.animator = o.AddComponent<Animator>();
			player.breakAnimator = MenuScene.Create("Brake", Vector3.zero, o.transform).AddComponent<Animator>();
			player.obstacleLayers = 1 << 9;
			handcar = o.AddComponent<HandcarController>();
			handcar.player = player;
			handcar.positionOnHandcar = MenuScene.Create("Seat", new Vector3(0f, 1.5f, 0f), o.transform).transform;
			handcar.startSpeed = 5f;
			handcar.startAcceleration = 2f;
			handcar.mainCamera = main;
			handcar.collisionCamera = crash;
			// The first test checks that the ride pitch is currentSpeed * 0.2. For example, a
			// speed of 4 gives a pitch of 0.8.
			handcar.audioPitchScale = 0.2f;
			handcar.collisionEffect.audioClip = new AudioClip { name = "Crash" };
			handcar.impactEffect.audioClip = new AudioClip { name = "Impact" };
			handcar.breakEffect = player.breakAnimator.gameObject.AddComponent<ParticleSystem>();
			handcar.breakAudioSource = player.breakAnimator.gameObject.AddComponent<AudioSource>();
			handcar.breakAudioVolumeCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
			tutorial = Tutorial();

			roadrunner = MenuScene.Create("Roadrunner", new Vector3(20f, 0f, 40f)).AddComponent<HandcarRoadrunner>();
			roadrunner.gameObject.AddComponent<BoxCollider>();
			roadrunner.gameObject.AddComponent<Rigidbody>().isKinematic = true;
			roadrunner.railChecker = roadrunner.transform;
			roadrunner.path = PhysicsTests.Path(new Vector3(20f, 0f, 40f), new Vector3(20f, 0f, 60f));
			roadrunner.cartAnimator = roadrunner.gameObject.AddComponent<Animator>();
			roadrunner.roadrunnerAnimator = MenuScene.Create("Bird", Vector3.zero, roadrunner.transform).AddComponent<Animator>();
			roadrunner.audioSource = roadrunner.gameObject.AddComponent<AudioSource>();
			roadrunner.moveDelay = 1f;
			roadrunner.moveSpeed = 10f;
			roadrunner.acceleration = 5f;
			pole = MenuScene.Create("Pole", new Vector3(30f, 0f, 50f)).AddComponent<Directionpole>();
			pole.animator = pole.gameObject.AddComponent<Animator>();
			Trigger("RoadrunnerDirectionpole", new Vector3(20f, 0f, 50f), pole.gameObject).GetComponent<BoxCollider>().size = new Vector3(2f, 2f, 1f);
			enemy = MenuScene.Create("Enemy", Vector3.zero).AddComponent<SoundEffect>();
			enemy.audioSource = enemy.gameObject.AddComponent<AudioSource>();
			enemy.audioClip = new AudioClip();
			railGroup = Trigger("RailGroup", new Vector3(0f, 0f, 65f)).AddComponent<RailGroupHandler>();
			railGroup.enableObject = MenuScene.Create("NextRails", Vector3.zero);
			railGroup.enableObject.SetActive(false);
			railGroup.disableObject = MenuScene.Create("PastRails", Vector3.zero);

			// The triggers sit along the track from z = 10 to z = 70, with the Trap at z = 150.
			// The timings in the tests depend on these distances.
			Param("SetSpeed", new Vector3(0f, 0f, 10f), 0f, new Vector2(10f, 2f));
			if(braking) Param("SetBreak", new Vector3(0f, 0f, 12f), 0.5f);
			Param("SetRollSpeed", new Vector3(0f, 0f, 14f), 4f);
			Param("SetFollowRotation", new Vector3(0f, 0f, 16f), 5f);
			Trigger("LevelEvent", new Vector3(0f, 0f, 40f), roadrunner.gameObject);
			Trigger("EnemySound", new Vector3(0f, 0f, 45f), enemy.gameObject);
			Trigger("ImpactEffect", new Vector3(0f, 0f, 50f));
			Param("SetAudio", new Vector3(0f, 0f, 55f), 0f);
			Trigger("Tutorial", new Vector3(0f, 0f, 60f));
			Trigger("EndOfLevel", new Vector3(0f, 0f, 70f));
			Trigger("Trap", new Vector3(0f, 0f, 150f));
			// Whether this rock counts as an obstacle depends only on its layer, which the test
			// chooses.
			GameObject obstacle = MenuScene.Create("Rock", new Vector3(0f, 0f, 25f));
			obstacle.layer = obstacleLayer;
			obstacle.AddComponent<BoxCollider>();
		});
		// The tests count their time from after these two taps, which are 2 seconds apart.
		Engine.Run(1.2f);
		Tap();
		Engine.Run(2f);
		Tap();
	}

	void Hold(float seconds)
	{
		OVRInput.SetButton(OVRInput.Touch.PrimaryTouchpad, true);
		Engine.Run(seconds);
		OVRInput.SetButton(OVRInput.Touch.PrimaryTouchpad, false);
	}

	[Fact]
	public void TheHandcarRidesItsRandomPathBrakesMeetsItsTriggersAndCrashes()
	{
		Build(0);
		// Single throws unless exactly one of the two paths is still active.
		GameObject kept = mode.paths.Single(p => p.activeSelf);
		Near(main.transform.parent.position, handcar.positionOnHandcar.position, 2f);
		AudioSource ride = handcar.GetComponent<AudioSource>();
		Engine.Run(2f);
		Assert.True(ride.isPlaying && ride.loop);
		Assert.Equal(player.currentSpeed * 0.2f, ride.pitch, 3);
		Assert.InRange(player.currentSpeed, 3f, 5f);
		Engine.Run(2.5f);
		Assert.True(player.transform.position.z > 16f);
		// The handcar follows the kept path, so its x equals that path's start x (0 or 1).
		Assert.Equal(kept.GetComponentInChildren<BezierPath>().GetPositionAtPercentage(0f).x, player.transform.position.x, 3);

		// By now the handcar has passed SetBreak at z = 12, so holding the touchpad is allowed to
		// brake.
		float speed = player.currentSpeed;
		Hold(1f);
		Assert.True(player.currentSpeed < speed);
		Assert.True(player.breaking && handcar.breakEffect.isPlaying && handcar.breakAudioSource.isPlaying);
		Assert.True(player.breakAnimator.GetBool("Break"));
		// Braking stops once the touchpad is released, and so do its particles and its sound.
		Engine.Run(1f);
		Assert.False(player.breaking || handcar.breakEffect.isPlaying || handcar.breakAudioSource.isPlaying);

		Engine.Run(8f);
		Assert.Contains("Fly", roadrunner.roadrunnerAnimator.triggers);
		Assert.Contains("Move", roadrunner.cartAnimator.triggers);
		Assert.Contains("Use", pole.animator.triggers);
		Assert.False(roadrunner.gameObject.activeSelf);
		Assert.Single(enemy.audioSource.oneShots);
		// The ImpactEffect trigger at z = 50 plays its clip on the ride source. SetAudio at z = 55
		// then stops the loop.
		Assert.Equal("Impact", ride.oneShots[0].name);
		Assert.False(ride.isPlaying);
		Assert.Equal(tutorial.alpha, Alpha(tutorial.tutorialEntries[3]));
		Assert.True(railGroup.enableObject.activeSelf);
		Assert.False(railGroup.disableObject.activeSelf);
		Assert.True(mode.returnToMenu);

		Engine.Run(10f);
		float crashedAt = player.transform.position.z;
		// The Trap at z = 150 stops the handcar within about a metre.
		Assert.InRange(crashedAt, 148f, 151f);
		Assert.Equal("Crash", ride.oneShots.Last().name);
		Assert.True(crash.gameObject.activeSelf);
		// A second collision call plays no further sound and does not move the handcar. The count
		// stays at 2 (Impact, then Crash).
		handcar.CollisionOccurred();
		Assert.Equal(2, ride.oneShots.Count);
		Assert.Equal(crashedAt, player.transform.position.z);
	}

	[Fact]
	public void HoldingTheTriggerBrakesOnlyOnceASetBreakTriggerAllowsIt()
	{
		// Without a SetBreak trigger, holding the touchpad neither brakes nor slows the handcar.
		Build(0, false);
		Engine.Run(4.5f);
		float speed = player.currentSpeed;
		Hold(1f);
		Assert.False(player.breaking);
		Assert.True(player.currentSpeed >= speed);
	}

	[Fact]
	public void OnlyAColliderOnTheObstacleLayersCrashesTheHandcar()
	{
		// On layer 9 the rock at z = 25 crashes the handcar long before the Trap.
		Build(9);
		Engine.Run(6f);
		Assert.InRange(player.transform.position.z, 24f, 26f);
		Assert.True(crash.gameObject.activeSelf);
	}
}
