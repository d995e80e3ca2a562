using UnityEngine;
using System;

[Serializable]
public class AudioClipData
{
	public AudioClip audioClip;
	public float volume = 1f;
}
