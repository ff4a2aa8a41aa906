/*
 * Runs the in-game HUD. In Awake it caches its child widgets, wires the replay, menu, sound and
 * help buttons, and sets the sound icon. On each enable it loads the best score for the current
 * mode and records that mode as the last one played. The public updateScore refreshes the score
 * text, and button actions become events on Globals.instance.ec or a call into the sound
 * controller.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayCanvasBehaviour : MonoBehaviour
{
	Text scoreText;
	Text bestText;
	/// <summary>
	/// Best score when the HUD was enabled, kept so updateScore can tell when the current score
	/// beats it.
	/// </summary>
	int initialBest;
	GameObject replayButton;
	GameObject menuButton;
	GameObject soundButton;
	GameObject helpButton;
	public Sprite soundOnButtonSprite;
	public Sprite soundOffButtonSprite;

    // Awake is called when the script instance is being loaded.
    void Awake () {
		scoreText = transform.Find("ScoreContainer").Find("Score").GetComponent<Text>();
		bestText = transform.Find("BestContainer").Find("BestScore").GetComponent<Text>();

		replayButton = transform.Find("ReplayButton").gameObject;
		menuButton = transform.Find("MenuButton").gameObject;
		soundButton = transform.Find("SoundButton").gameObject;
		helpButton = transform.Find("HelpButton").gameObject;

		replayButton.GetComponent<Button>().onClick.AddListener(()=> {
			replayLevel();
		});

		menuButton.GetComponent<Button>().onClick.AddListener(()=> {
			showMenu();
		});

		soundButton.GetComponent<Button>().onClick.AddListener(()=> {
			toggleSound();
		});

		helpButton.GetComponent<Button>().onClick.AddListener(()=> {
			showHelp();
		});

		updateSoundButtonSprite();
	}
	
    // Update is called once per frame
    void Update () {
	
	}

	void OnEnable() {
        if(Globals.instance == null) {
			return;
		}

		// Reset to 0 so an empty leaderboard shows a best of 0 rather than a previous mode's
		// value.
		initialBest = 0;
		List<ProgressController.LeaderBoardEntry> leaderBoard = Globals.instance.progressController.progress.getLeaderBoard(Globals.instance.currentGameMode);
		if(leaderBoard.Count > 0) {
			// Takes the first leaderboard entry's score as the best.
			initialBest = leaderBoard[0].score;
		}

		bestText.text = ""+initialBest;

		updateScore();

		transform.Find("CurrentGameMode").GetComponent<Text>().text = Globals.instance.currentGameMode + " Mode";
		// Saved on every enable, so the last played mode follows whatever mode this HUD shows.
		Globals.instance.progressController.progress.lastPlayedMode = Globals.instance.currentGameMode;
	}

	/// <summary>
	/// The best text follows the current score only once it exceeds initialBest. With initialBest
	/// 120, a score of 150 shows 150 as best, while 90 leaves 120.
	/// </summary>
	public void updateScore() {
		scoreText.text = ""+Globals.instance.progressController.currentScore;
		if(Globals.instance.progressController.currentScore > initialBest) {
			bestText.text = ""+Globals.instance.progressController.currentScore;
		}
	}

	private void replayLevel() {
		Globals.instance.ec.eventOccured("InitGrid", null);
		Globals.instance.ec.eventOccured("GameStateChanged", "Play");
	}

	private void showMenu() {
		// Pause is sent before the state change, so the game is paused when the menu appears.
		Globals.instance.ec.eventOccured("GamePaused", null);
		Globals.instance.ec.eventOccured("GameStateChanged", "MainMenu");
	}

	private void toggleSound() {
		Globals.instance.soundController.toggleSound();
		// The icon is re-read from soundDisabled after the toggle, so it always reflects the
		// controller's actual state.
		updateSoundButtonSprite();
	}

	private void updateSoundButtonSprite() {
		Debug.Log("Updating, "+Globals.instance.soundController.soundDisabled);
		if(Globals.instance.soundController.soundDisabled) {
			soundButton.GetComponent<Image>().sprite = soundOffButtonSprite;
		} else {
			soundButton.GetComponent<Image>().sprite = soundOnButtonSprite;
		}
	}

	private void showHelp() {
		Globals.instance.ec.eventOccured("GamePaused", null);
		Globals.instance.ec.eventOccured("GameStateChanged", "HowToPlay");
	}
}
