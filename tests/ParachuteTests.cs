/*
 * Builds the parachute level around a rider on a straight 300-unit path 20 units up, with a
 * catapult launch pad before it and either a trap crane or a Trap trigger ahead. Build wires
 * ParachuteController to the player, parachute, catapult and fan, and ends with 1.2 seconds of
 * frames so each test starts in a running level. The first two tests play the level through taps,
 * touchpad and remote input: launch, opening, steering, then either the crane's attack or a crash.
 * The last two call the fan and parachute methods directly and check their rules on their own.
 */
using UnityEngine;
using Xunit;

// The parachute level.
public class ParachuteTests : GameTest
{
	ParachuteController jumper;
	ParachutePlayer player;
	Parachute parachute;
	ParachuteFan fan;
	Catapult catapult;
	TrapCrane trapCrane;

	/// <summary>
	/// withCrane picks the hazard: a crane started by a LevelEvent trigger at z 30, or a Trap
	/// trigger at z 40.
	/// </summary>
	void Build(bool withCrane)
	{
		Entitle();
		Load("Parachute", () =>
		{
			Transform pivot, head;
			GameObject o = Rider<ParachuteGameMode>("Player", new Vector3(0f, 0f, -10f), out pivot, out head);
			player = o.AddComponent<ParachutePlayer>();
			player.head = head;
			player.pivot = pivot;
			player.obstacleLayers = 1 << 9;
			player.inputIndicator = MenuScene.Create("Indicator", Vector3.zero).AddComponent<InputIndicator>();

			parachute = MenuScene.Create("Parachute", o.transform.position, o.transform).AddComponent<Parachute>();
			parachute.gameObject.AddComponent<Animator>();
			parachute.renderer = parachute.gameObject.AddComponent<MeshRenderer>();
			fan = MenuScene.Create("Fan", o.transform.position, o.transform).AddComponent<ParachuteFan>();
			fan.gameObject.AddComponent<AudioSource>();
			// The start curve rises 0.5 to 1 over half a second, damage 1 to 2, and stop falls 1
			// to 0 by 0.4 seconds; the fan's audio pitch follows them.
			fan.startCurve = new AnimationCurve(new Keyframe(0f, 0.5f), new Keyframe(0.5f, 1f));
			fan.damageCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.5f, 2f));
			fan.stopCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.4f, 0f), new Keyframe(0.5f, 0f));
			catapult = MenuScene.Create("Catapult", new Vector3(0f, 0f, -5f)).AddComponent<Catapult>();
			catapult.gameObject.AddComponent<Animator>();
			catapult.gameObject.AddComponent<AudioSource>();
			// The launch pad sits 20 up, level with the path, one unit before its start.
			catapult.launchPad = MenuScene.Create("LaunchPad", new Vector3(0f, 20f, -1f), catapult.transform).transform;
			catapult.soundEffect.audioClip = new AudioClip { name = "Launch" };

			jumper = o.AddComponent<ParachuteController>();
			jumper.moveSpeedCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 10f));
			jumper.stopSpeedCurve = new AnimationCurve(new Keyframe(0f, 10f), new Keyframe(1f, 2f));
			jumper.player = player;
			jumper.parachute = parachute;
			jumper.catapult = catapult;
			jumper.fan = fan.gameObject;
			jumper.parachuteNotOverlayedMat = new Material();
			jumper.parachuteRenderer = parachute.renderer;
			// The path runs along z from 0 to 300, so the player's z measures progress.
			jumper.path = PhysicsTests.Path(new Vector3(0f, 20f, 0f), new Vector3(0f, 20f, 300f));
			jumper.mainCamera = main;
			jumper.collisionCamera = crash;
			jumper.collisionEffect.audioClip = new AudioClip { name = "Crash" };
			jumper.parachuteDamageEffect.audioClip = new AudioClip { name = "Damage" };
			jumper.parachuteOpenEffect.audioClip = new AudioClip { name = "Open" };

			EventTrigger open = Trigger("OpenParachute", new Vector3(0f, 20f, 20f)).GetComponent<EventTrigger>();
			open.paramVector = new Vector3(2f, 30f, 0f);
			if(withCrane)
			{
				trapCrane = MenuScene.Create("Crane", new Vector3(10f, 20f, 50f)).AddComponent<TrapCrane>();
				trapCrane.player = o;
				trapCrane.attackPos = MenuScene.Create("Attack", new Vector3(0f, 20f, 50f)).transform;
				trapCrane.escapePos = MenuScene.Create("Escape", new Vector3(0f, 60f, 50f)).transform;
				trapCrane.animator = trapCrane.gameObject.AddComponent<Animator>();
				trapCrane.gameObject.AddComponent<AudioSource>();
				Trigger("LevelEvent", new Vector3(0f, 20f, 30f), trapCrane.gameObject);
			}
			else
				Trigger("Trap", new Vector3(0f, 20f, 40f));
		});
		Engine.Run(1.2f);
	}

	[Fact]
	public void TheCatapultLaunchesTheParachuteOpensAndTheCraneBringsThePlayerDown()
	{
		Build(true);
		// The first tap moves the player onto the launch pad, where it stays; the second plays the
		// Launch trigger and sound, and ReleaseProjectile is called directly to throw the player.
		Tap();
		Engine.Run(1.1f);
		Near(catapult.launchPad.position, player.transform.position);
		Engine.Run(1f);
		Near(catapult.launchPad.position, player.transform.position);

		Tap();
		Assert.Contains("Launch", catapult.GetComponent<Animator>().triggers);
		Assert.Equal("Launch", catapult.GetComponent<AudioSource>().oneShots[0].name);
		catapult.ReleaseProjectile();
		Engine.Run(2f);
		Assert.InRange(player.transform.position.z, 1f, 15f);

		// Past the OpenParachute trigger at z 20 the parachute opens, shows, plays Open, turns on
		// the indicator and starts the fan.
		Engine.Run(1f);
		Assert.Contains("Open", parachute.GetComponent<Animator>().triggers);
		Assert.True(parachute.renderer.enabled);
		Assert.True(player.inputIndicator.indicatorEnabled);
		AudioSource audio = player.GetComponent<AudioSource>();
		Assert.Equal("Open", audio.oneShots[0].name);
		Assert.True(fan.GetComponent<AudioSource>().isPlaying);
		// Touchpad steering left shifts the pivot left and rolls it 5 to 30 degrees, read as
		// 330..355.
		OVRInput.SetButton(OVRInput.Touch.PrimaryTouchpad, true);
		Input.SetAxis("Mouse X", -0.5f);
		Engine.Run(0.5f);
		Assert.InRange(player.pivot.localPosition.x, -2f, -0.3f);
		Assert.InRange(player.pivot.localRotation.eulerAngles.z, 330f, 355f);
		OVRInput.SetButton(OVRInput.Touch.PrimaryTouchpad, false);

		// A right remote yawed 90 degrees steers right; by then the crane has been told to fly and
		// the fan pitch has risen above 1.
		OVRInput.SetConnected(OVRInput.Controller.RTrackedRemote, true);
		OVRInput.SetRotation(Quaternion.Euler(0f, 90f, 0f));
		Engine.Run(1f);
		Assert.InRange(player.pivot.localPosition.x, 0.5f, 2f);
		Assert.Contains("Fly", trapCrane.animator.triggers);
		Assert.Same(jumper.parachuteNotOverlayedMat, parachute.renderer.material);
		Assert.True(fan.GetComponent<AudioSource>().pitch > 1f);

		// The crane damages the parachute, Damage is the second sound after Open, and the player
		// sinks below 15; ten seconds later the crane has been destroyed.
		Engine.Run(3f);
		Assert.Contains("Damage", parachute.GetComponent<Animator>().triggers);
		Assert.Equal("Damage", audio.oneShots[1].name);
		Assert.True(player.transform.position.y < 15f);
		Engine.Run(10f);
		Assert.False(trapCrane);
	}

	[Fact]
	public void ATrapCrashesThePlayerAndStopsTheFan()
	{
		// Without the crane the player stops within a unit of the Trap at z 40; Crash follows
		// Open, the fan stops, the crash camera turns on and z stays where it crashed.
		Build(false);
		Tap();
		Engine.Run(2f);
		Tap();
		catapult.ReleaseProjectile();
		Engine.Run(5.5f);
		float crashedAt = player.transform.position.z;
		Assert.InRange(crashedAt, 39f, 41f);
		Assert.Equal("Crash", player.GetComponent<AudioSource>().oneShots[1].name);
		Assert.False(fan.GetComponent<AudioSource>().isPlaying);
		Assert.True(crash.gameObject.activeSelf);
		Assert.Equal(crashedAt, player.transform.position.z);
	}

	[Fact]
	public void TheFanFollowsOneCurveAtATime()
	{
		Build(false);
		AudioSource audio = fan.GetComponent<AudioSource>();
		// At 0.25 seconds the start curve gives 0.75, midway between its keys, whose tangents are
		// zero.
		fan.StartFan();
		Engine.Run(0.25f);
		Assert.Equal(0.75f, audio.pitch, 1);
		// Pitch near 1 after 0.3 more seconds shows the damage curve waits for the start curve to
		// end; the second damage call then brings the pitch near 2.
		fan.DamageFan();
		Engine.Run(0.3f);
		Assert.InRange(audio.pitch, 0.8f, 1.2f);
		fan.DamageFan();
		Engine.Run(0.6f);
		Assert.InRange(audio.pitch, 1.6f, 2.4f);
		// The stop curve reaches 0 at 0.4 seconds, and the source is no longer playing.
		fan.StopFan();
		Engine.Run(0.6f);
		Assert.Equal(0f, audio.pitch);
		Assert.False(audio.isPlaying);
	}

	[Fact]
	public void TheParachuteOpensOnceAndIsDamagedOnlyWhenOpen()
	{
		Build(false);
		// Damage before opening leaves Base, a second open keeps Open, and opening after damage
		// keeps Damage.
		parachute.DamageParachute();
		Assert.Equal(ParachuteState.Base, parachute.state);
		parachute.OpenParachute();
		parachute.OpenParachute();
		Assert.Equal(ParachuteState.Open, parachute.state);
		parachute.DamageParachute();
		parachute.OpenParachute();
		Assert.Equal(ParachuteState.Damage, parachute.state);
	}
}
