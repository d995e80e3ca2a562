using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Gaze controls and the skateboard.
public class GazeTests : GameTest
{
	GazeController gaze;
	GazeButton left, hold, down;
	GazeJoystick joystick;
	SkateboardPlayer board;

	static T Gazed<T>(string name, Vector3 position) where T : Component, new()
	{
		GameObject o = MenuScene.Create(name, position);
		o.layer = 5;
		o.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 0.1f);
		return o.AddComponent<T>();
	}

	GazeButton Button(string name, Vector3 position, InteractType type)
	{
		GazeButton button = Gazed<GazeButton>(name, position);
		button.buttonName = name;
		button.type = type;
		button.timeThreshold = 0.5f;
		button.progressBar = button.gameObject.AddComponent<Image>();
		button.animator = button.gameObject.AddComponent<Animator>();
		return button;
	}

	void Build()
	{
		Entitle();
		Load("Skateboard", () =>
		{
			main = MenuScene.Camera("Main Camera", "MainCamera", null, Vector3.zero);
			MenuScene.Platform(main.transform);
			gaze = MenuScene.Create("Gaze", new Vector3(0f, 100f, 0f)).AddComponent<GazeController>();
			gaze.defaultState = true;
			gaze.layerMask = 1 << 5;
			gaze.pointer = MenuScene.Create("Pointer", Vector3.zero, gaze.transform);
			left = Button("Left", new Vector3(0f, 100f, 5f), InteractType.Hold);
			hold = Button("Right", new Vector3(5f, 100f, 0f), InteractType.Click);
			down = Button("Down", new Vector3(-5f, 100f, 0f), InteractType.Hold);
			joystick = Gazed<GazeJoystick>("Stick", new Vector3(0f, 105f, 0f));
			joystick.joystickName = "Stick";

			board = MenuScene.Create("Skateboard", Vector3.zero).AddComponent<SkateboardPlayer>();
			board.pivot = MenuScene.Create("Pivot", Vector3.zero, board.transform).transform;
			board.head = MenuScene.Create("Head", new Vector3(0f, 1.7f, 0f), board.pivot).transform;
			board.path = PhysicsTests.Path(Vector3.zero, new Vector3(0f, 0f, 10f));
			board.obstacleLayers = 1 << 9;
		});
		Engine.Frame();
	}

	[Fact]
	public void TheSkateboardFollowsItsPathSteersAndCrouchesByGaze()
	{
		Build();
		gaze.transform.rotation = Quaternion.Euler(-90f, 0f, 0f);
		board.SetSpeed(5f);
		board.SetSteering(true);
		board.SetSteeringParameters(2f, 20f);
		board.FollowPath(true);
		Engine.Run(1f);
		Assert.InRange(board.transform.position.z, 1f, 9f);
		Assert.Equal(0f, board.pivot.localPosition.x);

		gaze.transform.rotation = Quaternion.identity;
		Engine.Run(1f);
		Assert.True(gaze.GetButton("Left"));
		Assert.InRange(board.pivot.localPosition.x, -2f, -1f);
		Assert.InRange(board.pivot.localRotation.eulerAngles.z, 10f, 20f);

		gaze.transform.rotation = Quaternion.Euler(0f, -90f, 0f);
		Engine.Run(1.5f);
		Assert.False(gaze.GetButton("Left"));
		Assert.True(board.isCrouch);
		Assert.Equal(1.2f, board.head.localPosition.y, 1);

		Engine.Run(5f);
		Assert.True(board.endOfPath);
		Near(new Vector3(0f, 0f, 10f), board.transform.position, 0.001f);
	}

	[Fact]
	public void ClickStartsOverHoldStaysAndLookingAwayResets()
	{
		Build();
		gaze.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
		int presses = 0;
		for(int i = 0; i < 70; i++)
		{
			Engine.Frame();
			if(gaze.GetButton("Right")) presses++;
		}
		Assert.Equal(2, presses);

		gaze.transform.rotation = Quaternion.identity;
		Engine.Run(0.6f);
		Assert.True(left.pressed && gaze.GetButton("Left"));
		Assert.Equal(1f, left.progressBar.fillAmount);
		Assert.True(left.animator.GetBool("Press"));
		Engine.Run(1f);
		Assert.True(left.pressed);
		gaze.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
		Engine.Run(2f / 60f);
		Assert.False(left.pressed);
		Assert.Equal(0f, left.progressBar.fillAmount);

		gaze.SetState(false);
		Assert.False(left.gameObject.activeSelf || joystick.gameObject.activeSelf || gaze.pointer.activeSelf);
		Assert.False(gaze.GetButton("Left"));
	}

	[Fact]
	public void TheJoystickGivesTheHitOffsetWithinItsBoxAndZeroOnceNotHit()
	{
		Build();
		foreach(var (at, expected) in new[] { (new Vector3(0.5f, 104.5f, -1f), new Vector2(0.5f, -0.5f)), (new Vector3(0.9f, 105.9f, -1f), Vector2.zero) })
		{
			gaze.transform.position = at;
			Engine.Frame();
			Assert.Equal(expected.x, gaze.GetJoystick("Stick").x, 3);
			Assert.Equal(expected.y, gaze.GetJoystick("Stick").y, 3);
		}
		gaze.transform.position = new Vector3(0.5f, 104.5f, -1f);
		Engine.Frame();
		gaze.transform.position = new Vector3(10f, 0f, -1f);
		Engine.Frame();
		Assert.Equal(0f, gaze.GetJoystick("Stick").x);

		board.FollowPath(true);
		Engine.Frame();
		GameObject rock = MenuScene.Create("Rock", new Vector3(0f, 1.7f, 5f));
		rock.AddComponent<BoxCollider>();
		Assert.False(board.CheckCollision(10f));
		rock.layer = 9;
		Assert.True(board.CheckCollision(10f));
	}
}
