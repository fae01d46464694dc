/*
 * Plays a random clip from the sound set on this object's AudioSource.
 */
using UnityEngine;

public class CustomAudioSource : MonoBehaviour
{
	public CustomAudioSourceData sound;

	public void Play()
	{
		sound.PlayRandom(audio);
	}
}
