/*
 * Plays the assigned clip once on the assigned audio source, or does nothing if either is missing.
 */
using UnityEngine;

public class SoundEffect : MonoBehaviour
{
	public AudioSource audioSource;
	public AudioClip audioClip;

	public void PlaySoundEffect()
	{
		if(audioSource != null && audioClip != null)
		{
			audioSource.PlayOneShot(audioClip);
		}
	}
}
