/*
 * When something with a listed tag collides, plays a sound, spawns the effect here and swaps
 * objectBeforeCollision for objectAfterCollision. During the swap it removes this object's force,
 * rigidbody and collider. After effectMaxLength seconds, StopEffect deletes the effect and the
 * rigidbodies under the after object. oneShot limits this to the first matching hit.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectCollisionEffect : MonoBehaviour {

	public List<string> objectTags;
	public GameObject collisionEffect;
	public AudioClipData soundEffect;

	public bool stopAudio;
	public float effectMaxLength;

	public bool oneShot = true;

	public GameObject objectBeforeCollision;
	public GameObject objectAfterCollision;

	private AudioSource audioSource;

	private bool fired;

	private GameObject spawnedEffect;

	void Start () {
		audioSource = GetComponent<AudioSource>();
		fired = false;

		// The swap setup and the swap itself run only when both objects are assigned.
		if(objectBeforeCollision != null && objectAfterCollision != null) {
			objectBeforeCollision.SetActive(true);
			objectAfterCollision.SetActive(false);
		}
	}

	void Update () {

	}

	void OnCollisionEnter(Collision collision) {
		if(oneShot && fired)
			return;

		if(objectTags.Contains(collision.gameObject.tag)) {
			fired = true;

			if(audioSource != null && soundEffect != null) {
				if(stopAudio)
					audioSource.Stop();

				audioSource.PlayOneShot(soundEffect.audioClip, soundEffect.volume);
			}

			if(collisionEffect != null) {
				spawnedEffect = Instantiate(collisionEffect, transform.position, Quaternion.identity);
			}

			// Without a positive effectMaxLength, the spawned effect and the physics pieces are
			// left in place.
			if(effectMaxLength > 0) {
				Invoke("StopEffect", effectMaxLength);
			}

			if(objectBeforeCollision != null && objectAfterCollision != null) {
				// ConstantForce goes first because it requires a Rigidbody, which could not be
				// removed while it remains.
				ConstantForce collForce = GetComponent<ConstantForce>();
				if(collForce != null) {
					Destroy(collForce);
				}

				Rigidbody rigid = GetComponent<Rigidbody>();
				if(rigid != null) {
					Destroy(rigid);
				}

				Collider collider = GetComponent<Collider>();
				if(collider != null) {
					Destroy(collider);
				}

				objectBeforeCollision.SetActive(false);
				objectAfterCollision.SetActive(true);
			}
		}
	}

	private void StopEffect() {
		if(spawnedEffect != null)
			Destroy(spawnedEffect);
		
		if(objectBeforeCollision != null && objectAfterCollision != null) {			
			Rigidbody[] rigids = objectAfterCollision.GetComponentsInChildren<Rigidbody>();			
			if(rigids != null && rigids.Length > 0) {
				foreach(Rigidbody rigid in rigids) {
					Destroy(rigid);
				}
			}		
		}
	}
}
