/*
 * Builds small scenes with a camera, platform, danger indicator and trap objects, then advances
 * Engine time and checks animator triggers, one-shot sounds, rigidbody state and whether the
 * indicator renderer is enabled. Scene runs each test's build callback inside Load, after the
 * indicator exists, and steps one frame before any assertion. Most traps are started by sending
 * the EventTrigger message.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Traps and chasers; the danger indicator.
public class TrapTests : GameTest
{
	/// <summary>
	/// Renderer wired into the DangerIndicator; its enabled flag tells the tests whether the
	/// indicator is shown.
	/// </summary>
	Renderer indicator;

	/// <summary>
	/// The dangerMinDistance of 10 is why a danger 9 units away stays unmarked in the indicator
	/// test.
	/// </summary>
	void Scene(Vector3 cameraAt, float cameraYaw, System.Action build)
	{
		Entitle();
		Load("Traps", () =>
		{
			main = MenuScene.Camera("Main Camera", "MainCamera", null, cameraAt);
			main.transform.rotation = Quaternion.Euler(0f, cameraYaw, 0f);
			MenuScene.Platform(main.transform);
			DangerIndicator danger = MenuScene.Create("DangerIndicator", Vector3.zero).AddComponent<DangerIndicator>();
			indicator = danger.gameObject.AddComponent<MeshRenderer>();
			Engine.SetField(danger, "renderer", indicator);
			Engine.SetField(danger, "dangerMinDistance", 10f);
			build();
		});
		Engine.Frame();
	}

	/// <summary>
	/// Every trap gets an AudioSource, and later assertions count one-shots on that source.
	/// </summary>
	static T Trap<T>(string name, Vector3 position) where T : MonoBehaviour, new()
	{
		GameObject o = MenuScene.Create(name, position);
		o.AddComponent<AudioSource>();
		return o.AddComponent<T>();
	}

	static GameObject Danger(Vector3 position)
	{
		GameObject o = MenuScene.Create("Danger", position);
		o.AddComponent<DangerObject>();
		return o;
	}

	[Fact]
	public void TheAnvilFollowsItsPathAndDropsNearThePlayer()
	{
		TrapAnvil trap = null;
		// Yaw 180 faces the camera down negative z, so the anvil moving toward positive z from the
		// origin is behind it and out of view.
		Scene(new Vector3(0f, 25f, -20f), 180f, () =>
		{
			trap = Trap<TrapAnvil>("AnvilTrap", new Vector3(0f, 30f, 0f));
			trap.gameObject.AddComponent<DangerObject>();
			trap.crane1Anim = trap.gameObject.AddComponent<Animator>();
			trap.crane2Anim = MenuScene.Create("Crane2", Vector3.zero, trap.transform).AddComponent<Animator>();
			trap.anvil = MenuScene.Create("Anvil", new Vector3(0f, 28f, 0f), trap.transform);
			trap.anvil.AddComponent<Rigidbody>();
			trap.ropes = MenuScene.Create("Ropes", Vector3.zero, trap.transform);
			trap.player = MenuScene.Create("Player", new Vector3(0f, 25f, 50f)).transform;
			trap.path = PhysicsTests.Path(new Vector3(0f, 30f, 0f), new Vector3(0f, 30f, 60f));
			trap.playerDistance = 10f;
			trap.moveSpeed = 10f;
			trap.maxDelay = 1f;
			trap.audioSource = trap.GetComponent<AudioSource>();
		});
		// The anvil starts kinematic and parented to the trap, so it rides along until dropped.
		Assert.True(trap.anvil.GetComponent<Rigidbody>().isKinematic);
		trap.gameObject.SendMessage("EventTrigger");
		// At moveSpeed 10 for two seconds the trap covers about 20 units of path, hence z between
		// 15 and 25.
		Engine.Run(2f);
		Assert.Contains("Fly", trap.crane1Anim.triggers);
		Assert.Contains("Fly", trap.crane2Anim.triggers);
		Assert.InRange(trap.transform.position.z, 15f, 25f);
		Assert.True(indicator.enabled);
		Assert.True(trap.ropes.activeSelf);

		// By six seconds the trap has come within playerDistance of the player at z 50 and waited
		// out maxDelay, so the anvil is released, detached and falling.
		Engine.Run(4f);
		Assert.False(trap.anvil.GetComponent<Rigidbody>().isKinematic);
		Assert.Null(trap.anvil.transform.parent);
		Assert.False(trap.ropes.activeSelf);
		Assert.Single(trap.audioSource.oneShots);
		Assert.False(indicator.enabled);
		Assert.True(trap.anvil.transform.position.y < 25f);
	}

	[Fact]
	public void EachTrapAndChaserFiresOnlyOnce()
	{
		var traps = new List<MonoBehaviour>();
		GameObject santa = null, chanceDanger = null, chanceTrigger = null;
		Scene(Vector3.zero, 0f, () =>
		{
			TrapBoxingGlove glove = Trap<TrapBoxingGlove>("Glove", Vector3.zero);
			glove.animator = glove.gameObject.AddComponent<Animator>();
			glove.maxDelay = 0.5f;
			TrapCave cave = Trap<TrapCave>("Cave", Vector3.zero);
			cave.animator = cave.gameObject.AddComponent<Animator>();
			TrapMountainCollapse mountain = Trap<TrapMountainCollapse>("Mountain", Vector3.zero);
			mountain.gameObject.AddComponent<Rigidbody>();
			mountain.maxDelay = 0.5f;
			mountain.startForce = new Vector3(0f, 0f, 10f);
			mountain.dustEffect = mountain.gameObject.AddComponent<ParticleSystem>();
			TrapRock rock = Trap<TrapRock>("Rock", Vector3.zero);
			rock.gameObject.AddComponent<Rigidbody>();
			rock.gameObject.AddComponent<ConstantForce>();
			rock.maxDelay = 0.5f;
			rock.startForce = new Vector3(5f, 0f, 0f);
			rock.barricadeObject = MenuScene.Create("Barricade", Vector3.zero);
			TrapRailCollapse rails = Trap<TrapRailCollapse>("Rails", Vector3.zero);
			rails.audioSource = rails.GetComponent<AudioSource>();
			rails.rails.Add(rails.gameObject.AddComponent<Rigidbody>());
			TrapTrain train = Trap<TrapTrain>("Train", Vector3.zero);
			train.animator = train.gameObject.AddComponent<Animator>();
			train.path = PhysicsTests.Path(Vector3.zero, new Vector3(0f, 0f, 100f));
			train.hornDelay = 0.5f;
			train.moveSpeed = 10f;
			Crane crane = Trap<Crane>("Crane", new Vector3(10f, 20f, 0f));
			crane.transform.parent = MenuScene.Create("CraneCircle", Vector3.zero).transform;
			crane.animator = crane.gameObject.AddComponent<Animator>();
			crane.startParticles = MenuScene.Create("CraneDust", Vector3.zero);
			crane.path = PhysicsTests.Path(new Vector3(10f, 20f, 0f), new Vector3(10f, 20f, 100f));
			crane.speedCurve = new AnimationCurve(new Keyframe(0f, 10f));
			Roadrunner roadrunner = Trap<Roadrunner>("Roadrunner", Vector3.zero);
			roadrunner.animator = roadrunner.gameObject.AddComponent<Animator>();
			roadrunner.startParticles = MenuScene.Create("RoadrunnerDust", Vector3.zero);
			roadrunner.path = PhysicsTests.Path(Vector3.zero, new Vector3(0f, 0f, 100f));
			roadrunner.speedCurve = new AnimationCurve(new Keyframe(0f, 10f));
			PlayLevelEffect effect = MenuScene.Create("Effect", Vector3.zero).AddComponent<PlayLevelEffect>();
			effect.particleEffect = effect.gameObject.AddComponent<ParticleSystem>();
			DisableObject disable = MenuScene.Create("Disable", Vector3.zero).AddComponent<DisableObject>();
			SantaTrigger santaTrigger = MenuScene.Create("SantaTrigger", Vector3.zero).AddComponent<SantaTrigger>();
			santaTrigger.enableGameObject = true;
			santa = santaTrigger.santa = MenuScene.Create("Santa", Vector3.zero);
			santa.SetActive(false);
			// List order fixes the indices below: 0 glove, 1 cave, 2 mountain, 3 rock, 4 rails, 5
			// train, 6 crane, 7 roadrunner, 8 effect, 9 disable, 10 Santa trigger.
			traps.AddRange(new MonoBehaviour[] { glove, cave, mountain, rock, rails, train, crane, roadrunner, effect, disable, santaTrigger });

			chanceDanger = Danger(new Vector3(0f, 0f, -60f));
			chanceTrigger = Trigger("LevelEvent", Vector3.zero, chanceDanger);
			// With chance -1 the test expects this trigger destroyed within half a second and its
			// danger, 60 units behind the camera, never lighting the indicator.
			chanceTrigger.GetComponent<EventTrigger>().chance = -1;
		});
		Engine.Run(0.5f);
		Assert.False(chanceTrigger);
		Assert.False(indicator.enabled);
		// Before any trigger the crane, parented to CraneCircle, already moves between frames.
		Vector3 circle = traps[6].transform.position;
		Engine.Frame();
		Assert.NotEqual(circle.x, traps[6].transform.position.x);

		// Every component gets EventTrigger twice, one second apart, so each assertion below shows
		// the second message changed nothing.
		foreach(MonoBehaviour trap in traps) trap.SendMessage("EventTrigger");
		Engine.Run(1f);
		// Undo the first round's visible results so that a second firing would show up.
		santa.SetActive(false);
		traps[9].gameObject.SetActive(true);
		traps[8].GetComponent<ParticleSystem>().Stop();
		foreach(MonoBehaviour trap in traps) trap.SendMessage("EventTrigger");
		Engine.Run(1f);

		Assert.Single(traps[0].GetComponent<Animator>().triggers);
		Assert.Single(traps[0].GetComponent<AudioSource>().oneShots);
		Assert.Single(traps[1].GetComponent<Animator>().triggers);
		// The mountain's speed still equals its startForce of 10 on z, and the rock's equals its 5
		// on x, so neither push was applied twice.
		Assert.Equal(10f, traps[2].GetComponent<Rigidbody>().velocity.z, 3);
		Assert.True(traps[2].GetComponent<AudioSource>().isPlaying && traps[2].GetComponent<ParticleSystem>().isPlaying);
		Assert.Equal(5f, traps[3].GetComponent<Rigidbody>().velocity.x, 3);
		Assert.True(traps[3].GetComponent<ConstantForce>().enabled && ((TrapRock)traps[3]).barricadeObject.activeSelf);
		Assert.Single(traps[4].GetComponent<AudioSource>().oneShots);
		Assert.False(traps[4].GetComponent<Rigidbody>().isKinematic);
		Assert.Single(traps[5].GetComponent<AudioSource>().oneShots);
		// The train, at moveSpeed 10 for about two seconds after the first message, sits near z
		// 20.
		Assert.InRange(traps[5].transform.position.z, 15f, 25f);
		Assert.Single(traps[6].GetComponent<AudioSource>().oneShots);
		Assert.Null(traps[6].transform.parent);
		Assert.Single(traps[7].GetComponent<Animator>().triggers);
		Assert.Single(traps[7].GetComponent<AudioSource>().oneShots);
		Assert.False(traps[8].GetComponent<ParticleSystem>().isPlaying);
		Assert.True(traps[9].gameObject.activeSelf);
		Assert.False(santa.activeSelf);
	}

	[Fact]
	public void TheBoxingGloveGatePunchesAndWithdrawsOnItsTimes()
	{
		TrapBoxingGloveGate gate = null;
		Scene(Vector3.zero, 0f, () =>
		{
			gate = Trap<TrapBoxingGloveGate>("Gate", Vector3.zero);
			gate.audioSource = gate.GetComponent<AudioSource>();
			gate.animator = gate.gameObject.AddComponent<Animator>();
			gate.particleEffect = gate.gameObject.AddComponent<ParticleSystem>();
			gate.inTime = 1f;
			gate.outTime = 0.5f;
		});
		// No EventTrigger is sent: with inTime 1 and outTime 0.5 the gate punches on its own, is
		// withdrawn by 0.8 seconds and punches again by 1.8.
		Engine.Run(0.3f);
		Assert.True(gate.animator.GetBool("Hit"));
		Assert.True(gate.particleEffect.isPlaying);
		Engine.Run(0.5f);
		Assert.False(gate.animator.GetBool("Hit"));
		Engine.Run(1f);
		Assert.True(gate.animator.GetBool("Hit"));
		Assert.Equal(2, gate.audioSource.oneShots.Count);
	}

	[Fact]
	public void TheIndicatorPointsAtTheNearestDangerInRangeOutOfView()
	{
		GameObject behind = null, ahead = null;
		Scene(Vector3.zero, 0f, () =>
		{
			behind = Danger(new Vector3(-60f, 0f, -40f));
			ahead = Danger(new Vector3(0f, 0f, 55f));
			ahead.SetActive(false);
		});
		// The camera faces positive z; the danger at (-60, 0, -40) is 72 units away, behind and to
		// the left, and the indicator is expected 30 units out, 30 degrees left of forward.
		Engine.Frame();
		Assert.True(indicator.enabled);
		Near(new Vector3(-15f, 0f, 25.98f), indicator.transform.position);

		ahead.SetActive(true);
		// Once the nearer danger 55 units ahead is registered, the indicator hides.
		ahead.GetComponent<DangerObject>().RegisterDangerObject();
		Engine.Frame();
		Assert.False(indicator.enabled);
		Object.Destroy(ahead);
		// The 0.1 seconds lets the destroy take effect, returning the indicator to the danger
		// behind.
		Engine.Run(0.1f);
		Assert.True(indicator.enabled);
		behind.SendMessage("RemoveDangerObject");
		Engine.Frame();
		Assert.False(indicator.enabled);

		// Cases: 9 units is inside dangerMinDistance 10; 101 units is out of range; the two
		// 80-unit points lie 40 and 50 degrees left of forward, so the view edge falls between
		// those angles.
		foreach(var (position, shown) in new[] { (new Vector3(0f, 0f, -9f), false), (new Vector3(0f, 0f, -101f), false),
			(new Vector3(-51.42f, 0f, 61.28f), false), (new Vector3(-61.28f, 0f, 51.42f), true) })
		{
			behind.transform.position = position;
			behind.GetComponent<DangerObject>().RegisterDangerObject();
			Engine.Frame();
			Assert.Equal(shown, indicator.enabled);
		}
	}
}
