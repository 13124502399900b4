/*
 * Plays one of three footstep sounds held by the AudioManager singleton, picked at random over
 * bands of 0.3, 0.3 and 0.4.
 */
using UnityEngine;

public class AlertWalk : MonoBehaviour 
{
	public void StepSound()
	{
		float soundNumber = Random.Range(0f, 1f);
		// Starts as step1, which also covers a roll of exactly 1, since the float Random.Range can
		// return its maximum.
		AudioSource stepSource = Singleton<AudioManager>.Instance.step1;

		if(soundNumber < 0.3f)
		{
			stepSource = Singleton<AudioManager>.Instance.step1;
		}
		else if(soundNumber < 0.6f)
		{
			stepSource = Singleton<AudioManager>.Instance.step2;
		}
		else if(soundNumber < 1f)
		{
			stepSource = Singleton<AudioManager>.Instance.step3;
		}
		stepSource.Play();
	}
}
