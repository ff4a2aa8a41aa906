using UnityEngine;
using UnityEngine.UI;

public class GameOverCanvasBehaviour : MonoBehaviour {

	public string previousName = string.Empty;
	private GameObject score;
	private GameObject scorePrompt;
	private GameObject colorScore;
	private GameObject nameInput;
	private GameObject nameConfirmButton;
	private GameObject replayButton;
	private GameObject menuButton;
	private GameObject shareButton;
	private GameObject leaderBoard;
	private GameObject background;
	private float targetScore = 15000, targetColours = 15;
	private float displayedScore, displayedColours;
	private float scoreIncreaseSpeed = 50;
	private float colourIncreaseSpeed = 10;
	private bool finishedIncreasingScore = false, finishedIncreasingColours = true;
	private int bestScore;
	private bool scoreSaved = false;

	void Awake () {
		score = gameObject.transform.Find ("ScoreText").gameObject;
		colorScore = gameObject.transform.Find ("ColorsText").gameObject;
		scorePrompt = gameObject.transform.Find ("ScorePromptText").gameObject;
		nameInput = gameObject.transform.Find ("NameInput").gameObject;
		nameConfirmButton = gameObject.transform.Find ("ConfirmNameButton").gameObject;
		replayButton =  gameObject.transform.Find ("ReplayButton").gameObject;
		menuButton =  gameObject.transform.Find ("MenuButton").gameObject;
		shareButton =  gameObject.transform.Find ("ShareButton").gameObject;
		leaderBoard =  gameObject.transform.Find ("LeaderBoardContainer").Find ("LeaderBoard").gameObject;
		background = gameObject.transform.Find ("Background").gameObject;

		menuButton.GetComponent<Button> ().onClick.AddListener (()=>{showMenu();});
		shareButton.GetComponent<Button> ().onClick.AddListener (()=>{shareScore();});
		replayButton.GetComponent<Button> ().onClick.AddListener (()=>{replayLevel();});
		gameObject.transform.Find ("ShowAchievementsButton").GetComponent<Button> ().onClick.AddListener (()=>{showAchievements();});
		gameObject.transform.Find ("ShowLeaderboardsButton").GetComponent<Button> ().onClick.AddListener (()=>{showLeaderboards();});
		gameObject.transform.Find ("NoAdsButton").GetComponent<Button> ().onClick.AddListener (()=>{showNoAds();});
	}

	void Update(){
		if (!finishedIncreasingScore && displayedScore >= targetScore) {
			displayedScore = targetScore;
			finishedIncreasingScore = true;
			finishedIncreasingColours= false;
			if((int) displayedScore >= bestScore){
				scorePrompt.GetComponent <Text>().text = "NEW BEST SCORE";
			}else{
				scorePrompt.GetComponent <Text>().text = "SCORE";
			}
			score.GetComponent <Text> ().text = string.Empty + (int)displayedScore;
		} else if (!finishedIncreasingScore && displayedScore < targetScore) {
			displayedScore += scoreIncreaseSpeed * Time.deltaTime*(4 * (targetScore-displayedScore)/targetScore + 0.01f);
			score.GetComponent <Text> ().text = string.Empty + (int)displayedScore;
			if((int) displayedScore >= bestScore){
				scorePrompt.GetComponent <Text>().text = "NEW BEST SCORE";
			}else{
				scorePrompt.GetComponent <Text>().text = "SCORE";
			}
		}

		if (!finishedIncreasingColours && displayedColours >= targetColours) {
			displayedColours = targetColours;
			finishedIncreasingColours= true;
			colorScore.GetComponent <Text> ().text = string.Empty + (int)displayedColours;
		} else if (!finishedIncreasingColours && displayedColours < targetColours) {
			displayedColours += colourIncreaseSpeed * Time.deltaTime*(4 * (targetColours-displayedColours)/targetColours + 0.01f);
			colorScore.GetComponent <Text> ().text = string.Empty + (int)displayedColours;
		}

	}

	void OnEnable () {
		if (Globals.instance != null) {
			targetScore = Globals.instance.progressController.currentScore;
			targetColours = Globals.instance.colourController.currentColourIndex;
			displayedScore = 0;
			displayedColours = 0;
			finishedIncreasingScore = false;
			finishedIncreasingColours = true;
			scoreIncreaseSpeed = targetScore / Mathf.Max (Mathf.Log10 (targetScore) - 1, 1);
			score.GetComponent <Text> ().text = "0";
			colorScore.GetComponent <Text> ().text = "-";

			var leaderBoard = Globals.instance.progressController.progress.getLeaderBoard (Globals.instance.currentGameMode);
			if (leaderBoard.Count > 0) {
				bestScore = leaderBoard [0].score;
			} else {
				bestScore = 0;
			}

			background.GetComponent <Image> ().color = GameObject.FindGameObjectWithTag ("GameBackground").GetComponent<Renderer> ().material.color;
		}

	}

	void OnEnable_old () {
		if (Globals.instance != null) {
			score.GetComponent <Text> ().text = string.Empty + Globals.instance.progressController.currentScore;
			populateLeaderBoard ();
			if(Globals.instance.progressController.currentScore > bestScore){
				scorePrompt.GetComponent <Text>().text = "NEW BEST SCORE";
			}else{
				scorePrompt.GetComponent <Text>().text = "SCORE";
			}
			background.GetComponent <Image> ().color = GameObject.FindGameObjectWithTag ("GameBackground").GetComponent<Renderer> ().material.color;
			gameObject.transform.Find ("Mask1").GetComponent <Image> ().color = background.GetComponent <Image>().color;
			gameObject.transform.Find ("Mask2").GetComponent <Image> ().color = background.GetComponent <Image>().color;
			if(Globals.instance.progressController.progress.previousName != null && Globals.instance.progressController.progress.previousName != string.Empty){
				previousName = Globals.instance.progressController.progress.previousName;
			}
		}

		nameInput.SetActive (true);
		nameInput.GetComponent <InputField> ().enabled = true;
		nameInput.GetComponent <InputField> ().text = previousName;
		scoreSaved = false;
		if (previousName == null || previousName == string.Empty) {
			nameConfirmButton.SetActive (false);
		} else {
			nameConfirmButton.SetActive (true);
		}
	}

	void OnDisable () {

	}

	void showMenu () {
		Globals.instance.ec.eventOccured("GameStateChanged","MainMenu");
	}

	void replayLevel () {
		Globals.instance.ec.eventOccured("InitGrid",null);
		Globals.instance.ec.eventOccured("GameStateChanged","Play");
	}

	void confirmName () {
		confirmName (nameInput.GetComponent <InputField>().text);
	}

	void confirmName (string name) {

		if (name == string.Empty || scoreSaved)
			return;
		Globals.instance.progressController.progress.previousName = name;
		Globals.instance.progressController.registerProgress (name);
		nameInput.GetComponent <InputField> ().enabled = false;
		nameConfirmButton.SetActive (false);
		previousName = name;
		populateLeaderBoard ();

		scoreSaved = true;

		Globals.instance.ec.eventOccured("ScoreSaved",null);
	}

	void populateLeaderBoard () {

		var leaderBoard = Globals.instance.progressController.progress.getLeaderBoard (Globals.instance.currentGameMode);

		if (leaderBoard.Count > 0) {
			bestScore = leaderBoard [0].score;
		}

		int leaderBoardSize = 0;
		this.leaderBoard.transform.Find ("Names").GetComponent <Text> ().text = string.Empty;
		this.leaderBoard.transform.Find ("Scores").GetComponent <Text> ().text = string.Empty;
		foreach (var entry in leaderBoard) {
			this.leaderBoard.transform.Find ("Names").GetComponent <Text> ().text += entry.name + "\n";
			this.leaderBoard.transform.Find ("Scores").GetComponent <Text> ().text += entry.score + "\n";
			leaderBoardSize ++;
		}

		float textHeight = 135;
		this.leaderBoard.GetComponent <RectTransform> ().offsetMin = new Vector2 (this.leaderBoard.GetComponent <RectTransform> ().offsetMin.x, 0);
		this.leaderBoard.GetComponent <RectTransform> ().offsetMax = new Vector2 (this.leaderBoard.GetComponent <RectTransform> ().offsetMax.x, (leaderBoardSize + 1) * textHeight);
		this.leaderBoard.transform.position = new Vector3 (this.leaderBoard.transform.position.x, -15000, this.leaderBoard.transform.position.z);

	}

	void showAchievements(){
		Globals.instance.ec.eventOccured ("ShowAchievementsUIRequested", null);
	}

	void showLeaderboards(){
		#if UNITY_ANDROID
		Globals.instance.ec.eventOccured ("ShowLeaderboardsUIRequested", null);
		#elif UNITY_IOS
		Globals.instance.ec.eventOccured ("ShowAchievementsLeaderboardRequested", null);
		#endif
	}

	void showNoAds(){
		Globals.instance.ec.eventOccured ("NoAdsButtonPressed", null);

		string webUrlAndroid = "market://details?id=com.tordedor.tetrasquares";
		string webUrlIOS = "https://itunes.apple.com/app/id997009319";

		#if UNITY_ANDROID
		Application.OpenURL(webUrlAndroid);
		#elif UNITY_IOS
		Application.OpenURL(webUrlIOS);
		#endif

	}

	void saveScore () {
		confirmName ();
	}

	void shareScore () {
		var subject = "I got a score of " + Globals.instance.progressController.currentScore + " and unlocked "+Globals.instance.colourController.currentColourIndex+" colours in Tetra Squares (" + Globals.instance.currentGameMode +" mode)! \n" +
			"You can get it too for your mobile device at \n " +
			"https://play.google.com/store/apps/details?id=com.tordedor.tetrasquaresfree" + " \n " +
			"or" + " \n " +
			"https://itunes.apple.com/app/id996935729" + 
			" ";
		var title = "I got a high score in Tetra Squares! ";

		#if UNITY_ANDROID

		AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
		
		AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
		intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
		
		AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
		AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + Globals.instance.lastScreenShot );
		
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
		intentObject.Call<AndroidJavaObject> ("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), subject);
		intentObject.Call<AndroidJavaObject> ("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), title);
		intentObject.Call<AndroidJavaObject>("setType", "image/png");
		
		AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
		currentActivity.Call("startActivity", intentObject);
		Globals.instance.ec.eventOccured ("ScoreShared", null);

		#endif
	}
}
