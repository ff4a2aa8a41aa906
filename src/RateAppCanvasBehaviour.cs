/*
 * Handles the rate-the-app prompt. The stars image and Rate Now button open the app's store page
 * through a market URI. No Thanks clears the showRateApp flag, and Remind Me Later hides the
 * prompt and resets the play counter. Background colour is copied from the game background on each
 * enable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class RateAppCanvasBehaviour : MonoBehaviour
{
	/// <summary>
	/// Cached in Awake, because OnEnable recolours it on every activation.
	/// </summary>
	private GameObject background;

    // Awake is called when the script instance is being loaded.
    void Awake() {
		background = transform.Find("Background").gameObject;

		transform.Find("StarsImage").gameObject.GetComponent<Button>().onClick.AddListener(() => {
			rateNow();
		});

		transform.Find("RateNowButton").gameObject.GetComponent<Button>().onClick.AddListener(() => {
			rateNow();
		});

		transform.Find("RemindMeLaterButton").gameObject.GetComponent<Button>().onClick.AddListener(() => {
			remindMeLater();
		});

		transform.Find("NoThanksButton").gameObject.GetComponent<Button>().onClick.AddListener(() => {
			noThankYou();
		});
	}

	// Called when this GameObject has just been set to active.
	void OnEnable() {
		if(Globals.instance == null) {
			return;
		}

		// Set the background colour - from the game background
		background.GetComponent<Image>().color =  GameObject.FindGameObjectWithTag("GameBackground").GetComponent<Renderer>().material.color;
	}

	/// <summary>
	/// Clears showRateApp, then deactivates and destroys this prompt object.
	/// </summary>
	private void rateNow() {
		string androidUri = "market://details?id=com.example.puzzlegame";
		Application.OpenURL(androidUri);

		Globals.instance.progressController.progress.showRateApp = false;
		gameObject.SetActive(false);
		Destroy(gameObject);
	}

	public void remindMeLater() {
		// Puts the counter ten plays below ProgressController.rateAppPlaysTimeout, then saves
		// progress. Unlike the other two choices, it only deactivates the object, so it can be
		// shown again.
		Globals.instance.progressController.progress.playsSinceRateApp = ProgressController.rateAppPlaysTimeout - 10;
		Globals.instance.progressController.saveProgress();
		gameObject.SetActive(false);
	}

	private void noThankYou() {
		Globals.instance.progressController.progress.showRateApp = false;
		gameObject.SetActive(false);
		Destroy(gameObject);
	}
}
