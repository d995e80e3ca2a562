using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The start: as Unity does, it loads the first scene, the level select menu, and runs the frame loop
// until the app quits, printing what the user sees.
public static class Program
{
	public static void Main()
	{
		Engine.AddScene(MenuScene.Name, MenuScene.Build);
		SceneManager.LoadScene(MenuScene.Name);
		Engine.Frame();

		EntitlementCheck check = UnityEngine.Object.FindObjectOfType<EntitlementCheck>();
		if(check.entitlementMsg.activeSelf)
			Console.WriteLine("Shown: " + check.entitlementMsg.GetComponent<Text>().text);
		Console.WriteLine("Platform requirements passed: " + PlatformSettings.instance.platformRequirementsPassed);

		Engine.Run(60f);
		Console.WriteLine(Engine.quit ? "The app quit after " + Time.time.ToString("F1") + " s." : "The app is still running.");
	}
}
