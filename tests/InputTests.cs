/*
 * Builds one scene and feeds it simulated touchpad, mouse-axis, button and remote input, checking
 * that ControllerHandler, InputIndicator, the info text, TouchController and GearVrController all
 * read the same input. Build runs inside Load and gives the camera and platform, four indicator
 * arrows, a remote with pointer and laser, and a wall for the laser to hit. Each check depends on
 * which inputs were set before the following Engine.Frame or Engine.Run.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Controller input, with the indicator, the info text, the touch controller and the remote's laser.
public class InputTests : GameTest
{
	ControllerHandler controller;
	InputIndicator indicator;
	Text info;
	TouchController touch;
	GearVrController remote;
	Transform pointer;
	LineRenderer laser;

	static Image Arrow(string name) { return MenuScene.Create(name, Vector3.zero).AddComponent<Image>(); }

	void Build()
	{
		CameraEffectsHandler camera = MenuScene.Camera("Main Camera", "MainCamera", null, new Vector3(0f, 1.7f, 0f));
		controller = MenuScene.Platform(camera.transform);
		indicator = MenuScene.Create("Indicator", Vector3.zero).AddComponent<InputIndicator>();
		indicator.left = Arrow("Left");
		indicator.right = Arrow("Right");
		indicator.up = Arrow("Up");
		indicator.down = Arrow("Down");
		// Black for min and white for max let the arrow colours be checked by equality.
		indicator.min = new Color(0f, 0f, 0f, 1f);
		indicator.max = new Color(1f, 1f, 1f, 1f);
		info = MenuScene.Create("Info", Vector3.zero).AddComponent<Text>();
		info.gameObject.AddComponent<InfoHandler>();
		touch = MenuScene.Create("Touch", Vector3.zero).AddComponent<TouchController>();
		// The remote and its pointer share one position 1.2 units up, level with the wall's
		// centre.
		remote = MenuScene.Create("Remote", new Vector3(0.3f, 1.2f, 0f)).AddComponent<GearVrController>();
		pointer = MenuScene.Create("Pointer", new Vector3(0.3f, 1.2f, 0f), remote.transform).transform;
		laser = remote.gameObject.AddComponent<LineRenderer>();
		Engine.SetField(remote, "pointer", pointer);
		Engine.SetField(remote, "laser", laser);
		// The wall is 1 deep and centred at z 5, so its near face is at z 4.5, the laser end
		// expected when the pointer is level.
		MenuScene.Create("Wall", new Vector3(0f, 1.2f, 5f)).AddComponent<BoxCollider>().size = new Vector3(2f, 10f, 1f);
	}

	[Fact]
	public void TouchpadSwipesAndTapsThenARemoteTiltsAndTriggers()
	{
		Load("Input", Build);
		Engine.Frame();
		// Touchpad held, Mouse X at 0.3 and Fire1 held together read as a held swipe to the right
		// for half a second.
		OVRInput.SetButton(OVRInput.Touch.PrimaryTouchpad, true);
		Input.SetAxis("Mouse X", 0.3f);
		Input.SetButton("Fire1", true);
		indicator.indicatorEnabled = true;
		Engine.Run(0.5f);
		Assert.True(controller.getTrigger);
		Assert.False(controller.getTriggerDown);
		Assert.Equal(1f, controller.joystickInput.x);
		Assert.Equal(indicator.max, indicator.right.color);
		Assert.Equal(indicator.min, indicator.left.color);
		// The info text holds the frame rate and the joystick value.
		Assert.Equal("60 FPS\n(1.0, 0.0)", info.text);
		Assert.True(touch.GetTouch());
		Assert.InRange(touch.joystickInput.x, 0.05f, 0.99f);

		// Release reads as a trigger press and a tap for one frame; the joystick x then eases into
		// 0.1..0.9 rather than dropping to zero.
		OVRInput.SetButton(OVRInput.Touch.PrimaryTouchpad, false);
		Input.SetButton("Fire1", false);
		Engine.Frame();
		Assert.True(controller.getTriggerDown);
		Assert.True(touch.GetTap());
		Engine.Run(0.5f);
		Assert.InRange(controller.joystickInput.x, 0.1f, 0.9f);

		// A connected right remote replaces the touch controller; a 30 degree yaw gives joystick x
		// sin 30 = 0.5.
		OVRInput.SetConnected(OVRInput.Controller.RTrackedRemote, true);
		OVRInput.SetRotation(Quaternion.Euler(0f, 30f, 0f));
		Engine.Frame();
		Assert.Equal(MobileControllerType.GearVRR, controller.currentController);
		Assert.True(controller.gearVRR[0].activeSelf);
		Assert.False(controller.touch[0].activeSelf);
		Assert.Equal(GearVrControllerType.GearVr, touch.currentController);
		Assert.Equal(0.5f, controller.joystickInput.x, 3);
		Assert.True(remote.transform.localRotation == Quaternion.Euler(0f, 30f, 0f));
		// With nothing ahead the laser reaches ten units along the pointer; level, its ray stops
		// on the wall.
		Near(pointer.position + pointer.forward * 10f, laser.positions[1]);

		OVRInput.SetRotation(Quaternion.identity);
		Engine.Frame();
		Near(new Vector3(pointer.position.x, pointer.position.y, 4.5f), laser.positions[1]);

		Pull();
		OVRInput.SetButton(OVRInput.Button.One, true);
		Engine.Frame();
		Assert.True(controller.getTriggerDown);
	}

	[Fact]
	public void RemotesSwitchTheControllerAndTheRelativeRotationRecentresTheJoystick()
	{
		Load("Input", Build);
		Engine.SetField(controller, "useRelativeJoysticRot", true);
		OVRInput.SetConnected(OVRInput.Controller.LTrackedRemote, true);
		OVRInput.SetRotation(Quaternion.Euler(0f, 30f, 0f));
		Engine.Frame();
		Assert.Equal(MobileControllerType.GearVRL, controller.currentController);
		Assert.True(controller.gearVRL[0].activeSelf);
		Assert.False(controller.gearVRR[0].activeSelf);

		// The current orientation, yaw 30, becomes the reference: pitch -90 then gives y 1, and
		// yaw 40 gives x sin 10 degrees, about 0.174.
		controller.relativeJoyRot = controller.orientation;
		OVRInput.SetRotation(Quaternion.Euler(-90f, 40f, 0f));
		Engine.Frame();
		Assert.Equal(1f, controller.joystickInput.y, 3);
		OVRInput.SetRotation(Quaternion.Euler(0f, 40f, 0f));
		Engine.Frame();
		Assert.Equal((float)System.Math.Sin(10f * Mathf.Deg2Rad), controller.joystickInput.x, 3);

		// Disconnecting the remote falls back to the touchpad.
		OVRInput.SetConnected(OVRInput.Controller.LTrackedRemote, false);
		Engine.Frame();
		Assert.Equal(MobileControllerType.Touchpad, controller.currentController);
		Assert.True(controller.touch[0].activeSelf);
		Assert.False(controller.gearVRL[0].activeSelf);
	}
}
