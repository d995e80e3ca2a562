using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Every test starts from a cleared engine: the tests share its static scene.
public abstract class GameTest
{
	protected GameTest() { Engine.Reset(); }

	protected static void Load(string name, System.Action build)
	{
		Engine.AddScene(name, build);
		SceneManager.LoadScene(name);
	}

	protected static void Entitle()
	{
		Oculus.Platform.Entitlements.entitled = true;
	}

	protected static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
	{
		Assert.True(Vector3.Distance(expected, actual) <= tolerance, "expected " + expected + " but was " + actual);
	}

	// A tap on the touchpad: touched for a few frames, then released.
	protected static void Tap()
	{
		OVRInput.SetButton(OVRInput.Touch.PrimaryTouchpad, true);
		Engine.Run(0.1f);
		OVRInput.SetButton(OVRInput.Touch.PrimaryTouchpad, false);
		Engine.Frame();
	}

	// A pull of a Gear VR remote's trigger.
	protected static void Pull()
	{
		OVRInput.SetButton(OVRInput.Button.PrimaryIndexTrigger, true);
		Engine.Frame();
		OVRInput.SetButton(OVRInput.Button.PrimaryIndexTrigger, false);
		Engine.Frame();
	}
}
