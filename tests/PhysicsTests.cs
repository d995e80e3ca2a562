/*
 * Checks the physics the levels rely on: gaze pointing in the menu scene, a handcar that tilts to
 * a rail only on the Rail layer, and one trigger enter when a kinematic body passes through an
 * EventTrigger. Path is a shared helper that the other test classes call to get a straight
 * BezierPath.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The physics that the levels rest on: pointing, the rail below the handcar, and trigger messages.
public class PhysicsTests : GameTest
{
	/// <summary>
	/// The inner control points sit at thirds of the line, so the cubic stays on it at even pace; 0
	/// to 30 on z gives inner points at 10 and 20.
	/// </summary>
	public static BezierPath Path(Vector3 start, Vector3 end)
	{
		BezierPath path = MenuScene.Create("Path", Vector3.zero).AddComponent<BezierPath>();
		path.points = new List<Vector3> { start, Vector3.Lerp(start, end, 1f / 3f), Vector3.Lerp(start, end, 2f / 3f), end };
		return path;
	}

	[Fact]
	public void ThePointerReturnsTheBoxItsRayHitsAndNullWhenItPointsAtNothing()
	{
		Load(MenuScene.Name, MenuScene.Build);
		Engine.Frame();
		// Looking ahead hits the hangglider box; pitched straight up the gaze pointer hits
		// nothing.
		Assert.Equal("HanggliderBox", ControllerHandler.instance.GetPointedObject().name);

		ControllerHandler.instance.gazePointer.rotation = Quaternion.Euler(-90f, 0f, 0f);
		Assert.Null(ControllerHandler.instance.GetPointedObject());
	}

	/// <summary>
	/// Builds a rail box tilted 30 degrees about z on the given layer, below a handcar on a 20-unit
	/// path, then runs three seconds and returns the car.
	/// </summary>
	Transform Handcar(int railLayer)
	{
		Transform car = null;
		Load("Rail", () =>
		{
			GameObject rail = MenuScene.Create("Rail", new Vector3(0f, 0f, 10f));
			rail.transform.rotation = Quaternion.Euler(0f, 0f, 30f);
			rail.layer = railLayer;
			rail.AddComponent<BoxCollider>().size = new Vector3(4f, 1f, 40f);
			HandcarPlayer player = MenuScene.Create("Handcar", new Vector3(0f, 2f, 0f)).AddComponent<HandcarPlayer>();
			player.railChecker = player.transform;
			player.breakAnimator = player.gameObject.AddComponent<Animator>();
			player.Init(player.gameObject, Path(new Vector3(0f, 2f, 0f), new Vector3(0f, 2f, 20f)), 0.001f);
			player.FollowPath(true);
			player.SetSpeed(2f, 10f);
			car = player.transform;
		});
		Engine.Run(3f);
		return car;
	}

	[Fact]
	public void TheHandcarRollsToTheNormalOfTheRailLayerOnly()
	{
		// On the Rail layer the car's up matches the tilted rail's normal; on Default it stays
		// upright.
		Near(Quaternion.Euler(0f, 0f, 30f) * Vector3.up, Handcar(LayerMask.NameToLayer("Rail")).up);
		Near(Vector3.up, Handcar(LayerMask.NameToLayer("Default")).up);
	}

	[Fact]
	public void AnObjectMovingIntoAnEventTriggerGetsOneTriggerEnter()
	{
		Santa santa = null;
		Load("Trigger", () =>
		{
			GameObject trigger = MenuScene.Create("SantaLaugh", new Vector3(0f, 0f, 5f));
			trigger.AddComponent<BoxCollider>().isTrigger = true;
			trigger.AddComponent<EventTrigger>().triggerName = "SantaLaugh";
			santa = MenuScene.Create("Santa", Vector3.zero).AddComponent<Santa>();
			santa.gameObject.AddComponent<BoxCollider>();
			santa.gameObject.AddComponent<Rigidbody>().isKinematic = true;
			santa.audioSource = santa.gameObject.AddComponent<AudioSource>();
			santa.laugh = new AudioClip();
		});
		// Sixty steps of 0.1 carry Santa from z 0 to 6 through the trigger at z 5, overlapping it
		// over several frames, yet one laugh is expected.
		for(int i = 0; i < 60; i++)
		{
			santa.transform.position += new Vector3(0f, 0f, 0.1f);
			Engine.Frame();
		}
		Assert.Single(santa.audioSource.oneShots);
	}
}
