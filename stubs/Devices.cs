// Stand-in for the headset's devices: Unity's Input, the Oculus OVR input and manager, and Google VR.
// The host (the start, a test) sets their state through the Set… members; Down and Up hold only
// in the frame in which that state changed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine
{
	public enum KeyCode { Escape }

	// The held state of a device's buttons, with the Down and Up edges of the current frame.
	internal class Buttons
	{
		readonly Dictionary<object, bool> held = new Dictionary<object, bool>(), last = new Dictionary<object, bool>(), down = new Dictionary<object, bool>(), up = new Dictionary<object, bool>();

		static bool Get(Dictionary<object, bool> states, object key) { bool v; return states.TryGetValue(key, out v) && v; }
		internal bool Held(object key) { return Get(held, key); }
		internal bool Down(object key) { return Get(down, key); }
		internal bool Up(object key) { return Get(up, key); }
		internal void Set(object key, bool pressed) { held[key] = pressed; }

		internal void Edges()
		{
			down.Clear();
			up.Clear();
			foreach(KeyValuePair<object, bool> state in held)
			{
				down[state.Key] = state.Value && !Get(last, state.Key);
				up[state.Key] = !state.Value && Get(last, state.Key);
			}
			last.Clear();
			foreach(KeyValuePair<object, bool> state in held) last[state.Key] = state.Value;
		}

		internal void Clear()
		{
			held.Clear();
			last.Clear();
			down.Clear();
			up.Clear();
		}
	}

	public static class Input
	{
		static Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static readonly Buttons buttons = new Buttons();

		public static bool backButtonLeavesApp { get; set; }

		public static float GetAxis(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0f; }
		public static bool GetButton(string buttonName) { return buttons.Held(buttonName); }
		public static bool GetButtonUp(string buttonName) { return buttons.Up(buttonName); }
		public static bool GetKeyDown(KeyCode key) { return buttons.Down(key); }

		public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
		public static void SetButton(object button, bool pressed) { buttons.Set(button, pressed); }

		internal static void Reset()
		{
			axes.Clear();
			buttons.Clear();
		}
	}
}

public static class OVRInput
{
	public enum Controller { None, LTrackedRemote, RTrackedRemote, Touchpad, Active }
	public enum Button { One, PrimaryIndexTrigger }
	public enum Touch { PrimaryTouchpad }

	static HashSet<Controller> connected = new HashSet<Controller>();
	internal static readonly Buttons buttons = new Buttons();
	static Quaternion rotation = Quaternion.identity;

	public static bool IsControllerConnected(Controller controller) { return connected.Contains(controller); }
	public static bool Get(Button button, Controller controller) { return buttons.Held(button); }
	public static bool Get(Touch touch, Controller controller) { return buttons.Held(touch); }
	public static bool GetDown(Button button, Controller controller) { return buttons.Down(button); }
	public static bool GetUp(Touch touch, Controller controller) { return buttons.Up(touch); }
	public static Quaternion GetLocalControllerRotation(Controller controller) { return rotation; }
	public static void RecenterController(Controller controller) { }

	public static Controller GetActiveController()
	{
		return connected.Contains(Controller.RTrackedRemote) ? Controller.RTrackedRemote : connected.Contains(Controller.LTrackedRemote) ? Controller.LTrackedRemote : Controller.Touchpad;
	}

	// Host side: a remote connects or disconnects, a button or the touchpad is held or released, the remote turns.
	public static void SetConnected(Controller controller, bool isConnected) { if(isConnected) connected.Add(controller); else connected.Remove(controller); }
	public static void SetButton(object buttonOrTouch, bool pressed) { buttons.Set(buttonOrTouch, pressed); }
	public static void SetRotation(Quaternion remoteRotation) { rotation = remoteRotation; }

	internal static void Reset()
	{
		connected.Clear();
		buttons.Clear();
		rotation = Quaternion.identity;
	}
}

public static class OVRManager
{
	public static event Action HMDMounted, HMDUnmounted;

	// Host side: the headset's proximity sensor.
	public static void SetMounted(bool mounted)
	{
		Action handler = mounted ? HMDMounted : HMDUnmounted;
		if(handler != null) handler();
	}

	internal static void Reset() { HMDMounted = HMDUnmounted = null; }
}

public static class OVRPlugin
{
	public static float GetAppFramerate() { return (float)Math.Round(1f / Time.unscaledDeltaTime); }
}

public static class GvrSettings
{
	public enum UserPrefsHandedness { Right, Left }
	public static UserPrefsHandedness Handedness { get; set; }
}

public enum GvrConnectionState { Disconnected, Connected }

public static class GvrControllerInput
{
	public static GvrConnectionState State { get; set; }
	public static bool ClickButton { get; set; }
	public static bool ClickButtonDown { get; set; }
	public static bool AppButton { get; set; }
	public static bool AppButtonDown { get; set; }
	public static bool Recentered { get; set; }
	public static Quaternion Orientation { get; set; } = Quaternion.identity;
}
