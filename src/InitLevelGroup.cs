/*
 * Turns off every renderer under this object at start unless isEnable is set. The objects stay
 * active; only their drawing is off.
 */
using UnityEngine;

public class InitLevelGroup : MonoBehaviour {

    public bool isEnable;

    void Start () {
        if (!isEnable) {
            Renderer[] renderers = GetComponentsInChildren<Renderer>();
            foreach (Renderer rend in renderers) {
                rend.enabled = false;
            }
        }
    }
}
