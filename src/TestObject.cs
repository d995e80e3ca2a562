/*
 * When it enters a trigger whose object is named "Billboard", sends that object CollisionOccured
 * with this position; a receiver is optional.
 */
using UnityEngine;

public class TestObject : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}

	void OnTriggerEnter(Collider other) {
		if(other.gameObject.name == "Billboard") {
			other.gameObject.SendMessage("CollisionOccured", transform.position, SendMessageOptions.DontRequireReceiver);
		}
	}
}
