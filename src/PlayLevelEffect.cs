/*
 * Keeps a particle system stopped and cleared until the first EventTrigger call plays it; fired
 * makes later calls do nothing.
 */
using UnityEngine;

public class PlayLevelEffect : MonoBehaviour {

	public ParticleSystem particleEffect;

	private bool fired;

	void Start () {
		fired = false;

		if(particleEffect != null) {
			particleEffect.Stop();
			particleEffect.Clear();
		}
	}

	void Update () {
	
	}

	public void EventTrigger() {
		if(fired)
			return;

		fired = true;

		if(particleEffect != null) {
			particleEffect.Play();
		}
	}
}
