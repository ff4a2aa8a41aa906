/*
 * Checks the rules that the job tests rest on, mostly by playing games with playUntilOver and
 * running checkBoard after every move. checkBoard maps each cube to its cell and tests the board's
 * invariants; the other tests inspect the colour palette, the event controller's handler lists and
 * the leaderboard directly on a fresh Game.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules that the jobs rest on.</summary>
public class RuleTests
{
	/// <summary>After every move: no block of one colour is left unmerged, no two cubes share a
	/// cell, the score is the sum of the stacks, and the game is over exactly when the board is full.</summary>
	static void checkBoard()
	{
		GridController grid = Game.globals.gridController;
		// ToDictionary throws if two cubes share a position, so a shared cell fails the check
		// here.
		Dictionary<Vector2, Cube> cells = Game.cubes().ToDictionary(c => c.position);
		Assert.Equal(Game.cubes().Count, cells.Count);
		Assert.Equal(Game.progress.currentScore, cells.Values.Sum(c => c.getStack()));
		// Game over must come exactly when all width by height cells are taken.
		Assert.Equal(cells.Count == grid.width * grid.height, Game.globals.gameOver);
		foreach (Cube cube in cells.Values) {
			// Each cube is the corner with the smallest x and y of a 2 by 2 block: a cube at (1,
			// 2) checks (1, 2), (2, 2), (1, 3) and (2, 3), which must not all hold its colour.
			Vector2[] block = {cube.position, cube.position + new Vector2(1, 0), cube.position + new Vector2(0, 1), cube.position + new Vector2(1, 1)};
			Assert.False(block.All(p => cells.ContainsKey(p) && cells[p].myColour == cube.myColour));
		}
	}

	[Fact]
	public void movesMergeEveryBlockOfOneColourIntoTheSumOfItsStacks()
	{
		Game game = new Game().pastTutorial();
		game.playUntilOver(checkBoard);
		// At least one merge must have happened during the game.
		Assert.Contains("Merges ", game.log);
	}

	[Fact]
	public void eradicateRetiresAColourReducedToOneMergedCubeAndBringsInTheNext()
	{
		Game game = new Game(null, 1).pastTutorial().startMode("Eradicate");
		ColourController colours = Game.globals.colourController;
		int retired = 0;
		for (int i = 0; i < 5 && retired == 0; i++) {
			game.run("click ReplayButton");
			// Snapshot of the colours in play, refreshed after each move, so each check sees only
			// the colours gone since the last one.
			List<Color> available = colours.availableColours.ToList();
			game.playUntilOver(() => {
				checkBoard();
				foreach (Color gone in available.Except(colours.availableColours)) {
					// The retired colour is left on exactly one cube, which has been combined.
					Assert.True(Game.cubes().Single(c => c.myColour == gone).everCombined());
					// Two colours start in play, so the first retirement brings in allColours[2],
					// the next allColours[3], with the index one past it.
					Assert.Equal(colours.allColours[2 + retired], colours.availableColours.Last());
					Assert.Equal(3 + retired, colours.currentColourIndex);
					retired++;
				}
				available = colours.availableColours.ToList();
			});
		}
		Assert.True(retired > 0);
	}

	[Fact]
	public void coloursComeInPaletteOrderAndTheNastyPickAvoidsTheGivenColour()
	{
		new Game();
		ColourController colours = Game.globals.colourController;
		Assert.Equal(34, colours.allColours.Distinct().Count());
		Assert.Equal(new[] {colours.red, colours.yellow, colours.blue, colours.green, colours.violet, colours.orange}, colours.allColours.Take(6));
		Assert.Equal(colours.allColours.Take(2), colours.getAvailableColours());
		for (int i = 0; i < 20; i++) {
			// With red and yellow in play, avoiding red always gives yellow; with red alone it
			// falls back to red.
			Assert.Equal(colours.yellow, colours.getRandomColor(colours.red));
		}
		colours.availableColours.Remove(colours.yellow);
		Assert.Equal(colours.red, colours.getRandomColor(colours.red));
		Assert.Equal(colours.orange, colours.getCombination(colours.yellow, colours.red));
		Assert.Equal(colours.green, colours.getCombination(colours.yellow, colours.blue));
		Assert.Equal(colours.violet, colours.getCombination(colours.red, colours.blue));
		// Mixing a pair gives its secondary colour; a colour with itself gives gray.
		Assert.Equal(colours.gray, colours.getCombination(colours.red, colours.red));
	}

	[Fact]
	public void aHandlerAddedOrRemovedDuringAnEventLeavesThatEventAsItStarted()
	{
		new Game();
		EventController events = Game.globals.ec;
		List<string> heard = new List<string>();
		EventController.EventHandler second = o => heard.Add("second " + o);
		EventController.EventHandler first = o => {
			heard.Add("first " + o);
			// Registering second while event 1 runs must not make it hear event 1.
			events.registerDelegate("Test", second);
		};
		events.registerDelegate("Test", first);
		events.eventOccured("Test", 1);
		// Deregistered before event 2, so only second hears it; an event with no handlers does
		// nothing.
		events.deregisterDelegate("Test", first);
		events.eventOccured("Test", 2);
		events.eventOccured("Nobody", 3);
		Assert.Equal(new[] {"first 1", "second 2"}, heard);
	}

	[Fact]
	public void onlyAScoreBeatingTheModesTopIsRecordedAndTheBoardKeepsTheBestFirst()
	{
		Game game = new Game().pastTutorial();
		// A top score of 100000 is set so the game is not expected to beat it: the prompt says
		// SCORE and the board keeps only that entry.
		Game.progress.progress.addScore("Progressive", "Top", 100000);
		game.playUntilOver();
		Assert.Contains("GameOverCanvas/ScorePromptText: SCORE\n", game.run("wait 3", "show"));
		Assert.Single(Game.progress.progress.getLeaderBoard("Progressive"));
		Assert.Equal(100000, Game.progress.progress.bestScore);

		for (int score = 1; score <= 30; score++) {
			Game.progress.progress.addScore("Hard", "Player", score);
		}
		List<ProgressController.LeaderBoardEntry> board = Game.progress.progress.getLeaderBoard("Hard");
		// Scores 1 to 30 added in rising order leave the 25 best: Range(6, 25) is 6 to 30,
		// reversed to run from 30 down to 6.
		Assert.Equal(Enumerable.Range(6, 25).Reverse(), board.Select(entry => entry.score));
	}
}
