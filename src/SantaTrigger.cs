/*
 * The first time EventTrigger is called, it sets santa active or inactive as enableGameObject
 * says. Later calls do nothing.
 */
using UnityEngine;

public class SantaTrigger : MonoBehaviour {

    public bool enableGameObject;
    public GameObject santa;
    private bool fired;

	public void EventTrigger() {
        if (santa != null && !fired) {
            fired = true;
            santa.SetActive(enableGameObject);
        }
    }
}
