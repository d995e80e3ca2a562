/*
 * Shows and hides level sections when SetLevel is called by enabling or disabling the renderers
 * under each listed object. SledController calls it through SendMessage for a "SetLevel" trigger.
 * Only rendering changes.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelGroupHandler : MonoBehaviour {

    public List<GameObject> enableObjects;
    public List<GameObject> disableObjects;
    private bool fired;

	public void SetLevel() {
        fired = true;
        if (enableObjects != null && enableObjects.Count > 0) {
            foreach (GameObject gameObject in enableObjects) {
                Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
                foreach (Renderer rend in renderers) {
                    rend.enabled = true;
                }
            }
        }
        // Disabling runs after enabling, so an object in both lists ends up hidden.
        if (disableObjects != null && disableObjects.Count > 0) {
            foreach (GameObject gameObject in disableObjects) {
                Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
                foreach (Renderer rend in renderers) {
                    rend.enabled = false;
                }
            }
        }
    }
}
