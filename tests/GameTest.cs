using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Every test starts from a cleared engine: the tests share its static scene.
public abstract class GameTest
{
	protected GameTest() { Engine.Reset(); }

	protected CameraEffectsHandler main, crash;
	protected ControllerHandler controller;
	protected AudioMixer mixer;

	// What every level holds: the main camera on the head, the platform, the crash camera and the game mode.
	protected T Level<T>(Transform head) where T : MonoBehaviour, new()
	{
		main = MenuScene.Camera("Main Camera", "MainCamera", head, head.position);
		controller = MenuScene.Platform(main.transform);
		crash = MenuScene.Camera("CollisionCamera", "Untagged", null, new Vector3(0f, 20f, -10f));
		crash.gameObject.AddComponent<CollisionCamera>().length = 2f;
		T mode = MenuScene.Create("GameMode", Vector3.zero).AddComponent<T>();
		mixer = new AudioMixer();
		Engine.SetField(mode, "audioMixer", mixer);
		Engine.SetField(mode, "menuScene", MenuScene.Name);
		return mode;
	}

	// The player's object, with its collider, kinematic body and audio, and the pivot and head that carry the main camera.
	protected GameObject Rider<T>(string name, Vector3 position, out Transform pivot, out Transform head) where T : MonoBehaviour, new()
	{
		GameObject o = MenuScene.Create(name, position);
		o.AddComponent<BoxCollider>();
		o.AddComponent<Rigidbody>().isKinematic = true;
		o.AddComponent<AudioSource>();
		pivot = MenuScene.Create("Pivot", position, o.transform).transform;
		head = MenuScene.Create("Head", position, pivot).transform;
		Level<T>(head);
		return o;
	}

	protected static GameObject Trigger(string name, Vector3 position, GameObject param = null)
	{
		GameObject o = MenuScene.Create(name, position);
		o.AddComponent<BoxCollider>().size = new Vector3(20f, 20f, 1f);
		o.GetComponent<BoxCollider>().isTrigger = true;
		EventTrigger trigger = o.AddComponent<EventTrigger>();
		trigger.triggerName = name;
		trigger.paramGameObject = param;
		return o;
	}

	protected static TutorialHandler Tutorial()
	{
		TutorialHandler tutorial = MenuScene.Create("Tutorial", Vector3.zero).AddComponent<TutorialHandler>();
		for(int i = 0; i < 5; i++)
			tutorial.tutorialEntries.Add(MenuScene.Create("Entry" + i, Vector3.zero, MenuScene.Create("Tutorial" + i, Vector3.zero).transform).AddComponent<UnityEngine.UI.Text>().transform.parent.gameObject);
		tutorial.getReady = MenuScene.Create("GetReady", Vector3.zero);
		tutorial.getReady.AddComponent<UnityEngine.UI.Text>();
		return tutorial;
	}

	protected static float Alpha(GameObject entry) { return entry.GetComponentInChildren<UnityEngine.UI.Text>().color.a; }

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

	// A tap on the touchpad: touched for a few frames, then released, and a frame more for the scripts
	// that update before the controller.
	protected static void Tap()
	{
		OVRInput.SetButton(OVRInput.Touch.PrimaryTouchpad, true);
		Engine.Run(0.1f);
		OVRInput.SetButton(OVRInput.Touch.PrimaryTouchpad, false);
		Engine.Run(2f / 60f);
	}

	// A pull of a Gear VR remote's trigger.
	protected static void Pull()
	{
		OVRInput.SetButton(OVRInput.Button.PrimaryIndexTrigger, true);
		Engine.Frame();
		OVRInput.SetButton(OVRInput.Button.PrimaryIndexTrigger, false);
		Engine.Run(2f / 60f);
	}
}
