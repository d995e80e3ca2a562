/*
 * Checks the menu's startup gate: without entitlement a message stays up, taps are ignored and the
 * game quits; with entitlement the requirements pass.
 */
using UnityEngine;
using Xunit;

// The start and the Oculus entitlement.
public class StartTests : GameTest
{
	[Fact]
	public void NotEntitledShowsTheMessageIgnoresInputAndQuitsAfterFiveSeconds()
	{
		Load(MenuScene.Name, MenuScene.Build);
		Engine.Run(2f);
		EntitlementCheck check = Object.FindObjectOfType<EntitlementCheck>();

		Assert.True(check.entitlementMsg.activeSelf);
		Assert.False(PlatformSettings.instance.platformRequirementsPassed);
		Tap();
		Assert.DoesNotContain(Object.FindObjectsOfType<LevelBox>(), box => box.boxSelected);

		// Two plus 2.7 seconds is 4.7, and the game is still running; the extra 0.3 reaches five
		// seconds, by which point quit must have happened.
		Engine.Run(2.7f);
		Assert.False(Engine.quit);
		Engine.Run(0.3f);
		Assert.True(Engine.quit);
	}

	[Fact]
	public void EntitledPassesTheRequirements()
	{
		Entitle();
		Load(MenuScene.Name, MenuScene.Build);
		Engine.Run(6f);

		Assert.False(Object.FindObjectOfType<EntitlementCheck>().entitlementMsg.activeSelf);
		Assert.True(PlatformSettings.instance.platformRequirementsPassed);
		Assert.False(Engine.quit);
	}
}
