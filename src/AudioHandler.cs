/*
 * Plays a sound by finding the scene object of that name.
 */
using UnityEngine;

public class AudioHandler : MonoBehaviour
{
	public void Play(string soundName)
	{
		GameObject.Find(soundName).GetComponent<AudioSource>().Play();
	}
}
