/*
 * Checks BezierPath sampling by fraction and by distance, and a Boar that runs a path once it
 * receives the EventTrigger message. TwoSegments builds a seven-point path offset 100 on x;
 * PhysicsTests.Path gives a straight four-point one.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Path following.
public class PathTests : GameTest
{
	/// <summary>
	/// Seven points make two cubic segments sharing (10, 0, 10); offset by x 100 that point is
	/// (110, 0, 10), the expected halfway position, and the path ends at (140, 5, 10).
	/// </summary>
	static BezierPath TwoSegments()
	{
		BezierPath path = MenuScene.Create("Path", new Vector3(100f, 0f, 0f)).AddComponent<BezierPath>();
		path.points = new List<Vector3> { Vector3.zero, new Vector3(0f, 0f, 5f), new Vector3(5f, 0f, 10f), new Vector3(10f, 0f, 10f),
			new Vector3(20f, 0f, 10f), new Vector3(30f, 5f, 10f), new Vector3(40f, 5f, 10f) };
		return path;
	}

	[Fact]
	public void ABoarStartedByItsEventRunsTheWholePathToItsLastPoint()
	{
		Boar boar = null;
		Load("Boar", () =>
		{
			boar = MenuScene.Create("Boar", new Vector3(100f, 0f, 0f)).AddComponent<Boar>();
			boar.path = TwoSegments();
			boar.speedCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 20f));
			boar.animator = boar.gameObject.AddComponent<Animator>();
			boar.startParticles = MenuScene.Create("Dust", Vector3.zero, boar.transform);
		});
		Engine.Frame();
		// Only this message starts the boar; five seconds after its first second it rests on the
		// last point with its dust off.
		boar.gameObject.SendMessage("EventTrigger");
		Engine.Run(1f);
		Assert.True(boar.startParticles.activeSelf);
		Assert.Contains("Run", boar.animator.triggers);
		Assert.InRange(boar.transform.position.x, 101f, 139f);

		Engine.Run(5f);
		Near(new Vector3(140f, 5f, 10f), boar.transform.position, 0.001f);
		Assert.False(boar.startParticles.activeSelf);
	}

	[Fact]
	public void PositionsByPercentageAndByDistance()
	{
		BezierPath path = PhysicsTests.Path(new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 30f));
		path.transform.position = new Vector3(1f, 2f, 3f);
		// Moved to (1, 2, 3), the straight 0..30 path returns world positions: 0.5 gives z 18, and
		// 7 is held at the end.
		Near(new Vector3(1f, 2f, 3f), path.GetPositionAtPercentage(0f), 1e-4f);
		Near(new Vector3(1f, 2f, 33f), path.GetPositionAtPercentage(1f), 1e-4f);
		Near(new Vector3(1f, 2f, 18f), path.GetPositionAtPercentage(0.5f), 1e-4f);
		Near(new Vector3(1f, 2f, 33f), path.GetPositionAtPercentage(7f), 1e-4f);
		Near(new Vector3(110f, 0f, 10f), TwoSegments().GetPositionAtPercentage(0.5f), 1e-4f);

		// By distance 15 units is the midpoint, and 31, past the 30-unit length, returns exactly
		// the end.
		Near(new Vector3(1f, 2f, 18f), path.GetPositionByDistance(15f), 1e-3f);
		Near(new Vector3(1f, 2f, 3f), path.GetPositionByDistance(0f), 1e-4f);
		Vector3 end = path.GetPositionAtPercentage(1f), past = path.GetPositionByDistance(31f);
		Assert.True(end.x == past.x && end.y == past.y && end.z == past.z);
	}
}
