/*
 * Plays one randomly chosen footstep clip at its stored volume each time Footstep is called.
 */
using UnityEngine;
using System.Collections.Generic;

public class FootstepSoundHandler : MonoBehaviour {

	public AudioSource audioSource;
	public List<AudioClipData> footstepSounds;
	
	void Start () {
	
	}
	
	void Update () {
	
	}

	public void Footstep() {
		if(audioSource == null)
			return;

		// Integer Random.Range excludes its upper bound, so index runs from 0 to Count-1.
		int index = Random.Range(0, footstepSounds.Count);

		audioSource.PlayOneShot(footstepSounds[index].audioClip, footstepSounds[index].volume);
	}
}
