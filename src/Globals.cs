using UnityEngine;

/// <summary>
/// The scene's one script: its Awake starts every controller, and the rest of the game reaches
/// them through instance. It also keeps the game state and answers Back.
/// </summary>
public class Globals : MonoBehaviour
{
	public static Globals instance;

	public EventController ec;
	public ColourController colourController;
	public GridController gridController;
	public ProgressController progressController;
	public AnalyticsController analyticsController;
	public CameraController cameraController;
	public SoundController soundController;

	public string currentGameMode;
	public string currentGameState;
	public string[] gameModes = {"Progressive", "Eradicate", "Hard", "Tempo"};
	public bool gameOver;
	public string lastScreenShot;
	public byte[] lastScreenShotBytes;

	void Awake()
	{
		instance = this;
		ec = gameObject.AddComponent<EventController>();
		ec.registerDelegate("GameStateChanged", handleGameStateChanged);
		ec.registerDelegate("KeyPressed", handleKeyPressed);

		analyticsController = gameObject.AddComponent<AnalyticsController>();
		cameraController = gameObject.AddComponent<CameraController>();
		colourController = gameObject.AddComponent<ColourController>();
		progressController = gameObject.AddComponent<ProgressController>();
		soundController = gameObject.AddComponent<SoundController>();
		gridController = gameObject.AddComponent<GridController>();
		cameraController.init();
		colourController.init();
		progressController.init();

		currentGameMode = string.IsNullOrEmpty(progressController.progress.lastPlayedMode) ? "Progressive" : progressController.progress.lastPlayedMode;

		soundController.init();
		gameObject.AddComponent<UIController>().init();
		gameObject.AddComponent<InputController>().init();
		gameObject.AddComponent<SocialController>().init();
		// The board the scene was built for: 4x4, one new cube a move.
		gridController.width = 4;
		gridController.height = 4;
		gridController.newCubesPerMove = 1;
		gridController.init();

		// The board behind the first screen waits, as it does behind the menu later.
		ec.eventOccured("GamePaused", null);
		ec.eventOccured("GameStateChanged", progressController.progress.firstPlay ? "Tutorial" : "MainMenu");
	}

	/// <summary>
	/// What changed since the last save (last played mode, rate-app counters, games played) is
	/// kept.
	/// </summary>
	void OnApplicationQuit()
	{
		progressController.saveProgress();
		progressController.saveStatistics();
	}

	public void handleGameStateChanged(object o)
	{
		currentGameState = (string)o;
		if (currentGameState == "GameOver") {
			gameOver = true;
		}
	}

	public void handleKeyPressed(object o)
	{
		if ((string)o != "Back") {
			return;
		}
		switch (currentGameState) {
			case "Play":
				ec.eventOccured("GamePaused", null);
				ec.eventOccured("GameStateChanged", "MainMenu");
				break;
			case "MainMenu":
				if (!gameOver) {
					ec.eventOccured("GameStateChanged", "Play");
				}
				break;
			case "About":
				ec.eventOccured("GameStateChanged", "MainMenu");
				break;
			case "HowToPlay":
				ec.eventOccured("GameStateChanged", "Play");
				break;
		}
	}
}
