using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using AntiheroSimulator;

// The level select menu, the first scene, built in code as its scene file would set it up.
public static class MenuScene
{
	public const string Name = "Menu";

	public static GameObject Create(string name, Vector3 position, Transform parent = null)
	{
		GameObject o = new GameObject(name);
		o.transform.parent = parent;
		o.transform.position = position;
		return o;
	}

	public static FadeCurve Fade(string name, params float[] timesAndValues)
	{
		List<Keyframe> keys = new List<Keyframe>();
		for(int i = 0; i < timesAndValues.Length; i += 2) keys.Add(new Keyframe(timesAndValues[i], timesAndValues[i + 1]));
		return new FadeCurve { name = name, curve = new AnimationCurve(keys.ToArray()) };
	}

	// A camera with its screen overlay and the four fades.
	public static CameraEffectsHandler Camera(string name, string tag, Transform parent, Vector3 position)
	{
		GameObject o = Create(name, position, parent);
		o.tag = tag;
		o.AddComponent<UnityEngine.Camera>();
		o.AddComponent<ScreenOverlay>();
		CameraEffectsHandler effects = o.AddComponent<CameraEffectsHandler>();
		effects.fadeCurves.Add(Fade("FadeIn", 0f, 1f, 1f, 0f));
		effects.fadeCurves.Add(Fade("FadeOut", 0f, 0f, 1f, 1f));
		effects.fadeCurves.Add(Fade("FadeOutIn", 0f, 0f, 1f, 1f, 2f, 0f));
		effects.fadeCurves.Add(Fade("FadeOutFast", 0f, 0f, 0.3f, 1f));
		return effects;
	}

	// The platform, the entitlement check and the controller, which every scene holds.
	public static ControllerHandler Platform(Transform gazePointer)
	{
		Create("PlatformSettings", Vector3.zero).AddComponent<PlatformSettings>();
		EntitlementCheck entitlement = Create("EntitlementCheck", Vector3.zero).AddComponent<EntitlementCheck>();
		entitlement.appid = "0";
		entitlement.entitlementMsg = Create("EntitlementMessage", Vector3.zero);
		entitlement.entitlementMsg.AddComponent<Text>().text = "You are not entitled to play this game.";

		ControllerHandler controller = Create("ControllerHandler", Vector3.zero).AddComponent<ControllerHandler>();
		controller.touch.Add(Create("TouchpadManual", Vector3.zero));
		controller.gearVRL.Add(Create("GearVRControllerL", Vector3.zero));
		controller.gearVRR.Add(Create("GearVRControllerR", Vector3.zero));
		controller.gazePointer = gazePointer;
		controller.gearVRLPointer = controller.gearVRL[0].transform;
		controller.gearVRRPointer = controller.gearVRR[0].transform;
		Engine.SetField(controller, "controllerDisconnectedMsg", Create("ControllerDisconnected", Vector3.zero));
		return controller;
	}

	static LevelBox Box(string sceneName, Vector3 position, Image blueprint, Image manual)
	{
		GameObject o = Create(sceneName + "Box", position);
		o.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 2f);
		LevelBox box = o.AddComponent<LevelBox>();
		box.sceneName = sceneName;
		box.description = Create(sceneName + "Description", position, o.transform).AddComponent<Text>();
		box.blueprint = blueprint;
		box.manual = manual;
		box.blueprintSprite = new Sprite { name = sceneName + "Blueprint" };
		box.touchpadSprite = new Sprite { name = "Touchpad" };
		box.gearvrControllerSprite = new Sprite { name = "GearVRController" };
		return box;
	}

	public static void Build()
	{
		GameObject head = Create("Head", Vector3.zero);
		CameraEffectsHandler camera = Camera("Main Camera", "MainCamera", head.transform, new Vector3(0f, 1.7f, 0f));
		Platform(camera.transform);

		GameObject board = Create("DesignerBoard", new Vector3(0f, 0f, -20f));
		board.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
		MenuHandler menu = Create("MenuHandler", Vector3.zero).AddComponent<MenuHandler>();
		menu.gameObject.AddComponent<AudioSource>();
		menu.startSoundEffect.audioClip = new AudioClip { name = "Start" };
		menu.selectSoundEffect.audioClip = new AudioClip { name = "Select" };
		menu.head = head.transform;
		menu.designerBoardPosition = board.transform;
		menu.cameraEffectsHandler = camera;
		menu.blueprint = Create("Blueprint", board.transform.position).AddComponent<Image>();
		menu.manual = Create("Manual", board.transform.position).AddComponent<Image>();
		menu.levelBoxes.Add(Box("Hangglider", new Vector3(0f, 1.7f, 10f), menu.blueprint, menu.manual));
		menu.levelBoxes.Add(Box("Handcar", new Vector3(10f, 1.7f, 0f), menu.blueprint, menu.manual));
	}
}
