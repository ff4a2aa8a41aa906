/*
 * Drives the main menu canvas. Each time it is enabled, it copies the game background colour,
 * shows the resume button only while the game is not over, and re-highlights the selected mode. On
 * the first enable it also builds one button per entry in Globals.instance.gameModes, stacks them
 * vertically, and wires every menu button. Clicking a mode only changes the local selection, which
 * reaches Globals.instance.currentGameMode when Play is pressed. All actions are sent as named
 * events through Globals.instance.ec rather than called directly.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuCanvasBehaviour : MonoBehaviour
{
	/// <summary>
	/// Guards the one-time setup in OnEnable, so mode buttons are not duplicated and listeners are
	/// not added again when the menu is re-enabled.
	/// </summary>
	private bool loadedGameModes = false;
	public Color highlightedColour;
	public Color regularColour;
	/// <summary>
	/// Maps each mode name to its instantiated button, so updateHighlights can recolour every
	/// button's text.
	/// </summary>
	private Dictionary<string, GameObject> modeButtons = new Dictionary<string, GameObject>();
	/// <summary>
	/// Pending selection, copied into Globals only by startPlay, so browsing modes does not change
	/// the running game.
	/// </summary>
	private string currentModeSelected;

    void Awake () {
		
	}

	/// <summary>
	/// Without Globals.instance there is nothing to read, so the whole setup is skipped and
	/// loadedGameModes stays false, letting a later enable retry.
	/// </summary>
	void OnEnable() {
		if(Globals.instance == null) {
			return;
		}

		// Set the background colour - from the game background
		transform.Find("Background").GetComponent<Image>().color =  GameObject.FindGameObjectWithTag("GameBackground").GetComponent<Renderer>().material.color;

		// Set up the resume button visibility
		transform.Find("ResumeButton").gameObject.SetActive(!Globals.instance.gameOver);

		// Set up the currently selected mode
		currentModeSelected = Globals.instance.currentGameMode;
		// On the very first enable, modeButtons is still empty, so this does nothing and the call
		// after the buttons are built does the work.
		updateHighlights();

		if(loadedGameModes) {
			return;
		}

		// Set up game modes
		GameObject modeButtonContainer = transform.Find("GameModesContainer").Find("GameModesPanel").gameObject;
		// count is the row index of the next button; buttonHeight ends as the last prefab's height
		// and sizes the container.
		int count = 0;
		float buttonHeight = 0.0f;
		foreach(string gameMode in Globals.instance.gameModes) {
			GameObject modeButton = (GameObject)Instantiate(Resources.Load("Prefabs/UI/PlayModeButton"));
			modeButton.name = gameMode+"SelectButton";
			modeButton.transform.SetParent(modeButtonContainer.transform);
			
			modeButton.transform.Find("Text").GetComponent<Text>().text = gameMode;
			// A separate local per iteration gives each listener its own mode name, instead of a
			// loop variable that older C# compilers share across all iterations.
			string fixedGameMode = gameMode; // To avoid bizarre closure issue
			modeButton.GetComponent<Button>().onClick.AddListener(() => {
				currentModeSelected = fixedGameMode;
				updateHighlights();
			});
			modeButtons[fixedGameMode] = modeButton;

			// Height is read from the prefab's own offsets before they are overwritten below.
			buttonHeight = modeButton.GetComponent<RectTransform>().offsetMax.y - modeButton.GetComponent<RectTransform>().offsetMin.y;
			// Button i spans from -i*h down to -(i+1)*h. For example, with h = 50 the third button
			// (count 2) gets top -100 and bottom -150.
			modeButton.GetComponent<RectTransform>().offsetMax = new Vector2(0, (-count) * buttonHeight);
			modeButton.GetComponent<RectTransform>().offsetMin = new Vector2(0, (-count-1) * buttonHeight);
			modeButton.transform.localScale = new Vector3(1,1,1);
			count++;
		}
		// The panel is stretched to exactly count*h. With four modes and h = 50, its bottom offset
		// is -200; with no modes it collapses to 0.
		modeButtonContainer.GetComponent<RectTransform>().offsetMin = new Vector2(modeButtonContainer.GetComponent<RectTransform>().offsetMin.x, -count * buttonHeight);
		modeButtonContainer.GetComponent<RectTransform>().offsetMax = new Vector2(modeButtonContainer.GetComponent<RectTransform>().offsetMax.x, 0);

		// Set up the Play button
		transform.Find("StartPlayButton").GetComponent<Button>().onClick.AddListener(() => {
			startPlay();
		});

		// Set up the Resume button
		transform.Find("ResumeButton").GetComponent<Button>().onClick.AddListener(() => {
			resumePlay();
		});

		// Set up the Exit button
		transform.Find("ExitButton").GetComponent<Button>().onClick.AddListener(() => {
			exitGame();
		});

		// Set up the About button
		transform.Find("AboutButton").GetComponent<Button>().onClick.AddListener(() => {
			showAbout();
		});
    
		transform.Find("ShowAchievementsButton").GetComponent<Button>().onClick.AddListener(() => {
			showAchievements();
		});

		transform.Find("ShowLeaderboardsButton").GetComponent<Button>().onClick.AddListener(() => {
			showLeaderboards();
		});
		    

		// Highlight the correct one
		updateHighlights();

		// Set last, so every listener above is added once across all later enables.
		loadedGameModes = true;
	}

    // Update is called once per frame
    void Update () {
	
	}

	/// <summary>
	/// Commits the chosen mode before InitGrid fires, so grid setup sees the new mode.
	/// </summary>
	private void startPlay() {
		Globals.instance.currentGameMode = currentModeSelected;
		Globals.instance.ec.eventOccured("InitGrid", null);
		Globals.instance.ec.eventOccured("GameStateChanged", "Play");
	}

	/// <summary>
	/// Sends a Back key press followed by an unpause, in that order.
	/// </summary>
	private void resumePlay() {
		Globals.instance.ec.eventOccured("KeyPressed", "Back");
		Globals.instance.ec.eventOccured("GameUnpaused", null);
	}

	private void exitGame() {
		Debug.Log("exit");
		Application.Quit();
	}

	private void showAbout() {
		Globals.instance.ec.eventOccured("GameStateChanged", "About");
	}

	/// <summary>
	/// Exactly one button (the selected mode) gets highlightedColour; the rest get regularColour,
	/// and no button matches if the selection is not a key.
	/// </summary>
	private void updateHighlights() {
		foreach(string gameMode in modeButtons.Keys) {
			if(gameMode == currentModeSelected) {
				modeButtons[gameMode].transform.Find("Text").GetComponent<Text>().color = highlightedColour;
			} else {
				modeButtons[gameMode].transform.Find("Text").GetComponent<Text>().color = regularColour;
			}
		}
	}

	private void showAchievements() {
		Globals.instance.ec.eventOccured("ShowAchievementsUIRequested", null);
	}

	private void showLeaderboards() {
		Globals.instance.ec.eventOccured("ShowLeaderboardsUIRequested", null);
	}
}
