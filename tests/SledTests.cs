/*
 * Builds the Christmas level: a sled rider on a straight 400-unit path, a first Santa and a
 * roadrunner catapult that begin the ride, a second Santa who drops a gift, and EventTriggers
 * along z that steer, show the tutorial, swap level groups and end the level. Build takes an
 * optional action that adds hazards in the same scene load, then runs 1.2 seconds so each test
 * starts at the title. Start replays the opening taps and calls the catapult's methods directly,
 * leaving the sled moving. One test follows a whole ride back to the menu; the others check that a
 * trigger fires once and that falling into an abyss ends in a crash.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The Christmas sled level.
public class SledTests : GameTest
{
	SledController sledder;
	SledPlayer player;
	Sled sled;
	Santa santa, secondSanta;
	RoadrunnerCatapult catapult;
	Gift gift;
	GameObject tree, groupA, groupB;
	TutorialHandler tutorial;

	/// <summary>
	/// Each trigger is 20 by 20 across the path, with a depth along z and a float parameter;
	/// Tutorial is ten deep, so the sled stays inside it for a while.
	/// </summary>
	static EventTrigger Param(string name, float z, float param, GameObject paramObject = null, float depth = 1f)
	{
		GameObject o = Trigger(name, new Vector3(0f, 0f, z), paramObject);
		o.GetComponent<BoxCollider>().size = new Vector3(20f, 20f, depth);
		o.GetComponent<EventTrigger>().paramFloat = param;
		return o.GetComponent<EventTrigger>();
	}

	/// <summary>
	/// The group's single child renderer shows whether the group was turned on or off.
	/// </summary>
	static GameObject Group(string name, bool enabled)
	{
		GameObject group = MenuScene.Create(name, Vector3.zero);
		group.AddComponent<InitLevelGroup>().isEnable = enabled;
		MenuScene.Create(name + "Hill", Vector3.zero, group.transform).AddComponent<MeshRenderer>();
		return group;
	}

	/// <summary>
	/// A kinematic body lets trigger events reach Santa as he flies at height 30 from z from to z
	/// to.
	/// </summary>
	Santa Santa(string name, float from, float to, float speed)
	{
		Santa s = MenuScene.Create(name, new Vector3(0f, 30f, from)).AddComponent<Santa>();
		s.gameObject.AddComponent<BoxCollider>();
		s.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		s.audioSource = s.gameObject.AddComponent<AudioSource>();
		s.player = sledder;
		s.roadRunner = MenuScene.Create(name + "Roadrunner", Vector3.zero, s.transform);
		s.roadrunnerAnimator = s.roadRunner.AddComponent<Animator>();
		s.path = PhysicsTests.Path(new Vector3(0f, 30f, from), new Vector3(0f, 30f, to));
		s.moveSpeed = speed;
		s.pathResolution = 0.001f;
		s.deerTransform = MenuScene.Create(name + "Deer", Vector3.zero, s.transform).transform;
		return s;
	}

	void Build(System.Action hazards = null)
	{
		Entitle();
		Load("Christmas", () =>
		{
			Transform pivot, head;
			GameObject o = Rider<ChristmasGameMode>("Sled", new Vector3(0f, 0f, -20f), out pivot, out head);
			sled = MenuScene.Create("SledModel", o.transform.position, pivot).AddComponent<Sled>();
			sled.effects.Add(sled.gameObject.AddComponent<ParticleSystem>());
			sled.stopSound = new AudioClip { name = "Land" };
			sled.sledAudioSource = sled.gameObject.AddComponent<AudioSource>();
			player = o.AddComponent<SledPlayer>();
			player.head = head;
			player.pivot = pivot;
			player.obstacleLayers = 1 << 9;
			player.inputIndicator = MenuScene.Create("Indicator", Vector3.zero).AddComponent<InputIndicator>();
			player.sled = sled;
			sledder = o.AddComponent<SledController>();
			sledder.player = player;
			sledder.magicEffect = MenuScene.Create("Magic", Vector3.zero);
			sledder.sled = sled;
			sledder.sledBase = MenuScene.Create("SledBase", Vector3.zero);
			sledder.sledPlayer = MenuScene.Create("SledPlayer", Vector3.zero, o.transform);
			sledder.christmasDecoration = MenuScene.Create("Decoration", Vector3.zero);
			sledder.startPosition = MenuScene.Create("Start", Vector3.zero).transform;
			sledder.startSpeed = 10f;
			sledder.startAcceleration = 5f;
			sledder.mainCamera = main;
			sledder.collisionCamera = crash;
			sledder.collisionEffect.audioClip = new AudioClip { name = "Crash" };
			// Along z at ground height, so every Param trigger lies on the sled's way.
			sledder.path = PhysicsTests.Path(Vector3.zero, new Vector3(0f, 0f, 400f));
			tutorial = Tutorial();

			santa = Santa("Santa", -100f, 0f, 20f);
			sledder.firstSanta = santa.gameObject;
			// LaunchCatapult lies on the first Santa's path, which runs from -100 to 0 at speed
			// 20.
			Trigger("LaunchCatapult", new Vector3(0f, 30f, -50f));
			catapult = MenuScene.Create("Catapult", Vector3.zero).AddComponent<RoadrunnerCatapult>();
			catapult.roadrunner = MenuScene.Create("Roadrunner", Vector3.zero, catapult.transform);
			catapult.cap = MenuScene.Create("Cap", Vector3.zero, catapult.transform);
			catapult.animator = catapult.gameObject.AddComponent<Animator>();
			catapult.audioSource = catapult.gameObject.AddComponent<AudioSource>();
			catapult.santa = santa.gameObject;
			catapult.speedEffect = MenuScene.Create("Speed", Vector3.zero, catapult.transform).AddComponent<ParticleSystem>();
			catapult.speedEffect.gameObject.SetActive(false);
			sledder.catapult = catapult;

			// The second Santa starts inactive; SetSanta at z 70 activates him, and EndOfLevel
			// takes him as its object.
			secondSanta = Santa("SecondSanta", 100f, 600f, 12f);
			secondSanta.gameObject.SetActive(false);
			gift = MenuScene.Create("Gift", Vector3.zero).AddComponent<Gift>();
			gift.gift = MenuScene.Create("Present", new Vector3(0f, 0f, 100f), gift.transform);
			gift.animator = gift.gift.AddComponent<Animator>();
			gift.startPos = MenuScene.Create("GiftStart", new Vector3(0f, 30f, 150f)).transform;
			gift.endPos = MenuScene.Create("GiftEnd", new Vector3(0f, 0f, 190f)).transform;
			gift.player = o.transform;
			gift.audioSource = gift.gameObject.AddComponent<AudioSource>();
			gift.collectSound = new AudioClip();
			gift.moveSpeed = 20f;
			// The Gift trigger lies on the second Santa's path, 30 up between 100 and 600.
			Trigger("Gift", new Vector3(0f, 30f, 150f), gift.gameObject);

			tree = MenuScene.Create("Tree", Vector3.zero, MenuScene.Create("TreeGroup", Vector3.zero).transform);
			tree.AddComponent<Animator>();
			groupA = Group("GroupA", true);
			groupB = Group("GroupB", false);
			// Along the sled path: steering at 10, GetReady at 20, Fly at 30 and 40 with opposite
			// parameters, Magic on the tree at 50, the group swap at 60, the second Santa at 70,
			// the tutorial at 80 and the end at 200.
			Param("SetSteering", 10f, 2f);
			Param("GetReady", 20f, 1f);
			Param("Fly", 30f, 1f);
			Param("Fly", 40f, -1f);
			Param("Magic", 50f, 0f, tree);
			LevelGroupHandler level = Param("SetLevel", 60f, 0f).gameObject.AddComponent<LevelGroupHandler>();
			level.enableObjects.Add(groupB);
			level.disableObjects.Add(groupA);
			Param("SetSanta", 70f, 1f, secondSanta.gameObject);
			Param("Tutorial", 80f, 0f, null, 10f);
			Param("EndOfLevel", 200f, 0f, secondSanta.gameObject);
			if(hazards != null) hazards();
		});
		Engine.Run(1.2f);
	}

	/// <summary>
	/// The first tap starts the title sequence; after three seconds the catapult methods are called
	/// directly, and five seconds later a second tap starts the ride.
	/// </summary>
	void Start()
	{
		Tap();
		Engine.Run(3f);
		catapult.CatapultLaunchedAnim();
		catapult.CatapultSpeedAnim();
		catapult.RoadrunnerOnBoardAnim();
		Engine.Run(5f);
		Tap();
	}

	[Fact]
	public void SantaLaunchesTheCatapultAndTheSledRidesItsTriggersToTheEnd()
	{
		Build();
		// At the title the listener volume is partway up, and the decoration, Santa, rider and
		// group B are hidden.
		Assert.InRange(AudioListener.volume, 0.05f, 0.95f);
		Assert.False(sledder.christmasDecoration.activeSelf || santa.gameObject.activeSelf || sledder.sledPlayer.activeSelf);
		Assert.False(groupB.GetComponentInChildren<Renderer>().enabled);

		// The first tap shows Santa, who reaches the catapult trigger within three seconds; after
		// the three calls, three sounds have played and the roadrunner has moved from the catapult
		// to Santa.
		Tap();
		Assert.True(santa.gameObject.activeSelf);
		Engine.Run(3f);
		Assert.Contains("Launch", catapult.animator.triggers);
		catapult.CatapultLaunchedAnim();
		catapult.CatapultSpeedAnim();
		catapult.RoadrunnerOnBoardAnim();
		Assert.Equal(3, catapult.audioSource.oneShots.Count);
		Assert.True(santa.roadRunner.activeSelf);
		Assert.False(catapult.roadrunner.activeSelf || catapult.cap.activeSelf);
		// The screen is faded out about 2.9 seconds later; 1.3 seconds on the player is near the
		// start with the rider shown and the base and Santa hidden.
		Engine.Run(2.9f);
		Assert.Equal(0f, main.currentIntensity, 2);
		Engine.Run(1.3f);
		Near(sledder.startPosition.position, player.transform.position, 0.5f);
		Assert.True(sledder.sledPlayer.activeSelf);
		Assert.False(sledder.sledBase.activeSelf || santa.gameObject.activeSelf);

		Engine.Run(1f);
		// The next tap starts the sled sound and effects; holding right moves the pivot right,
		// with the indicator on by then.
		Tap();
		Assert.True(sled.sledAudioSource.isPlaying && sled.effects[0].isPlaying);
		OVRInput.SetButton(OVRInput.Touch.PrimaryTouchpad, true);
		Input.SetAxis("Mouse X", 0.5f);
		Engine.Run(2.5f);
		Assert.True(player.inputIndicator.indicatorEnabled);
		Assert.InRange(player.pivot.localPosition.x, 0.5f, 2f);
		// At GetReady the tutorial panel is fully shown and the sled sound is off; a second later
		// it plays again, with Land as its first one-shot.
		Engine.Run(0.7f);
		Assert.Equal(tutorial.alpha, Alpha(tutorial.getReady));
		Assert.False(sled.sledAudioSource.isPlaying);
		OVRInput.SetButton(OVRInput.Touch.PrimaryTouchpad, false);
		Engine.Run(1f);
		Assert.True(sled.sledAudioSource.isPlaying);
		Assert.Equal("Land", sled.sledAudioSource.oneShots[0].name);
		Engine.Run(1f);
		// Magic shows the effect and triggers the tree, which is destroyed a second later as the
		// decoration appears and SetLevel swaps the groups.
		Assert.True(sledder.magicEffect.activeSelf);
		Assert.Contains("Magic", tree.GetComponent<Animator>().triggers);
		Engine.Run(1f);
		Assert.True(sledder.christmasDecoration.activeSelf);
		Assert.False(tree);
		Assert.True(groupB.GetComponentInChildren<Renderer>().enabled);
		Assert.False(groupA.GetComponentInChildren<Renderer>().enabled);
		Engine.Run(1f);
		Assert.True(secondSanta.gameObject.activeSelf);

		// After fourteen seconds the gift has dropped and been collected once, with Start then
		// Collect on its animator, and the level is set to return; Santa then holds his z and the
		// volume falls below half before the menu loads.
		Engine.Run(14f);
		Assert.Contains("Drop", secondSanta.roadrunnerAnimator.triggers);
		Assert.Single(gift.audioSource.oneShots);
		Assert.Equal(new[] { "Start", "Collect" }, gift.animator.triggers);
		Assert.True(ChristmasGameMode.instance.returnToMenu);
		Assert.False(sled.sledAudioSource.isPlaying);
		Vector3 santaAt = secondSanta.transform.position;
		Engine.Run(10f);
		Assert.Equal(santaAt.z, secondSanta.transform.position.z);
		Assert.True(AudioListener.volume < 0.5f);
		Engine.Run(2f);
		Assert.Equal(MenuScene.Name, SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void EachTriggerTakesEffectOnceWhileTheSledStaysInside()
	{
		// Ten seconds on the sled is inside the deep Tutorial trigger; only entry 4 is at full
		// alpha and entry 3 at zero.
		Build();
		Start();
		Engine.Run(10f);
		Assert.Equal(tutorial.alpha, Alpha(tutorial.tutorialEntries[4]));
		Assert.Equal(0f, Alpha(tutorial.tutorialEntries[3]));
	}

	[Fact]
	public void TheSledFallsIntoAnAbyssAndCrashesSixSecondsLater()
	{
		// The fall is checked through an Abyss EventTrigger at z 15 and through a collider tagged
		// Abyss 20 units down; Engine.Reset clears the previous run before each Build.
		foreach(bool tagged in new[] { false, true })
		{
			Engine.Reset();
			Build(() =>
			{
				if(!tagged) { Param("Abyss", 15f, 0f); return; }
				GameObject abyss = MenuScene.Create("Abyss", new Vector3(0f, -20f, 15f));
				abyss.tag = "Abyss";
				abyss.AddComponent<BoxCollider>();
			});
			Start();
			// Three seconds into the ride the player has left the path and dropped below -1; the
			// crash camera is still off four seconds later and on 1.5 seconds after that, with
			// Crash as the first sound.
			Engine.Run(3f);
			Assert.False(player.followPath);
			Assert.False(sled.sledAudioSource.isPlaying);
			Assert.True(player.transform.position.y < -1f);
			Engine.Run(4f);
			Assert.False(crash.gameObject.activeSelf);
			Engine.Run(1.5f);
			Assert.True(crash.gameObject.activeSelf);
			Assert.Equal("Crash", player.GetComponent<AudioSource>().oneShots[0].name);
		}
	}
}
