/*
 * On GearVR only, this script starts asynchronous platform setup with appid and asks whether the
 * user is entitled. platformRequirementsPassed stays false until the answer arrives. An error
 * shows entitlementMsg and quits the app five seconds later.
 */
using UnityEngine;
using Oculus.Platform;

public class EntitlementCheck : MonoBehaviour {

	public string appid;
	public GameObject entitlementMsg;
	
	void Start () {
		entitlementMsg.SetActive(false);

		if(PlatformSettings.instance.platform != MobilePlatform.GearVR)
			return;

		PlatformSettings.instance.platformRequirementsPassed = true;

		// If Core is already initialized, no check runs and the flag stays true.
		if (!Core.IsInitialized()) {
			PlatformSettings.instance.platformRequirementsPassed = false;
			Core.AsyncInitialize (appid);
			Entitlements.IsUserEntitledToApplication ().OnComplete (EntitlementsCallback);
		}
	}

	void EntitlementsCallback(Message message) {
		if (message.IsError) {
			PlatformSettings.instance.platformRequirementsPassed = false;
			entitlementMsg.SetActive(true);
			Invoke("CloseApp", 5);
		} else {
			PlatformSettings.instance.platformRequirementsPassed = true;
		}
	}

	void CloseApp() {
		Application.Quit ();
	}
}
