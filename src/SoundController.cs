/*
 * Holds the game's sound settings and audio sources. init subscribes to movement, spawn and
 * combine events and adds a one-shot effects source and a looping music source to the main camera.
 * toggleSound flips a flag that playClip checks before it queues a clip.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundController : MonoBehaviour
{
	public bool soundDisabled;

	AudioSource sfxSource;
	AudioSource musicSource;
	AudioSource alertSource;

	public void init()
	{
		Globals.instance.ec.registerDelegate("SquaresMoving", handleSquaresMoving);
		Globals.instance.ec.registerDelegate("SquareSpawned", handleSquareSpawned);
		Globals.instance.ec.registerDelegate("ClustersCombined", handleClustersCombined);
		// Both sources sit on the main camera object, so the camera controller must be set up
		// before init.
		sfxSource = Globals.instance.cameraController.mainCamera.AddComponent<AudioSource>();
		musicSource = Globals.instance.cameraController.mainCamera.AddComponent<AudioSource>();
		sfxSource.loop = false;
		sfxSource.playOnAwake = true;
		musicSource.loop = true;
	}

	void Update()
	{
	}

    public void toggleSound()
    {
		soundDisabled = !soundDisabled;
    }

    public void handleSquaresMoving(object o)
	{
		// The event payload must be a direction string such as "Right"; other values match no
		// case.
		string direction = (string) o;
		switch (direction) {
			case "Right":
				break;
			case "Left":
				break;
			case "Up":
				break;
			case "Down":
				break;
		}
	}

	public void handleSquareSpawned(object o)
	{
	}

	public void handleClustersCombined(object o)
	{
	}

	/// <summary>
	/// Waits for the current effect to finish, polling every 0.1 s. Disabling and re-enabling the
	/// source then makes playOnAwake start the new clip.
	/// </summary>
	IEnumerator playClip(AudioClip c)
	{
		if (!soundDisabled) {
			while (sfxSource.isPlaying) {
				yield return new WaitForSeconds(0.1f);
			}
			sfxSource.enabled = false;
			sfxSource.clip = c;
			sfxSource.enabled = true;
		}
		yield return null;
	}
}
