/*
 * Drives the game end to end, one test per job: each test builds a Game, which loads the scene on
 * a fresh temporary save folder with random seed 1, then feeds it typed commands such as clicks,
 * keys, taps, swipes and waits. Results are read from the printed screen, from the cubes in the
 * scene and from the controllers under Globals, some of which tests also set directly to reach a
 * state quickly. Game.restart stops the engine and loads the scene again on the same folder, so
 * checks made after it show what the save files kept. Play Games calls are seen through the lines
 * PlayGamesPlatform prints into the log.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>One test for each job of the game, through the player's scene and commands.</summary>
public class JobTests
{
	[Fact]
	public void startShowsTheTutorialFirstThenTheMenuWithTheLastModeHighlighted()
	{
		Game game = new Game();
		// A fresh save folder means the tutorial comes first, with its first page's OK button as
		// the first listed control.
		Assert.StartsWith("TutorialCanvas\nTutorialCanvas/Page1/OKButton1: button\n", game.screen());
		// Starting Tempo here is what the restarted menu must remember as the last played mode.
		game.pastTutorial().startMode("Tempo");

		// show prints the current screen into the text that run returns, after two waited seconds.
		string screen = game.restart().run("wait 2", "show");
		Assert.StartsWith("MainMenuCanvas\n", screen);
		// Exactly one cube stands in the restarted scene.
		Assert.Single(Game.cubes());
		foreach (string mode in new[] {"Progressive", "Eradicate", "Hard"}) {
			// Every mode but the last played one is listed in white, #FFFFFF; the last played one
			// is in #FFCC00.
			Assert.Contains(mode + "SelectButton/Text: " + mode + " #FFFFFF", screen);
		}
		Assert.Contains("TempoSelectButton/Text: Tempo #FFCC00", screen);
	}

	[Fact]
	public void tutorialTurnsItsPageThenStartsPlayAndSavesThatItIsDone()
	{
		Game game = new Game();
		game.run("click OKButton1");
		// OKButton1 turns to the second page instead of leaving the tutorial.
		Assert.StartsWith("TutorialCanvas\nTutorialCanvas/Page2/OKButton2: button\n", game.screen());
		game.run("click OKButton2");
		// The second OK leaves the tutorial straight into play, without passing through the menu.
		Assert.Equal("Play", Game.globals.currentGameState);
		Assert.StartsWith("PlayCanvas\n", game.screen());

		// Started again without quitting: only what the tutorial saved is there.
		Assert.StartsWith("MainMenuCanvas\n", new Game(game.folder).screen());
	}

	[Fact]
	public void aModeButtonHighlightsItsModeAndStartPlayStartsAFreshGameOfIt()
	{
		Game game = new Game().pastTutorial();
		// Moves are made in the default mode first, so starting Hard must throw that board away:
		// the asserts below expect a single cube.
		game.run("key LeftArrow", "key UpArrow", "key RightArrow", "click MenuButton", "click HardSelectButton");
		string menu = game.screen();
		// The clicked mode is highlighted at once, before play starts, and the others fall back to
		// white.
		Assert.Contains("HardSelectButton/Text: Hard #FFCC00", menu);
		Assert.Contains("ProgressiveSelectButton/Text: Progressive #FFFFFF", menu);

		game.run("click StartPlayButton");
		Cube first = Game.cubes().Single();
		Assert.True(first.selected);
		Assert.Equal(4, Game.globals.gridController.width);
		// With one cube on the board the score equals its stack, as the score is the sum of all
		// stacks.
		Assert.Equal(first.getStack(), Game.globals.progressController.currentScore);
		string screen = game.screen();
		Assert.Contains("PlayCanvas/CurrentGameMode: Hard Mode", screen);
		Assert.Contains("PlayCanvas/ScoreContainer/Score: " + first.getStack() + "\n", screen);
		// Board rows are printed as lines starting with '.' or '#'; exactly four of them are
		// expected for this 4-wide board.
		Assert.Equal(4, screen.Split('\n').Count(line => line.StartsWith(".") || line.StartsWith("#")));
	}

	[Fact]
	public void tappingACubeSelectsItsColourAndNothingElseChangesTheSelection()
	{
		Game game = new Game().pastTutorial();
		// otherColour makes moves until an unselected cube exists, so there is a second colour to
		// tap.
		Cube other = game.otherColour();
		game.tap(other);
		// After the tap, a cube is selected exactly when it shares the tapped cube's colour, and
		// the background takes that colour.
		Assert.All(Game.cubes(), c => Assert.Equal(c.myColour == other.myColour, c.selected));
		Assert.Equal(other.myColour, GameObject.Find("Background").GetComponent<Renderer>().material.color);

		string before = game.screen();
		// Scans the 16 cells row by row, index i giving (i % 4, i / 4), e.g. 6 gives (2, 1), and
		// takes the first cell with no cube.
		Vector2 empty = Enumerable.Range(0, 16).Select(i => new Vector2(i % 4, i / 4)).First(cell => Game.cubes().All(c => c.position.x != cell.x || c.position.y != cell.y));
		game.run("tap " + empty.x + " " + empty.y);
		game.tap(other);
		// A tap on an empty cell and a second tap on the colour already selected change nothing on
		// screen.
		Assert.Equal(before, game.screen());
	}

	[Fact]
	public void arrowsMoveTheSelectedCubesUntilTheyStopAndOnlyRealMovesSpawn()
	{
		Game game = new Game().pastTutorial();
		ProgressController progress = Game.globals.progressController;
		bool stopped = false;
		// Presses left up to 8 times; the loop ends at the first press that counts no move.
		for (int i = 0; i < 8 && !stopped; i++) {
			int moves = progress.totalMoves;
			int count = Game.cubes().Count;
			int score = progress.currentScore;
			game.run("key LeftArrow");
			// A press that moves nothing must leave the cube count and score as they were.
			if (progress.totalMoves == moves) {
				Assert.Equal(count, Game.cubes().Count);
				Assert.Equal(score, progress.currentScore);
				stopped = true;
				continue;
			}
			// A counted move spawns exactly one cube, taken to be the last in the scene, and its
			// stack is added to the score.
			Assert.Equal(count + 1, Game.cubes().Count);
			Assert.Equal(score + Game.cubes().Last().getStack(), progress.currentScore);
		}
		// Within 8 presses the selected cubes must run out of room.
		Assert.True(stopped);
		// Every selected cube stands at the edge or against another cube.
		Assert.All(Game.cubes().Where(c => c.selected), c => Assert.True(c.position.x == 0
			|| Game.cubes().Any(o => o.position.y == c.position.y && o.position.x == c.position.x - 1)));
		Assert.Contains("PlayCanvas/ScoreContainer/Score: " + progress.currentScore + "\n", game.screen());
		// In a first game the best score follows the current one.
		Assert.Contains("PlayCanvas/BestContainer/BestScore: " + progress.currentScore + "\n", game.screen());
	}

	[Fact]
	public void eachModeKeepsItsRules()
	{
		Game game = new Game().pastTutorial();
		ProgressController progress = Game.globals.progressController;
		// Setting the move count to 49 means the next counted move reaches 50; after it the board
		// must be 5 wide.
		progress.totalMoves = 49;
		game.run("key LeftArrow", "key RightArrow");
		Assert.Equal(5, Game.globals.gridController.width);
		// Likewise from 99 a counted move reaches 100, after which blue must be among the colours
		// in play.
		progress.totalMoves = 99;
		game.run("key LeftArrow", "key RightArrow");
		Assert.Contains(Game.globals.colourController.blue, Game.globals.colourController.availableColours);

		game.startMode("Hard");
		Assert.Equal(0.9f, Game.globals.gridController.nastyProbability);

		// Eradicate: start stacks follow the palette index (violet, 4th, would be 4 elsewhere).
		game.startMode("Eradicate");
		ColourController colours = Game.globals.colourController;
		colours.availableColours.Clear();
		colours.currentColourIndex = 4;
		colours.incrementAvailableColours();
		game.run("key LeftArrow", "key RightArrow");
		// The cube spawned by the two keys is read as the last cube in the scene.
		Assert.Equal(3, Game.cubes().Last().getStack());

		// Tempo: a cube a second without keys; a key still moves, and spawns nothing itself.
		game.startMode("Tempo");
		game.run("wait 1");
		// One waited second in Tempo adds one cube to the starting one.
		Assert.Equal(2, Game.cubes().Count);
		int moves = progress.totalMoves;
		// Picks left when a selected cube stands off the left edge, else right, so the key is
		// expected to move something.
		game.run("key " + (Game.cubes().Any(c => c.selected && c.position.x > 0) ? "LeftArrow" : "RightArrow"));
		Assert.Equal(moves + 1, progress.totalMoves);
		// The move is counted but spawns no cube: the count stays at 2.
		Assert.Equal(2, Game.cubes().Count);
	}

	[Fact]
	public void aFullBoardEndsTheGameWithItsScreenScreenshotAndSavedScore()
	{
		Game game = new Game().pastTutorial();
		game.playUntilOver();
		int score = Game.globals.progressController.currentScore;
		// A full 4 by 4 board holds 16 cubes.
		Assert.Equal(16, Game.cubes().Count);
		string screen = game.run("wait 3", "show");
		// Two colours were in play, and as the first game its score is a new best.
		Assert.StartsWith("GameOverCanvas\nGameOverCanvas/ScoreText: " + score + "\nGameOverCanvas/ColorsText: 2\nGameOverCanvas/ScorePromptText: NEW BEST SCORE\n", screen);
		// The final board screenshot must exist in the save folder; its first four bytes are
		// compared with the fixed list.
		Assert.Equal(new byte[] {137, 80, 78, 71}, File.ReadAllBytes(Path.Combine(game.folder, "MyFinalBoard.png")).Take(4));
		// log holds everything printed since start, so no out-of-bounds message may appear
		// anywhere in the game.
		Assert.DoesNotContain("out of bounds", game.log);
		ProgressController progress = Game.globals.progressController;
		Assert.Equal(score, progress.progress.getLeaderBoard("Progressive").Single().score);
		Assert.Equal(score, progress.progress.bestScore);
		// The finished game is counted once in the Progressive statistics.
		Assert.Equal(1, progress.stats.gamesPlayed["Progressive"]);
	}

	[Fact]
	public void gameOverButtonsReplayShareAndOpenTheStoreAndPlayGames()
	{
		Game game = new Game().pastTutorial().startMode("Eradicate");
		game.playUntilOver();
		int score = Game.globals.progressController.currentScore;
		string share = game.run("click ShareButton");
		// Sharing is printed as an Android send intent whose stream is the screenshot file in the
		// save folder.
		Assert.Contains("startActivity android.content.Intent {\n  setAction android.intent.action.SEND\n  putExtra android.intent.extra.STREAM file://" + Path.Combine(game.folder, "MyFinalBoard.png"), share);
		// The share text carries the score and gives the colour index as the number of unlocked
		// colours.
		Assert.Contains("putExtra android.intent.extra.TEXT I got a score of " + score + " and unlocked " + Game.globals.colourController.currentColourIndex + " colours", share);
		Assert.Contains("putExtra android.intent.extra.SUBJECT I got a high score", share);
		Assert.Contains("setType image/png", share);
		Assert.Contains("OpenURL market://details?id=", game.run("click NoAdsButton"));
		Assert.Contains("Play Games achievements:", game.run("click ShowAchievementsButton"));
		// PlayGamesPlatform's ShowLeaderboardUI prints each board's best reported score, so this
		// shows the Eradicate score reached it at game over.
		Assert.Contains("Play Games leaderboards: LEADERBOARD_ID_ERADICATE " + score, game.run("click ShowLeaderboardsButton"));

		// Replay restarts the same mode with a single cube; after a second game over, MenuButton
		// leads to the main menu's mode list.
		game.run("click ReplayButton");
		Assert.Contains("PlayCanvas/CurrentGameMode: Eradicate Mode", game.screen());
		Assert.Single(Game.cubes());
		game.playUntilOver();
		game.run("click MenuButton");
		Assert.StartsWith("MainMenuCanvas\nMainMenuCanvas/GameModesContainer", game.screen());
	}

	[Fact]
	public void playScreenButtonsReplayPauseToggleSoundAndHelp()
	{
		Game game = new Game().pastTutorial().startMode("Tempo");
		// Two seconds of Tempo add cubes; replay must clear them back to one.
		game.run("wait 2", "click ReplayButton");
		Assert.Single(Game.cubes());

		// While the game waits in the menu, two more seconds spawn nothing, and a Resume button is
		// offered.
		game.run("click MenuButton", "wait 2");
		Assert.StartsWith("MainMenuCanvas\nMainMenuCanvas/ResumeButton: button\n", game.screen());
		Assert.Single(Game.cubes());

		game.run("click ResumeButton", "click SoundButton");
		// SoundButton toggles soundDisabled and swaps the button sprite; a second click turns
		// sound back on.
		Assert.True(Game.globals.soundController.soundDisabled);
		Assert.Contains("PlayCanvas/SoundButton: sprite SoundOff", game.screen());
		game.run("click SoundButton");
		Assert.Contains("PlayCanvas/SoundButton: sprite SoundOn", game.screen());

		int count = Game.cubes().Count;
		// Two seconds on the help screen must not add Tempo cubes.
		game.run("click HelpButton", "wait 2");
		Assert.StartsWith("HowToPlayCanvas\nBackground", game.screen());
		Assert.Equal(count, Game.cubes().Count);
	}

	[Fact]
	public void mainMenuButtonsResumeShowAboutPlayGamesAndQuit()
	{
		Game game = new Game().pastTutorial();
		game.run("key LeftArrow", "key RightArrow", "click MenuButton", "click ResumeButton");
		Assert.Equal("Play", Game.globals.currentGameState);
		// One cube at the start plus one spawned per counted move, so the menu and resume must
		// neither add nor remove cubes.
		Assert.Equal(Game.cubes().Count, Game.globals.progressController.totalMoves + 1);

		game.run("click MenuButton", "click AboutButton");
		Assert.StartsWith("AboutCanvas\nBackground", game.screen());
		// Escape on About returns to the main menu, where the Play Games buttons are then clicked.
		game.run("key Escape");
		Assert.Contains("Play Games achievements:", game.run("click ShowAchievementsButton"));
		Assert.Contains("Play Games leaderboards:", game.run("click ShowLeaderboardsButton"));
		game.run("click ExitButton");
		Assert.True(Engine.quit);
	}

	[Fact]
	public void backPausesResumesAndLeavesTheSideScreens()
	{
		Game game = new Game();
		game.run("key Escape");
		// Escape is ignored during the tutorial.
		Assert.Equal("Tutorial", Game.globals.currentGameState);
		game.pastTutorial();
		// expected[i] is the state after commands[i]: Escape toggles between play and menu, and
		// Escape from help or about returns to the screen it was opened from.
		string[] expected = {"MainMenu", "Play", "HowToPlay", "Play", "MainMenu", "About", "MainMenu"};
		string[] commands = {"key Escape", "key Escape", "click HelpButton", "key Escape", "key Escape", "click AboutButton", "key Escape"};
		for (int i = 0; i < commands.Length; i++) {
			game.run(commands[i]);
			Assert.Equal(expected[i], Game.globals.currentGameState);
		}
		// Back to play before the game is played to its end.
		game.run("key Escape");
		game.playUntilOver();
		// After game over, Escape in the menu is expected to stay on MainMenu rather than return
		// to play.
		game.run("click MenuButton", "key Escape");
		Assert.Equal("MainMenu", Game.globals.currentGameState);
	}

	[Fact]
	public void theRatePromptComesAfterEnoughGamesAndItsButtonsAnswerIt()
	{
		Game game = new Game().pastTutorial();
		ProgressController progress = Game.globals.progressController;
		// rateAppPlaysTimeout finished games bring no prompt; the next one shows it over the game
		// over screen.
		for (int i = 0; i < ProgressController.rateAppPlaysTimeout; i++) {
			game.playUntilOver();
			Assert.DoesNotContain("RateAppCanvas", game.screen());
			game.run("click ReplayButton");
		}
		game.playUntilOver();
		Assert.Contains("GameOverCanvas\n", game.screen());
		Assert.Contains("RateAppCanvas\nRateAppCanvas/StarsImage: button\n", game.screen());

		game.run("click RemindMeLaterButton");
		Assert.DoesNotContain("RateAppCanvas", game.screen());
		// Remind me later sets the counter ten below the timeout, and that value must survive a
		// restart.
		Assert.Equal(ProgressController.rateAppPlaysTimeout - 10, progress.progress.playsSinceRateApp);
		Assert.Equal(progress.progress.playsSinceRateApp, progressAfterRestart(game).playsSinceRateApp);

		foreach (string answer in new[] {"RateNowButton", "StarsImage", "NoThanksButton"}) {
			game = new Game();
			game.pastTutorial();
			// Each answer gets a fresh game whose counter already stands at the timeout, so its
			// first game over shows the prompt.
			Game.progress.progress.playsSinceRateApp = ProgressController.rateAppPlaysTimeout;
			game.playUntilOver();
			string printed = game.run("click " + answer);
			// Rate now and the stars open the store, No thanks does not; all three must turn the
			// prompt off for good, as read after a restart.
			Assert.Equal(answer != "NoThanksButton", printed.Contains("OpenURL market://details?id="));
			Assert.DoesNotContain("RateAppCanvas", game.screen());
			Assert.False(progressAfterRestart(game).showRateApp);
		}
	}

	[Fact]
	public void progressAndStatisticsSurviveARestartAndAnUnreadableFileIsReplaced()
	{
		Game game = new Game().pastTutorial().startMode("Hard");
		game.playUntilOver();
		ProgressController before = Game.globals.progressController;
		int score = before.currentScore;
		// The first start time must survive the restart, while the last one moves later.
		long firstStart = before.stats.firstTimeStamp;

		game.restart();
		ProgressController after = Game.globals.progressController;
		Assert.Equal(score, after.progress.getLeaderBoard("Hard")[0].score);
		Assert.Equal(score, after.progress.bestScore);
		Assert.Equal("Hard", after.progress.lastPlayedMode);
		Assert.False(after.progress.firstPlay);
		// One finished game leaves the rate prompt counter at 1.
		Assert.Equal(1, after.progress.playsSinceRateApp);
		Assert.Equal(firstStart, after.stats.firstTimeStamp);
		Assert.True(after.stats.lastTimeStamp > firstStart);
		Assert.Equal(1, after.stats.gamesPlayed["Hard"]);

		// Stops the player as restart does, but overwrites both save files before the scene loads
		// again.
		Engine.stop();
		File.WriteAllText(Path.Combine(game.folder, "progress.dat"), "unreadable");
		File.WriteAllText(Path.Combine(game.folder, "stats.dat"), "unreadable");
		game = new Game(game.folder);
		// Each unreadable file is reported by its loading step, and the game starts as new, with
		// the tutorial.
		Assert.Contains("Exception reported: LoadProgress", game.log);
		Assert.Contains("Exception reported: LoadStatistics", game.log);
		Assert.StartsWith("TutorialCanvas", game.screen());
		// The files written in their place load on the next restart without any exception.
		Assert.DoesNotContain("Exception", game.restart().log);
	}

	[Fact]
	public void playGamesSignsInAndHearsScoresAndAchievementsOnceEach()
	{
		Game game = new Game();
		// Sign-in happens as the scene starts, before any command.
		Assert.Contains("Play Games: signed in", game.log);
		game.pastTutorial();
		// Each pair of keys after setting the move count grows the board; after the three rounds
		// it is 7 wide, which should report the 5x, 6x and 7x achievements.
		foreach (int moves in new[] {49, 199, 49}) {
			Game.progress.totalMoves = moves;
			game.run("key LeftArrow", "key RightArrow");
		}
		Assert.Equal(7, Game.globals.gridController.width);
		Game.globals.ec.eventOccured("ClustersCombined", 2);
		// The same merge event twice must still report MERGE_2 only once.
		Game.globals.ec.eventOccured("ClustersCombined", 2);
		game.playUntilOver();
		foreach (string id in new[] {"PROGRESSIVE_5X", "PROGRESSIVE_6X", "PROGRESSIVE_7X", "MERGE_2"}) {
			// The id is printed followed by a space and the progress, so the space stops an id
			// from also matching a longer one that begins with it.
			Assert.Single(System.Text.RegularExpressions.Regex.Matches(game.log, "achievement ACHIEVEMENT_ID_" + id + " "));
		}
		Assert.Contains("Play Games: score " + Game.progress.currentScore + " on LEADERBOARD_ID_PROGRESSIVE", game.log);

		game.run("click ReplayButton");
		game.startMode("Eradicate");
		Game.globals.colourController.currentColourIndex = 4;
		Game.globals.colourController.incrementAvailableColours();
		// The colour index is raised by hand and the event fired, so game over should report the
		// index to the Eradicate colours board.
		Game.globals.ec.eventOccured("AvailableColoursIncreased", null);
		Assert.Contains("Play Games: score " + Game.globals.colourController.currentColourIndex + " on LEADERBOARD_ID_ERADICATE_COLOURS", game.playUntilOver());
		// PlayGamesPlatform lists only achievements reported at 100 percent or more, so
		// ERADICATE_5 must have been completed.
		Assert.Contains("ACHIEVEMENT_ID_ERADICATE_5", game.run("click ShowAchievementsButton"));
	}

	[Fact]
	public void swipesKeysAndTapsReachTheGameAsTheSameEvents()
	{
		Game game = new Game().pastTutorial();
		game.run("swipe right");
		// A swipe counts as one move, as an arrow key does.
		Assert.Equal(1, Game.globals.progressController.totalMoves);

		Cube other = game.otherColour();
		int moves = Game.progress.totalMoves;
		// A diagonal swipe is no move; a short one is a tap on the cube under the finger.
		foreach (Vector2 end in new[] {new Vector2(300, 200), new Vector2(5, 0)}) {
			// Builds a touch by hand: a Began touch at (0, 0) for one frame, then an Ended touch
			// at the end point with the pointer over the other cube.
			Input.pointer = null;
			Input.touches = new[] {new Touch {phase = TouchPhase.Began, position = new Vector2(0, 0)}};
			Engine.runFrame();
			Input.pointer = other.position;
			Input.touches = new[] {new Touch {phase = TouchPhase.Ended, position = end}};
			game.run("wait 0.3");
			// Only the short (5, 0) swipe, whose end has y 0, acts as a tap and selects the other
			// colour.
			Assert.Equal(end.y == 0, other.selected);
		}
		Assert.Equal(moves, Game.progress.totalMoves);

		// On the main menu, keys, swipes and taps must neither move cubes nor change the
		// selection.
		game.run("click MenuButton", "key LeftArrow", "swipe right", "tap 0 0");
		Assert.Equal(moves, Game.progress.totalMoves);
		Assert.True(other.selected);
		// Escape from the menu resumes play.
		game.run("key Escape");
		Assert.Equal("Play", Game.globals.currentGameState);
	}

	/// <summary>
	/// restart's new Game is dropped: Game.progress reads through the static Globals.instance,
	/// which the reloaded scene is expected to fill.
	/// </summary>
	static ProgressController.ProgressContainer progressAfterRestart(Game game)
	{
		game.restart();
		return Game.progress.progress;
	}
}
