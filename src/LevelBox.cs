using UnityEngine;
using UnityEngine.UI;

public class LevelBox : MonoBehaviour
{
	//How to boot the scene associated with this level box
	public string sceneName;
	
	//Text and image for the popup
	public Text description;
	public Image blueprint;
	public Image manual;
	
	//The bore and bore activated will swap in the blueprint UI as needed
	public Sprite blueprintSprite;
	
	//The controller image sprites for the different VR headsets
	public Sprite touchpadSprite;
	public Sprite gearvrControllerSprite;
	public Sprite daydreamControllerSprite;
	
	//This flag dictates whether this level box has been selected
	[HideInInspector] public bool boxSelected;
	
	//Various dispay variables
	private float descriptionDesiredAlpha;

	//Controls the speed of the alpha fade for the UI
	public float fadeSpeed = 3f;


	// Use this for initialization
	void Start ()
	{
		//Default all of the values
		boxSelected = false;
		descriptionDesiredAlpha = 0f;
		
		// Starts fully transparent while keeping the text colour.
		description.color = new Color(description.color.r, description.color.g, description.color.b, descriptionDesiredAlpha);
	}

	// Update is called once per frame
	void Update ()
	{
		UpdateUIAlpha();
	}
	
	//Updates the alpha on the background how over time
	private void UpdateUIAlpha ()
	{
		// Each frame closes a share of the gap, about 5% at 60 fps with fadeSpeed 3, so the alpha
		// approaches its target without reaching it exactly.
		description.color = Color.Lerp(description.color, new Color(description.color.r, description.color.g, description.color.b, descriptionDesiredAlpha), Time.deltaTime * fadeSpeed);
	}
	
	//Select this level
	public void SelectBox ()
	{
		boxSelected = true;
		//Show the info for this level
		descriptionDesiredAlpha = 1f;
		
		//Set the desired sprites
		blueprint.sprite = blueprintSprite;
		//Set the controller image based on the platform
		switch (ControllerHandler.instance.currentController)
		{
			// Both hands of a controller share one sprite. Anything else, including the touchpad,
			// falls to the touchpad sprite.
			case MobileControllerType.GearVRL:
				manual.sprite = gearvrControllerSprite;
				break;
			case MobileControllerType.GearVRR:
				manual.sprite = gearvrControllerSprite;
				break;
			case MobileControllerType.DaydreamR:
				manual.sprite = daydreamControllerSprite;
				break;
			case MobileControllerType.DaydreamL:
				manual.sprite = daydreamControllerSprite;
				break;
			default:
				manual.sprite = touchpadSprite;
				break;
		}
	}
	
	//Call this function to unselect.
	public void UnSelectBox ()
	{
		// Only the description fades; the sprites keep what SelectBox set.
		boxSelected = false;
		//Hide the level details
		descriptionDesiredAlpha = 0f;
	}
}
