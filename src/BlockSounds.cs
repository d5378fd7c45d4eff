/*
 * Plays movement and win clips through this object's AudioSource, with win sounds rate-limited and
 * pitched by progress.
 */
using UnityEngine;

public class BlockSounds : MonoBehaviour
{

	public AudioClip moveClip;
	public AudioClip winSound;

	AudioSource audioSource;

	// Use this for initialization
	void Start ()
	{
		audioSource = GetComponent<AudioSource> ();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void PlayMoveSound() {
		audioSource.PlayOneShot (moveClip);
	}

	static float lastPlayTime = 0;

	public void PlayWinSound(float part) {
		// The timestamp is static, so every instance shares one 0.08-second limit.
		if (Time.realtimeSinceStartup - lastWinPlayTime > 0.08f) {
			lastWinPlayTime = Time.realtimeSinceStartup;
			// Part 0 gives pitch 0.6, and part 1 gives pitch 1.0.
			audioSource.pitch = 1 - (1 - part) * 0.4f;
			audioSource.PlayOneShot (winSound);
		}
	}

	static float lastWinPlayTime;
}
