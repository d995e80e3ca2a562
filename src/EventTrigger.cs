/*
 * Holds a named trigger's parameters and, at Start, rolls its chance percentage once, destroying
 * itself when the roll fails.
 */
using UnityEngine;

public class EventTrigger : MonoBehaviour {

	public string triggerName;

	public int chance = 100;

	[HideInInspector]
	public bool isFired;

	public GameObject paramGameObject;
	public Vector2 paramVector2;
	public Vector3 paramVector;
	public float paramFloat;

	void Start () {
		// Random.Range(0,100) yields 0 to 99, so chance 30 keeps the object on rolls 0 to 29, and
		// chance 100 or more skips the roll.
		if(chance < 100 && Random.Range(0,100) >= chance) {
			if(paramGameObject != null)
				paramGameObject.SendMessage("RemoveDangerObject", SendMessageOptions.DontRequireReceiver);
			
			Destroy(gameObject);
		}
	}

	void Update () {
	
	}
}
