/*
 * Shows one UI canvas per game state. init loads each canvas prefab from Resources, and every
 * "GameStateChanged" hides them all before enabling the one for the new state. On "GameOver" it
 * saves a square screenshot first and only then shows the game-over canvas, plus the rate-app
 * canvas when its play count has been reached. The screenshot path and bytes are stored on Globals
 * for other code.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class UIController : MonoBehaviour
{
	GameObject gameOverCanvas;
	GameObject mainMenuCanvas;
	GameObject playCanvas;
	GameObject aboutCanvas;
	GameObject howToPlayCanvas;
	GameObject tutorialCanvas;
	public GameObject rateAppCanvas;

	/// <summary>
	/// Set by saveScreenShot and polled by delayedGameOverScreen.
	/// </summary>
	bool finishedSavingScreenShot;
	bool showRateApp;

	public void init()
	{
		Globals.instance.ec.registerDelegate("GameStateChanged", handleGameStateChanged);

		// Each prefab is instantiated once here and named so other code can find it by name.
		gameOverCanvas = (GameObject)Instantiate(Resources.Load("Prefabs/UI/GameOverCanvas"));
		gameOverCanvas.name = "GameOverCanvas";
		mainMenuCanvas = (GameObject)Instantiate(Resources.Load("Prefabs/UI/MainMenuCanvas"));
		mainMenuCanvas.name = "MainMenuCanvas";
		playCanvas = (GameObject)Instantiate(Resources.Load("Prefabs/UI/PlayCanvas"));
		playCanvas.name = "PlayCanvas";
		aboutCanvas = (GameObject)Instantiate(Resources.Load("Prefabs/UI/AboutCanvas"));
		aboutCanvas.name = "AboutCanvas";
		howToPlayCanvas = (GameObject)Instantiate(Resources.Load("Prefabs/UI/HowToPlayCanvas"));
		howToPlayCanvas.name = "HowToPlayCanvas";
		tutorialCanvas = (GameObject)Instantiate(Resources.Load("Prefabs/UI/TutorialCanvas"));
		tutorialCanvas.name = "TutorialCanvas";
	}


	void Update()
	{
	}

	public void handleGameStateChanged(object o)
	{
		string state = (string)o;
		// All canvases are hidden first, so "GameOver" and unknown states start with nothing
		// shown.
		mainMenuCanvas.SetActive(false);
		playCanvas.SetActive(false);
		gameOverCanvas.SetActive(false);
		aboutCanvas.SetActive(false);
		howToPlayCanvas.SetActive(false);
		tutorialCanvas.SetActive(false);

		switch (state)
		{
			case "GameOver":
				finishedSavingScreenShot = false;
				StartCoroutine(saveScreenShot());
				// Started after saveScreenShot and waits on its flag, so the capture never
				// includes the game-over canvas.
				StartCoroutine(delayedGameOverScreen());
				if (Globals.instance.progressController.progress.showRateApp)
				{
					Debug.Log("Show active ");
					// When the counter reaches rateAppPlaysTimeout (5), the canvas is created
					// hidden and shown later with the game-over screen. Below that, the counter
					// grows by one per game over.
					if (Globals.instance.progressController.progress.playsSinceRateApp >= ProgressController.rateAppPlaysTimeout)
					{
						rateAppCanvas = (GameObject)Instantiate(Resources.Load("Prefabs/UI/RateAppCanvas"));
						rateAppCanvas.name = "RateAppCanvas";
						rateAppCanvas.SetActive(false);
						showRateApp = true;

					}
					else
					{
						Globals.instance.progressController.progress.playsSinceRateApp++;
					}
					Debug.Log("Plays since last rate app " + Globals.instance.progressController.progress.playsSinceRateApp);
				}
			else {
					Debug.Log("Show inactive");
			}
			break;
			case "MainMenu": 
				mainMenuCanvas.SetActive(true);
				break;
			case "Play":
				playCanvas.SetActive(true);
				break;
			case "About":
				aboutCanvas.SetActive(true);
				break;
			case "HowToPlay":
				howToPlayCanvas.SetActive(true);
				break;
			case "Tutorial":
				tutorialCanvas.SetActive(true);
				break;
			default:
				break;
		}
	}

	IEnumerator delayedGameOverScreen()
	{
		while (!finishedSavingScreenShot)
		{
			yield return new WaitForSeconds(0.1f);
		}
		Debug.Log("Set active game over");
		gameOverCanvas.SetActive(true);
		if (showRateApp) {
			Debug.Log("Set active rate app");
			rateAppCanvas.SetActive(true);
			showRateApp = false;
		}
	}

	IEnumerator delayedRateAppScreen()
	{
		while (!finishedSavingScreenShot)
		{
			yield return new WaitForSeconds(0.2f);
		}
		rateAppCanvas.SetActive(true);
	}
	

	/// <summary>
	/// Waits one second plus the end of a frame, so the final board is fully drawn before pixels
	/// are read.
	/// </summary>
	IEnumerator saveScreenShot()
	{
		yield return new WaitForSeconds(1);
		yield return new WaitForEndOfFrame();
		Texture2D screenTexture = new Texture2D(Screen.width, Screen.width, TextureFormat.RGB24, true);
		// The capture is a width-by-width square centred vertically, e.g. a 1080x1920 screen gives
		// padding 420 and reads rows 420 to 1500.
		var padding = (Screen.height - Screen.width) / 2;
		screenTexture.ReadPixels(new Rect(0, padding, Screen.width, Screen.width), 0, 0);
		screenTexture.Apply();

		byte[] dataToSave = screenTexture.EncodeToPNG();
		Destroy(screenTexture);

		var path = Application.persistentDataPath;
		var destination = Path.Combine(path, "MyFinalBoard.png");
		Debug.Log("Saved image: " + destination);

		// The file is overwritten on each game over.
		File.WriteAllBytes(destination, dataToSave);

		// Set only after the file is written, which lets delayedGameOverScreen show the game-over
		// canvas.
		finishedSavingScreenShot = true;
		Globals.instance.lastScreenShot = destination;
		Globals.instance.lastScreenShotBytes = dataToSave;
	}
}
