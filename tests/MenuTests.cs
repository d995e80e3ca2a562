/*
 * Runs the menu scene from MenuScene.Build and checks gaze selection of level boxes, then the
 * three taps that move the head to the designer board, lower the blueprint and load the level. The
 * other tests check when taps are ignored: in the first second, within half a second of an
 * accepted tap, and during a fade. LoadMenu must run first; it caches MenuHandler.instance and the
 * first two level boxes.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;
using AntiheroSimulator;
using Xunit;

// The level select menu.
public class MenuTests : GameTest
{
	MenuHandler menu;
	LevelBox hangglider, handcar;

	void LoadMenu()
	{
		Entitle();
		Load(MenuScene.Name, MenuScene.Build);
		menu = MenuHandler.instance;
		hangglider = menu.levelBoxes[0];
		handcar = menu.levelBoxes[1];
	}

	[Fact]
	public void PointingSelectsATriggerMovesTheHeadAndTheThirdLoadsTheLevel()
	{
		LoadMenu();
		// Facing forward for 1.2 seconds selects the hangglider box, fades its description in and
		// shows its sprites.
		Engine.Run(1.2f);
		Assert.True(hangglider.boxSelected);
		Assert.False(handcar.boxSelected);
		Assert.InRange(hangglider.description.color.a, 0.01f, 0.99f);
		Assert.Same(hangglider.blueprintSprite, menu.blueprint.sprite);
		Assert.Same(hangglider.touchpadSprite, menu.manual.sprite);

		// Turning 90 degrees left points away from the box and deselects it.
		menu.head.rotation = Quaternion.Euler(0f, -90f, 0f);
		Engine.Frame();
		Assert.False(hangglider.boxSelected);

		menu.head.rotation = Quaternion.identity;
		Tap();
		Engine.Run(0.5f);
		Assert.InRange(Camera.main.GetComponent<ScreenOverlay>().intensity, 0.3f, 0.7f);
		Assert.Equal("Select", menu.GetComponent<AudioSource>().oneShots.Last().name);
		Engine.Run(0.7f);
		Near(menu.designerBoardPosition.position, menu.head.position);

		Engine.Run(1f);
		float alpha = menu.blueprint.color.a;
		Tap();
		Engine.Run(0.5f);
		Assert.True(menu.blueprint.color.a < alpha);

		// The load is not done 0.9 seconds after the third tap, but it is 0.2 seconds later.
		Tap();
		Engine.Run(0.9f);
		Assert.Equal(MenuScene.Name, SceneManager.GetActiveScene().name);
		Engine.Run(0.2f);
		Assert.Equal("Hangglider", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void ATapInTheFirstSecondOrWithinHalfASecondOfTheLastDoesNothing()
	{
		LoadMenu();
		Engine.Run(0.5f);
		// A tap at 0.5 seconds is ignored, so the head stays put; the tap 0.2 seconds after the
		// accepted one is also ignored, keeping the blueprint opaque.
		Tap();
		Engine.Run(2.5f);
		Near(Vector3.zero, menu.head.position);

		Tap();
		Engine.Run(0.2f);
		Tap();
		Engine.Run(2.5f);
		Assert.Equal(1f, menu.blueprint.color.a, 2);
	}

	[Fact]
	public void ATapDuringAFadeIsRefusedAndALaterOneTakesEffect()
	{
		LoadMenu();
		// Only one of the four taps is expected to reach the board, since the scene is still the
		// menu afterwards.
		menu.cameraEffectsHandler.fadeCurves[0] = MenuScene.Fade("FadeIn", 0f, 1f, 3f, 0f);
		Engine.Run(1.2f);
		Tap();
		Engine.Run(2f);
		Tap();
		Engine.Run(0.5f);
		Tap();
		Engine.Run(0.5f);
		Tap();
		Engine.Run(1.5f);
		Near(menu.designerBoardPosition.position, menu.head.position);
		Assert.Equal(MenuScene.Name, SceneManager.GetActiveScene().name);

		Tap();
		Engine.Run(1.2f);
		Assert.Equal("Hangglider", SceneManager.GetActiveScene().name);
	}
}
