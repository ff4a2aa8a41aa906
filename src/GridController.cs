/*
 * Keeps a board of cubes that the player moves as a group, spawns new cubes into empty or
 * near-matching cells, and merges any 2x2 block of one colour into a single cube. All the methods
 * share the grid array (indexed [row, column], so [y, x]), totalCubeCount, selectedCubes and the
 * colour buckets in cubesByColour, and every add, removal or recolour has to update all four
 * together. Input arrives as events registered in init: KeyPressed leads to unifiedMove, InitGrid
 * rebuilds the board, and the pause events hold the Tempo timer in Update. At fixed move or spawn
 * counts the board grows by one row and column, or gains a colour, and the floor and border are
 * rebuilt to match. The game ends once the cube count reaches the active area.
 */
using UnityEngine;
using System.Collections.Generic;

public class GridController : MonoBehaviour {

	/// <summary>
	/// Active board size in cells. init copies these into the defaults, initGrid restores them from
	/// the defaults, and increaseBoardSize grows both by one.
	/// </summary>
	public int width = 2;
	public int height = 2;
	/// <summary>
	/// Reset size for initGrid. init overwrites these with whatever width and height held at
	/// start-up.
	/// </summary>
	private int defaultWidth = 2;
	private int defaultHeight = 2;
	/// <summary>
	/// Capacity of the grid array. initGrid allocates maxHeight by maxWidth once, so growth never
	/// reallocates, and every index assumes width and height stay within these bounds.
	/// </summary>
	public int maxWidth = 30;
	public int maxHeight = 30;

	/// <summary>
	/// Fraction of starting cells seeded, truncated to an int: a 10x10 board at 0.1 gets 10 cubes,
	/// while the 2x2 default gets (int)0.4 = 0 cubes.
	/// </summary>
	public float initFillPercent = 0.1f;
	/// <summary>
	/// Added to totalNewCubes after each move. A fractional value spawns on some moves only: at
	/// 0.5, the first move leaves 0.5 and spawns nothing, and the second reaches 1.0 and spawns one
	/// cube.
	/// </summary>
	public float newCubesPerMove;
	/// <summary>
	/// A roll below this sends a spawn to getNastyCoords instead of a random cell. initGrid
	/// overwrites it for each mode.
	/// </summary>
	public float nastyProbability = 0.1f;
	private float totalNewCubes;
	/// <summary>
	/// Cubes currently on the grid. Spawns increment it and every removal path decrements it, and
	/// it is compared with width*height to detect a full board.
	/// </summary>
	private int totalCubeCount;
	
	private Cube[,] grid;

	/// <summary>
	/// The group that arrow keys move. In colour-selection mode it is kept equal to the bucket of
	/// the chosen colour, and new spawns of that colour join it.
	/// </summary>
	public List<Cube> selectedCubes = new List<Cube>();
	/// <summary>
	/// Buckets of live cubes keyed by colour. notifySelect and the cleanup loops index them
	/// directly, so a bucket must exist for every colour a cube has ever carried.
	/// </summary>
	public Dictionary<Color, List<Cube>> cubesByColour = new Dictionary<Color, List<Cube>>();
	private bool selectByColour = true;

	/// <summary>
	/// First cube spawned since the last reset. initGrid selects it so a new game starts with a
	/// selection.
	/// </summary>
	private Cube firstCube;

	/// <summary>
	/// Colour picked by the last successful getNastyCoords. Until then it holds the default Color,
	/// whose alpha is 0, and addRandomCube reads that alpha as no colour chosen.
	/// </summary>
	private Color nastyColour;

	/// <summary>
	/// Seconds accumulated toward the next Tempo spawn. Each tick fires once tempoTimeout (one
	/// second) is reached.
	/// </summary>
	private float tempoTimer;
	private float tempoTimeout = 1.0f;

	/// <summary>
	/// Tempo ticks since the last reset. It drives the same growth milestones that totalMoves
	/// drives in other modes.
	/// </summary>
	private int spawnCount;

	private bool gamePaused;

	/// <summary>
	/// unifiedMove sets this to true before its first merge pass. postCombineHook acts only while
	/// it is true and then clears it, so the second pass of the same move does not re-run milestone
	/// checks. Update's tick does not set it.
	/// </summary>
	private bool firstCombinePass = true;
	/// <summary>
	/// Stops Eradicate mode from growing the board on every pass while the colour index stays at 6
	/// or 12. Eradicating a colour clears it.
	/// </summary>
	private bool recentBoardIncrease;

	/// <summary>
	/// Border pieces owned by updateFloorTexture, which destroys and recreates all of them on every
	/// call.
	/// </summary>
	private List<GameObject> edgeDecorations = new List<GameObject>();

	/// <summary>
	/// The handlers are registered before InitGrid fires so that handleInitGrid receives it and
	/// builds the board. The defaults are captured first, so the size set at start-up becomes the
	/// reset size.
	/// </summary>
	public void init () {
		Globals.instance.ec.registerDelegate ("GameStateChanged", handleGameStateChanged);
		Globals.instance.ec.registerDelegate ("KeyPressed", handleKeyPressed);
		Globals.instance.ec.registerDelegate ("InitGrid", handleInitGrid);
		Globals.instance.ec.registerDelegate ("GamePaused", handleGamePaused);
		Globals.instance.ec.registerDelegate ("GameUnpaused", handleGameUnpaused);
		defaultWidth = width;
		defaultHeight = height;
		Globals.instance.ec.eventOccured ("InitGrid", null);
	}
	
	public void initGrid () {
		// Clear out old cube objects
		if (grid != null) {
			// Old cubes are destroyed using the current width and height, before they are reset,
			// because a grown board may hold cubes outside the default area.
			for (int i = 0; i < height; i ++) {
				for (int j = 0; j < width; j ++) {
					if (grid[i, j] != null) {
						Destroy (grid[i, j].gameObject);
					}
				}
			}
		}

		// All counters, the selection and the buckets are cleared together so that none of them
		// refers to a destroyed cube.
		width = defaultWidth;
		height = defaultHeight;
		totalCubeCount = 0;
		totalNewCubes = 0;
		selectedCubes.Clear ();
		cubesByColour.Clear ();

		// The fresh array drops every old reference. Its full capacity is allocated up front so
		// increaseBoardSize only needs to widen the bounds.
		grid = new Cube[maxHeight, maxWidth];

		// The cell count uses the restored default size, not the size the last game grew to.
		int initCubes = (int)(width * height * initFillPercent);
		firstCube = null;
		for (int x = 0; x < initCubes; x ++) {
			// Passing true skips the nastyProbability roll. The near-full branch in addRandomCube
			// is checked before the flag, so it can still apply.
			addRandomCube(true);
		}

		// firstCube stays null when no cubes were seeded, as on the 2x2 default.
		if (firstCube != null) {
			firstCube.toggleSelect(true);
		}

		// Rebuilds the floor, border and camera for the restored size.
		updateFloorTexture ();

		Globals.instance.gameOver = false;

		// Mode specific initialization

		// Hard mode has higher chances for nasty cubes
		if (Globals.instance.currentGameMode == "Hard") {
			// Set after seeding, and seeding ignores this value, so it only affects spawns during
			// play.
			nastyProbability = 0.9f;
		} else if (Globals.instance.currentGameMode == "Eradicate") {
			nastyProbability = 0.0f;
		} else {
			nastyProbability = 0.07f;
		}

		recentBoardIncrease = false;

		// Only Tempo mode resets its timer and counter here. Other modes rely on totalMoves
		// instead.
		if (Globals.instance.currentGameMode == "Tempo") {
			spawnCount = 0;
			tempoTimer = 0.0f;
		}
	}

	/// <summary>
	/// Called once per move, or once per Tempo tick. It spawns the whole part of the accumulated
	/// total and carries the fraction over: 1.5 per move spawns 1 and keeps 0.5, then spawns 2 and
	/// keeps 0. A value of zero or less never spawns.
	/// </summary>
	public void addNewCubes () {
		// Add new cubes if not enough room has been accumulated
		totalNewCubes += newCubesPerMove;
		while (totalNewCubes >= 1.0f) {
			addRandomCube (false);
			totalNewCubes --;
		}
	}

	public void addRandomCube (bool init = false) {
		Color colour;
		Vector2 position;
		// One roll serves both decisions: the 0.3 cut-off in the near-full branch and the
		// comparison with nastyProbability.
		float randNum = MyRand.uniform ();
		bool isNormalRoll = randNum >= nastyProbability;

		// When only the final 3 positions remain, prefer placing cubes where they can combine
		if (width * height - totalCubeCount <= 3) {
			// Higher chance for nasty spawn
			if (randNum >= 0.3f) {
				// With three or fewer free cells, a roll of 0.3 or more looks for a cell that
				// completes a block, whatever the init flag says. When no nasty colour has been
				// picked yet, the alpha check falls back to a random colour.
				position = getNastyCoords();
				if (nastyColour.a == 0.0f) {
					colour = Globals.instance.colourController.getRandomColor();
				}
				else {
					colour = nastyColour;
				}
			} else {
				position = getRandomCoords();
				colour = Globals.instance.colourController.getRandomColor();
			}
		// Initial cubes should always spawn as a normal cube
		} else if (init || isNormalRoll) {
			// Seeding cubes and rolls at or above nastyProbability go to a random empty cell.
			position = getRandomCoords();
			colour = Globals.instance.colourController.getRandomColor();
		} else {
			// getNastyCoords runs first because it updates nastyColour, which the next line then
			// reads. If the search falls back to a random cell, nastyColour keeps its previous
			// value.
			position = getNastyCoords();
			colour = Globals.instance.colourController.getRandomColor(nastyColour);
		}

		// Exit if there is no room to add this random cube
		if (position.x == -1) {
			return;
		}
		
		GameObject baseCube = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/CCube"));
		Cube cube = baseCube.GetComponent<Cube>();
		cube.init(position, colour);
		// The cell is stored at [y, x] to match the grid's row-major layout.
		grid [(int)position.y, (int)position.x] = cube;

		// Update buckets
		if (!cubesByColour.ContainsKey(cube.myColour)) {
			cubesByColour[cube.myColour] = new List<Cube>();
		}
		cubesByColour [cube.myColour].Add (cube);

		// If the newly added cubes are the same colour as the currently selected cubes, add them so they are selected
		if (selectByColour && selectedCubes.Count > 0 && selectedCubes[0].myColour == cube.myColour) {
			selectedCubes.Add (cube);
			cube.toggleSelect(false);
		}

		totalCubeCount ++;

		// Add to the total score
		Globals.instance.progressController.incrementCurrentScore (cube.getStack());

		// Keep track of the first cube in the scene so we can place the selection square highlight
		if (firstCube == null) {
			// Only the first cube spawned after initGrid nulls the field is recorded here.
			firstCube = cube;
		}
	}

	// Find a random empty position for a cube to spawn
	private Vector2 getRandomCoords() {
		// The full-board check must come first: on a full board the sampling loop below would
		// never find an empty cell. The caller receives (-1, -1) and NewPositionFailed is raised.
		if (totalCubeCount >= width * height) {
			Globals.instance.ec.eventOccured("NewPositionFailed", null);
			return new Vector2(-1,-1);
		}
		Vector2 v;
		do {
			// Pick a new position until we find an unused one
			v = new Vector2(MyRand.uniformInt(0, width), MyRand.uniformInt(0, height));
		} while(grid[(int)v.y, (int)v.x] != null);
		return v;
	}

	// Try to find a position that would allow the nasty cube to combine on the next move. eg X can join with X already on the board given the right move.
	private Vector2 getNastyCoords() {
		// All start at -1 meaning no candidate. maxCount = -1 lets any window that has an empty
		// cell qualify, even one with no matching colour.
		int nastyX = -1;
		int nastyY = -1;
		int maxCount = -1;
		int nastyCount = 0;
		// The colour of the best window found so far. It is copied into nastyColour only when a
		// window is found.
		Color bestNastyColour;
		bestNastyColour = new Color ();
		bestNastyColour.a = 0.0f;

		// For each colour
		foreach (Color colour in Globals.instance.colourController.getAvailableColours()) {

			// Check each 2x2 block of grid positions
			for (int i = 0; i < height - 1; i ++) {
				for (int j = 0; j < width - 1; j ++) {
					int tempX = -1;
					int tempY = -1;
					nastyCount = 0;
					if (grid[i, j] != null && grid[i,j].myColour == colour) {
						nastyCount ++;
					} else if (grid[i, j] == null) {
						tempX = j;
						tempY = i;
					}
					if (grid[i, j + 1] != null && grid[i,j + 1].myColour == colour) {
						nastyCount ++;
					} else if (grid[i, j + 1] == null) {
						tempX = j + 1;
						tempY = i;
					}
					if (grid[i + 1, j] != null && grid[i + 1,j].myColour == colour) {
						nastyCount ++;
					} else if (grid[i + 1, j] == null) {
						tempX = j;
						tempY = i + 1;
					}
					if (grid[i + 1, j + 1] != null && grid[i + 1,j + 1].myColour == colour) {
						nastyCount ++;
					} else if (grid[i + 1, j + 1] == null) {
						tempX = j + 1;
						tempY = i + 1;
					}
					// The strict comparison keeps the first window reaching a count, so ties go to
					// the earlier colour and the lower, more-left window. Example: three red cubes
					// and one empty cell give count 3, so the empty cell is returned with red.
					if (nastyCount > maxCount && tempX != -1) {
						bestNastyColour = colour;
						maxCount = nastyCount;
						nastyX = tempX;
						nastyY = tempY;
					}
				}
			}
		}

		// maxCount stays -1 only when no window has an empty cell, such as a board whose empty
		// cells sit only in windows that are full.
		if (maxCount != -1) {
			nastyColour = bestNastyColour;
			return new Vector2(nastyX, nastyY);
		}
		// Falls back to any empty cell, or to the (-1, -1) sentinel, leaving nastyColour
		// unchanged.
		return getRandomCoords();
	}
	
	/// <summary>
	/// Only Tempo mode uses this per-frame timer. Its tick spawns cubes, merges blocks and advances
	/// milestones independently of key presses.
	/// </summary>
	private void Update () {
		if (Globals.instance.currentGameMode != "Tempo") {
			return;
		}

		if (Globals.instance.gameOver) {
			return;
		}

		if (gamePaused) {
			return;
		}

		// The timer resets to 0 instead of subtracting the timeout, so the overshoot is dropped: a
		// 1.2 second frame still spawns only once.
		tempoTimer += Time.deltaTime;
		if (tempoTimer >= tempoTimeout) {
			tempoTimer = 0f;

			Debug.Log("spawning cube");
			preSpawnHook ();
			addNewCubes ();
			postSpawnHook ();

			// Combine same colours here and return a num combined
			List<Cube> toDelete = new List<Cube>();
			List<Cube> toDeselect = new List<Cube>();

			preCombineHook ();
			int clustersCombined = 0;
			// Same 2x2 merge as unifiedMove. A matching block collapses into its lower-left cube
			// [i, j], and the other three cells are nulled at once so an overlapping window later
			// in the scan cannot reuse them.
			for (int i = 0; i < height-1; i ++) {
				for (int j = 0; j < width-1; j ++) {
					if (grid[i, j] == null || grid[i+1, j] == null || grid[i, j+1] == null || grid[i+1, j+1] == null) {
						continue;
					}
					Color tempColour = grid[i, j].myColour;
					if (grid[i+1, j].myColour == tempColour && grid[i, j+1].myColour == tempColour && grid[i+1, j+1].myColour == tempColour) {
						// The surviving cube takes the sum of the three absorbed stacks, so stack
						// totals are conserved.
						grid[i, j].incrementStack(grid[i+1, j].getStack() + grid[i, j+1].getStack() + grid[i+1, j+1].getStack());
						toDelete.Add (grid[i+1, j]);
						grid[i+1, j].animate("SlideDown");
						grid[i+1, j] = null;
						toDelete.Add (grid[i, j+1]);
						grid[i, j+1].animate("SlideLeft");
						grid[i, j+1] = null;
						toDelete.Add (grid[i+1, j+1]);
						grid[i+1, j+1].animate("SlideDownLeft");
						grid[i+1, j+1] = null;
						clustersCombined ++;
					}
				}
			} 
			if (clustersCombined > 0) {
				Globals.instance.ec.eventOccured("ClustersCombined", clustersCombined);
			}
			// Removal is deferred to after the scan, and each removed cube leaves the selection
			// and its bucket and lowers the count to keep the shared state consistent.
			foreach (Cube item in toDelete) {
				if (selectedCubes.Contains(item)) {
					selectedCubes.Remove(item);
				}
				cubesByColour[item.myColour].Remove(item);
				item.scheduleIncorporation();
				totalCubeCount --;
			}
			foreach (Cube item in toDeselect) {
				selectedCubes.Remove(item);
			}
			postCombineHook ();

			// Each tick adds one, and the checks below use exact equality, so each milestone fires
			// once per game.
			spawnCount ++;

			if (spawnCount == 50) {
				increaseBoardSize();
			} else if (spawnCount == 100) {
				Globals.instance.colourController.incrementAvailableColours();
				Globals.instance.ec.eventOccured("AvailableColoursIncreased", null);
			} else if (spawnCount == 200) {
				increaseBoardSize();
			} else if (spawnCount == 500) {
				Globals.instance.colourController.incrementAvailableColours();
				Globals.instance.ec.eventOccured("AvailableColoursIncreased", null);
			} else if (spawnCount == 600) {
				increaseBoardSize();
			} else if (spawnCount == 1200) {
				Globals.instance.colourController.incrementAvailableColours();
				Globals.instance.ec.eventOccured("AvailableColoursIncreased", null);
			} else if (spawnCount == 1300) {
				increaseBoardSize();
			} else if (spawnCount == 1500) {
				increaseBoardSize();
			} else if (spawnCount == 2500) {
				increaseBoardSize();
			}

			// The score display and the game-over check run after every tick, because spawns
			// happen here without any key press.
			updateUI ();
			checkGameOver ();
		}
	}

	// Called when a cube is selected normally
	public void notifySelect(Cube c) {
		// In colour mode, the old selection is unhighlighted and then replaced by the entire
		// bucket of c's colour. c itself is skipped when toggling. The list is cleared only after
		// the loop, because changing it during a foreach would throw.
		if (selectByColour) {
			foreach (Cube item in selectedCubes) {
				if (item == c) {
					continue;
				}
				item.toggleSelect (false);
			}
			selectedCubes.Clear ();
			// Indexing the bucket directly relies on addRandomCube having created it for every
			// colour that was spawned.
			foreach (Cube item in cubesByColour[c.myColour]) {
				selectedCubes.Add (item);
				if (item == c) {
					continue;
				}
				item.toggleSelect (false);
			}

			// Set the background colour to that of the selected cubes
			GameObject.Find ("Background").GetComponent<Renderer>().material.color = c.myColour;
		}
		else {
			// Outside colour mode, cubes are collected one at a time.
			selectedCubes.Add (c);
		}
	}

	// Called when a cube is deselected normally
	public void notifyDeselect(Cube c) {
		// In colour mode, deselecting any cube drops the whole group.
		if (selectByColour) {
			foreach (Cube item in selectedCubes) {
				if (item == c) {
					continue;
				}
				item.toggleSelect (false);
			}
			selectedCubes.Clear ();
		}
		else {
			selectedCubes.Remove (c);
		}
	}

	// Handles moving the selected cubes when a key is pressed
	public void handleKeyPressed(object o) {
		// The payload must be a string. Unknown keys return before any state changes.
		string key = (string)o;
		int dirX = 0;
		int dirY = 0;

		// Check key
		switch(key) {
		case "LeftArrow":
			dirX = -1;
			dirY = 0;
			break;
		case "RightArrow":
			dirX = 1;
			dirY = 0;
			break;
		case "UpArrow":
			// Up means +1 on the row index, the same axis that increaseBoardSize and the Up
			// traversal in unifiedMove use.
			dirX = 0;
			dirY = 1;
			break;
		case "DownArrow":
			dirX = 0;
			dirY = -1;
			break;
		default:
			return;
		}

		// None selected tap behaviour
		if (selectedCubes.Count == 0) {
			// With nothing selected, a key press does nothing at all: no move is counted and
			// nothing spawns.
			return;
		}

		// The UI and game-over check below run even when unifiedMove moved nothing.
		unifiedMove (dirX, dirY);

		// Update displays
		updateUI ();
		checkGameOver ();
	}

	// Move up to 1 space in the desired direction
	private void moveSelectedCubes1(int dirX, int dirY) {
		// Cubes move in list order, one cell at most. A cube blocked by a selected cube that moves
		// later in the same pass stays where it is.
		foreach (Cube item in selectedCubes) {
			Vector2 nextPos = item.position + new Vector2(dirX,dirY);
			if (isOnGrid(nextPos) && grid[(int)nextPos.y, (int)nextPos.x] == null) {
				grid[(int)item.position.y, (int)item.position.x] = null;
				grid[(int)nextPos.y, (int)nextPos.x] = item;
				item.updatePosition(nextPos);
			}
		}
	}

	// Move up to 1 space in the desired direction. If another cube is there in the same colour, the first cube absorbs the other cube's value
	private void moveSelectedCubes2(int dirX, int dirY) {
		// Absorbed cubes are collected and removed after the loop, because selectedCubes cannot
		// change during its own foreach.
		List<Cube> toDelete = new List<Cube>();
		foreach (Cube item in selectedCubes) {
			
			// Don't combine destination cubes
			if (toDelete.Contains (item)) {
				continue;
			}
			
			Vector2 nextPos = item.position + new Vector2(dirX,dirY);
			if (!isOnGrid(nextPos)) {
				continue;
			}
			// Move to empty location
			if (grid[(int)nextPos.y, (int)nextPos.x] == null) {
				grid[(int)item.position.y, (int)item.position.x] = null;
				grid[(int)nextPos.y, (int)nextPos.x] = item;
				item.updatePosition(nextPos);
			}
			// Absorb another cube's value if possible
			else if (grid[(int)nextPos.y, (int)nextPos.x].myColour == item.myColour) {
				// The moving cube takes the target's stack and its cell. The target is destroyed
				// in the cleanup below.
				item.incrementStack(grid[(int)nextPos.y, (int)nextPos.x].getStack());
				toDelete.Add (grid[(int)nextPos.y, (int)nextPos.x]);
				grid[(int)item.position.y, (int)item.position.x] = null;
				grid[(int)nextPos.y, (int)nextPos.x] = item;
				item.updatePosition(nextPos);
			}
		}
		foreach (Cube item in toDelete) {
			if (selectedCubes.Contains (item)) {
				selectedCubes.Remove (item);
			}
			cubesByColour[item.myColour].Remove (item);
			Destroy(item.gameObject);
			totalCubeCount --;
		}
	}

	// Repeat moveSelectedCubes4 several times in a row
	private void moveSelectedCubes3(int dirX, int dirY) {
		// Each pass moves a cube at most one cell, so ten passes slide cubes up to ten cells or
		// until they are blocked.
		for (int i = 0; i < 10; i++) {
			moveSelectedCubes4 (dirX, dirY);
		}

	}

	// Move up to 1 space in the desired direction. 
	// If another cube is there in the same colour, the first cube absorbs the other cube's value. 
	// If another cube is there in a different colour, the first cube takes on the location value and combines the cube's colour with it and absorbs its value
	private void moveSelectedCubes4(int dirX, int dirY) {
		List<Cube> toDelete = new List<Cube>();
		List<Cube> toReposition = new List<Cube>();
		foreach (Cube item in selectedCubes) {

			// Don't combine destination cubes
			if (toDelete.Contains (item)) {
				continue;
			}
			
			Vector2 nextPos = item.position + new Vector2(dirX,dirY);
			if (!isOnGrid(nextPos)) {
				continue;
			}
			// Move to empty location. Case 1
			if (grid[(int)nextPos.y, (int)nextPos.x] == null) {
				grid[(int)item.position.y, (int)item.position.x] = null;
				grid[(int)nextPos.y, (int)nextPos.x] = item;
				item.updatePosition(nextPos);
			}
			// Absorb another cube's value if possible. Case 2
			else if (grid[(int)nextPos.y, (int)nextPos.x].myColour == item.myColour) {
				item.incrementStack(grid[(int)nextPos.y, (int)nextPos.x].getStack());
				toDelete.Add (grid[(int)nextPos.y, (int)nextPos.x]);
				grid[(int)item.position.y, (int)item.position.x] = null;
				grid[(int)nextPos.y, (int)nextPos.x] = item;
				item.updatePosition(nextPos);
			}
			// Case 3: Combine colours in cube being pushed, don't move cube that was pushed there but destroy it, move pushed cube to occupy that location
			else if (grid[(int)nextPos.y, (int)nextPos.x].myColour != Globals.instance.colourController.gray) {
				item.incrementStack(grid[(int)nextPos.y, (int)nextPos.x].getStack());

				// Update buckets
				cubesByColour[item.myColour].Remove (item);
				item.myColour = Globals.instance.colourController.getCombination (item.myColour, grid[(int)nextPos.y, (int)nextPos.x].myColour);
				item.updateColour ();
				if (!cubesByColour.ContainsKey(item.myColour)) {
					cubesByColour[item.myColour] = new List<Cube>();
				}
				cubesByColour [item.myColour].Add (item);

				toReposition.Add (item);
				toDelete.Add (grid[(int)nextPos.y, (int)nextPos.x]);
				grid[(int)item.position.y, (int)item.position.x] = null;
				grid[(int)nextPos.y, (int)nextPos.x] = item;
				item.updatePosition(nextPos);
			}
		}
		foreach (Cube item in toDelete) {
			if (selectedCubes.Contains (item)) {
				selectedCubes.Remove (item);
			}
			cubesByColour[item.myColour].Remove (item);
			Destroy(item.gameObject);
			totalCubeCount --;
		}
		foreach (Cube item in toReposition) {
			// Recoloured cubes no longer match the selection colour, so they are dropped from the
			// group.
			selectedCubes.Remove(item);
		}
	}

	// Combine cubes of different colours when they are adjacent
	private void moveSelectedCubes5(int dirX, int dirY) {
		List<Cube> toDelete = new List<Cube>();
		List<Cube> toReposition = new List<Cube>();
		foreach (Cube item in selectedCubes) {

			// Don't combine destination cubes
			if (toDelete.Contains (item)) {
				continue;
			}
			
			Vector2 nextPos = item.position + new Vector2(dirX,dirY);
			if (!isOnGrid(nextPos)) {
				continue;
			}
			// Move to empty location
			if (grid[(int)nextPos.y, (int)nextPos.x] == null) {
				grid[(int)item.position.y, (int)item.position.x] = null;
				grid[(int)nextPos.y, (int)nextPos.x] = item;
				item.updatePosition(nextPos);
			}
			// Combine colours in cube being pushed, don't move cube that was pushed there but destroy it, move pushed cube to occupy that location
			else if (grid[(int)nextPos.y, (int)nextPos.x].myColour != Globals.instance.colourController.gray && 
			         grid[(int)nextPos.y, (int)nextPos.x].myColour != item.myColour) {
				item.incrementStack(grid[(int)nextPos.y, (int)nextPos.x].getStack());

				// Update buckets
				cubesByColour[item.myColour].Remove (item);
				item.myColour = Globals.instance.colourController.getCombination (item.myColour, grid[(int)nextPos.y, (int)nextPos.x].myColour);
				item.updateColour ();
				if (!cubesByColour.ContainsKey(item.myColour)) {
					cubesByColour[item.myColour] = new List<Cube>();
				}
				cubesByColour [item.myColour].Add (item);

				toReposition.Add (item);
				toDelete.Add (grid[(int)nextPos.y, (int)nextPos.x]);
				grid[(int)item.position.y, (int)item.position.x] = null;
				grid[(int)nextPos.y, (int)nextPos.x] = item;
				item.updatePosition(nextPos);
			}
		}
		foreach (Cube item in toDelete) {
			if (selectedCubes.Contains (item)) {
				selectedCubes.Remove (item);
			}
			cubesByColour[item.myColour].Remove (item);
			Destroy(item.gameObject);
			totalCubeCount --;
		}
		foreach (Cube item in toReposition) {
			selectedCubes.Remove(item);
		}
	}

	// Same as 5, but fix edge cases on colour combination
	private void moveSelectedCubes6(int dirX, int dirY) {
		List<Cube> toDelete = new List<Cube>();
		List<Cube> toReposition = new List<Cube>();
		foreach (Cube item in selectedCubes) {

			// Don't combine destination cubes
			if (toDelete.Contains (item)) {
				continue;
			}
			
			Vector2 nextPos = item.position + new Vector2(dirX,dirY);
			if (!isOnGrid(nextPos)) {
				continue;
			}
			// Move to empty location
			if (grid[(int)nextPos.y, (int)nextPos.x] == null) {
				grid[(int)item.position.y, (int)item.position.x] = null;
				grid[(int)nextPos.y, (int)nextPos.x] = item;
				item.updatePosition(nextPos);
			}
			// Absorb another cube's value if possible
			else if (grid[(int)nextPos.y, (int)nextPos.x].myColour == item.myColour) {
				item.incrementStack(grid[(int)nextPos.y, (int)nextPos.x].getStack());
				toDelete.Add (grid[(int)nextPos.y, (int)nextPos.x]);
				grid[(int)item.position.y, (int)item.position.x] = null;
				grid[(int)nextPos.y, (int)nextPos.x] = item;
				item.updatePosition(nextPos);
			}
			// Combine colours in cube being pushed, don't move cube that was pushed there but destroy it, move pushed cube to occupy that location
			else if (grid[(int)nextPos.y, (int)nextPos.x].myColour != Globals.instance.colourController.gray) {
				item.incrementStack(grid[(int)nextPos.y, (int)nextPos.x].getStack());
				
				// Update buckets
				cubesByColour[item.myColour].Remove (item);
				item.myColour = Globals.instance.colourController.getCombination (item.myColour, grid[(int)nextPos.y, (int)nextPos.x].myColour);
				item.updateColour ();
				// When the mix yields gray, both cubes are removed and both cells emptied. The
				// mover is still put into the gray bucket first so the cleanup's bucket removal
				// finds it.
				if (item.myColour == Globals.instance.colourController.gray) {
					if (!cubesByColour.ContainsKey(item.myColour)) {
						cubesByColour[item.myColour] = new List<Cube>();
					}
					cubesByColour [item.myColour].Add (item);
					toDelete.Add (grid[(int)nextPos.y, (int)nextPos.x]);
					toDelete.Add (item);
					grid[(int)item.position.y, (int)item.position.x] = null;
					grid[(int)nextPos.y, (int)nextPos.x] = null;
				}
				else {
					if (!cubesByColour.ContainsKey(item.myColour)) {
						cubesByColour[item.myColour] = new List<Cube>();
					}
					cubesByColour [item.myColour].Add (item);
					toReposition.Add (item);
					toDelete.Add (grid[(int)nextPos.y, (int)nextPos.x]);
					grid[(int)item.position.y, (int)item.position.x] = null;
					grid[(int)nextPos.y, (int)nextPos.x] = item;
					item.updatePosition(nextPos);
				}
			}
		}
		foreach (Cube item in toDelete) {
			if (selectedCubes.Contains (item)) {
				selectedCubes.Remove (item);
			}
			cubesByColour[item.myColour].Remove (item);
			Destroy(item.gameObject);
			totalCubeCount --;
		}
		foreach (Cube item in toReposition) {
			selectedCubes.Remove(item);
		}
	}

	// Same as 6, but only combine cubes with the same stack amount
	private void moveSelectedCubes7(int dirX, int dirY) {
		List<Cube> toDelete = new List<Cube>();
		List<Cube> toReposition = new List<Cube>();
		// The scan starts from the edge the cubes move toward, so the leading cube moves first and
		// frees its cell. For a right move on width 4 the columns run 3, 2, 1, 0.
		int dirC = 1;
		int startC = 0;
		int endC = width;

		int dirR = 1;
		int startR = 0;
		int endR = height;

		// Right destination
		if (dirX == 1) {
			startC = width-1;
			endC = -1;
			dirC = -1;
		}

		// Up destination
		if (dirY == 1) {
			startR = height-1;
			endR = -1;
			dirR = -1;
		}

		for (int r = startR; r != endR; r += dirR) {
			for (int c = startC; c != endC; c += dirC) {
				Cube item = grid[r,c];
				// Unlike the list-driven variants, this scans every non-gray cube on the grid,
				// selected or not.
				if (item == null || item.myColour == Globals.instance.colourController.gray) {
					continue;
				}

				// Don't combine destination cubes
				if (toDelete.Contains (item)) {
					continue;
				}

				Vector2 nextPos = item.position + new Vector2(dirX,dirY);
				if (!isOnGrid(nextPos)) {
					continue;
				}

				// Move to empty location
				if (grid[(int)nextPos.y, (int)nextPos.x] == null) {
					grid[(int)item.position.y, (int)item.position.x] = null;
					grid[(int)nextPos.y, (int)nextPos.x] = item;
					item.updatePosition(nextPos);
				}
				// Absorb another cube's value if possible. Must have same stack value
				else if (grid[(int)nextPos.y, (int)nextPos.x].myColour == item.myColour
				         && grid[(int)nextPos.y, (int)nextPos.x].getStack() == item.getStack()) {
					item.incrementStack(grid[(int)nextPos.y, (int)nextPos.x].getStack());
					toDelete.Add (grid[(int)nextPos.y, (int)nextPos.x]);
					grid[(int)item.position.y, (int)item.position.x] = null;
					grid[(int)nextPos.y, (int)nextPos.x] = item;
					item.updatePosition(nextPos);
				}
				// Combine colours in cube being pushed, don't move cube that was pushed there but destroy it, move pushed cube to occupy that location. Must have same stack value
				else if (grid[(int)nextPos.y, (int)nextPos.x].myColour != Globals.instance.colourController.gray 
				         && grid[(int)nextPos.y, (int)nextPos.x].myColour != item.myColour
				         && grid[(int)nextPos.y, (int)nextPos.x].getStack() == item.getStack()) {
					item.incrementStack(grid[(int)nextPos.y, (int)nextPos.x].getStack());
					
					// Update buckets
					cubesByColour[item.myColour].Remove (item);
					item.myColour = Globals.instance.colourController.getCombination (item.myColour, grid[(int)nextPos.y, (int)nextPos.x].myColour);
					item.updateColour ();
					if (!cubesByColour.ContainsKey(item.myColour)) {
						cubesByColour[item.myColour] = new List<Cube>();
					}
					cubesByColour [item.myColour].Add (item);
					toReposition.Add (item);

					toDelete.Add (grid[(int)nextPos.y, (int)nextPos.x]);
					grid[(int)item.position.y, (int)item.position.x] = null;
					grid[(int)nextPos.y, (int)nextPos.x] = item;
					item.updatePosition(nextPos);
				}
			}
		}
		foreach (Cube item in toDelete) {
			if (selectedCubes.Contains (item)) {
				selectedCubes.Remove (item);
			}
			cubesByColour[item.myColour].Remove (item);
			Destroy(item.gameObject);
			totalCubeCount --;
		}
		foreach (Cube item in toReposition) {
			selectedCubes.Remove(item);
		}
	}

	// Move cubes in a chain, only if they can all move all the way without hitting another cube
	private bool moveSelectedCubes8(int dirX, int dirY) {
		// Check conditions to move all cubes
		foreach (Cube item in selectedCubes) {
			Vector2 nextPos = item.position + new Vector2(dirX,dirY);
			// All-or-nothing check. Each cube must stay on the grid and land either on an empty
			// cell or on another selected cube that will move out of the way.
			if (!isOnGrid(nextPos) || (grid[(int)nextPos.y, (int)nextPos.x] != null && !selectedCubes.Contains(grid[(int)nextPos.y, (int)nextPos.x]))) {
				return false;
			}
		}

		// Move cubes
		List<Cube> toMove = new List<Cube> ();
		toMove.AddRange (selectedCubes);
		int index = 0;
		// Round-robin over the remaining cubes. A cube still blocked by a selected cube that has
		// not moved yet is skipped via index, and the check above ensures each chain ends in an
		// empty cell, so the front cube always frees space for the next.
		while (toMove.Count > 0) {
			Cube item = toMove[index % toMove.Count];
			Vector2 nextPos = item.position + new Vector2(dirX,dirY);
			if (isOnGrid(nextPos) && grid[(int)nextPos.y, (int)nextPos.x] == null) {
				grid[(int)item.position.y, (int)item.position.x] = null;
				grid[(int)nextPos.y, (int)nextPos.x] = item;
				item.updatePosition(nextPos);
				toMove.Remove(item);
			} else {
				index ++;
			}
		}

		return true;
	}

	// Move selected cubes one step in a chain, then spawn a cube and combine clusters
	private void moveSelectedCubes9(int dirX, int dirY) {
		List<Cube> toDelete = new List<Cube> ();
		List<Cube> toReposition = new List<Cube> ();

		int dirC = 1;
		int startC = 0;
		int endC = width;
		
		int dirR = 1;
		int startR = 0;
		int endR = height;
		
		// Right destination
		if (dirX == 1) {
			startC = width-1;
			endC = -1;
			dirC = -1;
		}
		
		// Up destination
		if (dirY == 1) {
			startR = height-1;
			endR = -1;
			dirR = -1;
		}
		
		// Move
		for (int r = startR; r != endR; r += dirR) {
			for (int c = startC; c != endC; c += dirC) {
				Cube item = grid[r,c];
				// Only selected, non-gray cubes move. The traversal order below lets a line of
				// them advance together.
				if (item == null || item.myColour == Globals.instance.colourController.gray || !selectedCubes.Contains(item)) {
					continue;
				}
				
				// Don't combine destination cubes
				if (toDelete.Contains (item)) {
					continue;
				}
				
				Vector2 nextPos = item.position + new Vector2(dirX,dirY);
				if (!isOnGrid(nextPos)) {
					continue;
				}
				
				// Move to empty location
				if (grid[(int)nextPos.y, (int)nextPos.x] == null) {
					grid[(int)item.position.y, (int)item.position.x] = null;
					grid[(int)nextPos.y, (int)nextPos.x] = item;
					item.updatePosition(nextPos);
				}
			}
		}

		// New random cube
		addRandomCube(false);

		// Combine clusters at the end
		for (int i = 0; i < height-1; i ++) {
			for (int j = 0; j < width-1; j ++) {
				if (grid[i, j] == null || grid[i+1, j] == null || grid[i, j+1] == null || grid[i+1, j+1] == null) {
					continue;
				}
				Color tempColour = grid[i, j].myColour;
				if (grid[i+1, j].myColour == tempColour && grid[i, j+1].myColour == tempColour && grid[i+1, j+1].myColour == tempColour) {
					grid[i, j].incrementStack(grid[i+1, j].getStack() + grid[i, j+1].getStack() + grid[i+1, j+1].getStack());
					toDelete.Add (grid[i+1, j]);
					grid[i+1, j].animate("SlideDown");
					grid[i+1, j] = null;
					toDelete.Add (grid[i, j+1]);
					grid[i, j+1].animate("SlideLeft");
					grid[i, j+1] = null;
					toDelete.Add (grid[i+1, j+1]);
					grid[i+1, j+1].animate("SlideDownLeft");
					grid[i+1, j+1] = null;
				}
			}
		} 
		foreach (Cube item in toDelete) {
			if (selectedCubes.Contains (item)) {
				selectedCubes.Remove (item);
			}
			cubesByColour[item.myColour].Remove (item);
			item.scheduleIncorporation();
			totalCubeCount --;
		}
		foreach (Cube item in toReposition) {
			selectedCubes.Remove(item);
		}
	}

	// Unified handling of cube motion. This moves the whole grid in one pass instead of cube cluster by cluster
	private void unifiedMove(int dirX, int dirY) {
		List<Cube> toDelete = new List<Cube> ();
		List<Cube> toReposition = new List<Cube> ();
		
		int dirC = 1;
		int startC = 0;
		int endC = width;
		
		int dirR = 1;
		int startR = 0;
		int endR = height;
		
		// Right destination
		if (dirX == 1) {
			startC = width-1;
			endC = -1;
			dirC = -1;
		}
		
		// Up destination
		if (dirY == 1) {
			startR = height-1;
			endR = -1;
			dirR = -1;
		}

		// SquaresMoving is raised before anything moves, and is raised even if nothing ends up
		// moving.
		preMoveHook (dirX, dirY);
		bool movedSomething = false;
		// Move
		for (int r = startR; r != endR; r += dirR) {
			for (int c = startC; c != endC; c += dirC) {
				Cube item = grid[r,c];
				// Gray and unselected cubes act as fixed obstacles. Each cube moves at most one
				// cell and nothing merges during the move itself.
				if (item == null || item.myColour == Globals.instance.colourController.gray || !selectedCubes.Contains(item)) {
					continue;
				}
				
				// Don't combine destination cubes
				if (toDelete.Contains (item)) {
					continue;
				}
				
				Vector2 nextPos = item.position + new Vector2(dirX,dirY);
				if (!isOnGrid(nextPos)) {
					continue;
				}
				
				// Move to empty location
				if (grid[(int)nextPos.y, (int)nextPos.x] == null) {
					grid[(int)item.position.y, (int)item.position.x] = null;
					grid[(int)nextPos.y, (int)nextPos.x] = item;
					item.updatePosition(nextPos);
					movedSomething = true;
				}
			}
		}

		// Stop execution here if no cubes got moved
		if (!movedSomething) {
			return;
		}

		// totalMoves is incremented here, before postCombineHook reads it for milestones.
		postMoveHook ();
		toDelete.Clear ();
		toReposition.Clear ();

		// Combine clusters at the end
		int clustersCombined = 0;
		// Only the first postCombineHook of this move runs milestone and Eradicate checks.
		firstCombinePass = true;
		preCombineHook ();
		for (int i = 0; i < height-1; i ++) {
			for (int j = 0; j < width-1; j ++) {
				if (grid[i, j] == null || grid[i+1, j] == null || grid[i, j+1] == null || grid[i+1, j+1] == null) {
					continue;
				}
				Color tempColour = grid[i, j].myColour;
				if (grid[i+1, j].myColour == tempColour && grid[i, j+1].myColour == tempColour && grid[i+1, j+1].myColour == tempColour) {
					grid[i, j].incrementStack(grid[i+1, j].getStack() + grid[i, j+1].getStack() + grid[i+1, j+1].getStack());
					toDelete.Add (grid[i+1, j]);
					grid[i+1, j].animate("SlideDown");
					grid[i+1, j] = null;
					toDelete.Add (grid[i, j+1]);
					grid[i, j+1].animate("SlideLeft");
					grid[i, j+1] = null;
					toDelete.Add (grid[i+1, j+1]);
					grid[i+1, j+1].animate("SlideDownLeft");
					grid[i+1, j+1] = null;
					clustersCombined ++;
				}
			}
		} 
		foreach (Cube item in toDelete) {
			if (selectedCubes.Contains (item)) {
				selectedCubes.Remove (item);
			}
			cubesByColour[item.myColour].Remove (item);
			item.scheduleIncorporation();
			totalCubeCount --;
		}
		foreach (Cube item in toReposition) {
			selectedCubes.Remove(item);
		}
		postCombineHook ();

		// Outside Tempo mode each move spawns cubes. Tempo mode spawns on its timer in Update.
		if (Globals.instance.currentGameMode != "Tempo") {
			// New random cube
			preSpawnHook ();
			addNewCubes ();
			postSpawnHook ();
		}

		toDelete.Clear ();
		toReposition.Clear ();

		// Combine clusters a second time
		preCombineHook ();
		for (int i = 0; i < height-1; i ++) {
			for (int j = 0; j < width-1; j ++) {
				if (grid[i, j] == null || grid[i+1, j] == null || grid[i, j+1] == null || grid[i+1, j+1] == null) {
					continue;
				}
				Color tempColour = grid[i, j].myColour;
				if (grid[i+1, j].myColour == tempColour && grid[i, j+1].myColour == tempColour && grid[i+1, j+1].myColour == tempColour) {
					grid[i, j].incrementStack(grid[i+1, j].getStack() + grid[i, j+1].getStack() + grid[i+1, j+1].getStack());
					toDelete.Add (grid[i+1, j]);
					grid[i+1, j].animate("SlideDown");
					grid[i+1, j] = null;
					toDelete.Add (grid[i, j+1]);
					grid[i, j+1].animate("SlideLeft");
					grid[i, j+1] = null;
					toDelete.Add (grid[i+1, j+1]);
					grid[i+1, j+1].animate("SlideDownLeft");
					grid[i+1, j+1] = null;
					clustersCombined ++;
				}
			}
		} 
		if (clustersCombined > 0) {
			Globals.instance.ec.eventOccured("ClustersCombined", clustersCombined);
		}
		foreach (Cube item in toDelete) {
			if (selectedCubes.Contains (item)) {
				selectedCubes.Remove (item);
			}
			cubesByColour[item.myColour].Remove (item);
			item.scheduleIncorporation();
			totalCubeCount --;
		}
		foreach (Cube item in toReposition) {
			selectedCubes.Remove(item);
		}
		postCombineHook ();
	}

	private void preMoveHook(int dirX, int dirY) {
		// Any direction that is not right, left or up is reported as Down. handleKeyPressed only
		// passes the four arrow directions.
		if (dirX == 1) {
			Globals.instance.ec.eventOccured("SquaresMoving", "Right");
		} else if (dirX == -1) {
			Globals.instance.ec.eventOccured("SquaresMoving", "Left");
		} else if (dirY == 1) {
			Globals.instance.ec.eventOccured("SquaresMoving", "Up");
		} else {
			Globals.instance.ec.eventOccured("SquaresMoving", "Down");
		}
	}

	private void postMoveHook() {
		// progressController's totalMoves then drives the milestones in postCombineHook.
		Globals.instance.progressController.incrementTotalMoves ();
	}

	private void preSpawnHook() {
		// Raised before addNewCubes, so listeners hear it even when no cube ends up being spawned.
		Globals.instance.ec.eventOccured("SquareSpawned", null);
	}

	private void postSpawnHook() {
	}

	private void preCombineHook () {
	}

	/// <summary>
	/// Runs only on the first merge pass after firstCombinePass was set, then clears the flag.
	/// </summary>
	private void postCombineHook () {
		if (!firstCombinePass) {
			return;
		}
		if (Globals.instance.currentGameMode == "Progressive" || Globals.instance.currentGameMode == "Hard") {
			// Milestones compare with exact equality and totalMoves rises by one per effective
			// move, so each fires once: the board grows at 50, 200, 600, 1300, 1500 and 2500
			// moves, and a colour is added at 100, 500 and 1200.
			if (Globals.instance.progressController.totalMoves == 50) {
				increaseBoardSize();
			} else if (Globals.instance.progressController.totalMoves == 100) {
				Globals.instance.colourController.incrementAvailableColours();
				Globals.instance.ec.eventOccured("AvailableColoursIncreased", null);
			} else if (Globals.instance.progressController.totalMoves == 200) {
				increaseBoardSize();
			} else if (Globals.instance.progressController.totalMoves == 500) {
				Globals.instance.colourController.incrementAvailableColours();
				Globals.instance.ec.eventOccured("AvailableColoursIncreased", null);
			} else if (Globals.instance.progressController.totalMoves == 600) {
				increaseBoardSize();
			} else if (Globals.instance.progressController.totalMoves == 1200) {
				Globals.instance.colourController.incrementAvailableColours();
				Globals.instance.ec.eventOccured("AvailableColoursIncreased", null);
			} else if (Globals.instance.progressController.totalMoves == 1300) {
				increaseBoardSize();
			} else if (Globals.instance.progressController.totalMoves == 1500) {
				increaseBoardSize();
			} else if (Globals.instance.progressController.totalMoves == 2500) {
				increaseBoardSize();
			}
		}

		if (Globals.instance.currentGameMode == "Eradicate") {
			// A colour counts as eradicated when its bucket holds a single cube that has combined
			// before. That colour leaves the available set and a new colour replaces it.
			foreach (Color key in cubesByColour.Keys) {
				if (cubesByColour[key].Count == 1 && cubesByColour[key][0].everCombined() && Globals.instance.colourController.availableColours.Contains(key)) {
					Globals.instance.colourController.availableColours.Remove(key);
					Globals.instance.colourController.incrementAvailableColours();
					Globals.instance.ec.eventOccured("AvailableColoursIncreased", null);
					recentBoardIncrease = false;
				}
			}
			if (!recentBoardIncrease) {
				// The board grows once when the colour index reaches 6 or 12. The flag prevents
				// repeats until the next eradication clears it.
				if (Globals.instance.colourController.currentColourIndex == 6 || Globals.instance.colourController.currentColourIndex == 12) {
					increaseBoardSize();
					recentBoardIncrease = true;
				}
			}
		}

		firstCombinePass = false;
	}

	private void increaseBoardSize() {
		// No cells need creating: the grid array already spans maxWidth by maxHeight, so the new
		// row and column are simply empty. isOnGrid and the spawn checks widen with these values.
		width ++;
		height ++;
		updateFloorTexture ();
		Globals.instance.ec.eventOccured ("GridSizeIncreased", width);
	}

	// Check if a position on 2D grid is a valid location
	private bool isOnGrid(Vector2 pos) {
		// Bounds use the active size, not the array capacity, so cells beyond width and height
		// stay unreachable.
		return pos.x >= 0 && pos.x < width && pos.y >= 0 && pos.y < height;
	}
	
	private void updateUI() {
		GameObject.Find ("PlayCanvas").GetComponent<PlayCanvasBehaviour> ().updateScore ();
	}

	public void updateFloorTexture () {
		// The floor is scaled and centred to cover width by height units, and its texture repeats
		// once per cell.
		GameObject.Find ("Floor").transform.localScale = new Vector3 (width, height, height);
		GameObject.Find ("Floor").transform.position = new Vector3 (width/2.0f, 0.0f, height/2.0f);
		
		GameObject.Find ("Floor").GetComponent<Renderer>().material.mainTextureScale = new Vector2 (width, height);

		//Destroy all edge decorations
		foreach (GameObject item in edgeDecorations) {
			Destroy(item);
		}
		edgeDecorations.Clear ();

		//Create bottom left corner
		GameObject cornerBL = (GameObject)Instantiate (Resources.Load<GameObject> ("Decoration/DecoBL"));
		cornerBL.transform.position += new Vector3 (0.5f-0.03125f,0,0.5f-0.03125f);
		edgeDecorations.Add (cornerBL);

		//Create top left corner
		GameObject cornerTL = (GameObject)Instantiate (Resources.Load<GameObject> ("Decoration/DecoTL"));
		cornerTL.transform.position += new Vector3 (0.5f-0.03125f,0,height-1+0.5f+0.03125f);
		edgeDecorations.Add (cornerTL);

		//Create bottom right corner
		GameObject cornerBR = (GameObject)Instantiate (Resources.Load<GameObject> ("Decoration/DecoBR"));
		cornerBR.transform.position += new Vector3 (width-1+0.5f+0.03125f,0,0.5f-0.03125f);
		edgeDecorations.Add (cornerBR);

		//Create top right corner
		GameObject cornerTR = (GameObject)Instantiate (Resources.Load<GameObject> ("Decoration/DecoTR"));
		cornerTR.transform.position += new Vector3 (width-1+0.5f+0.03125f,0,height-1+0.5f+0.03125f);
		edgeDecorations.Add (cornerTR);

		//Create horizontal edges
		for (int i = 1; i < width-1; i++) {
			GameObject bBot = (GameObject)Instantiate (Resources.Load<GameObject> ("Decoration/DecoT"));
			bBot.transform.position += new Vector3 (i+0.5f,0,0.5f-0.03125f);
			edgeDecorations.Add (bBot);

			GameObject bTop = (GameObject)Instantiate (Resources.Load<GameObject> ("Decoration/DecoT"));
			bTop.transform.position += new Vector3 (i+0.5f,0,height-1+0.5f+0.03125f);
			edgeDecorations.Add (bTop);
		}
		//Create vertical edges
		for (int i = 1; i < height-1; i++) {
			GameObject bLeft = (GameObject)Instantiate (Resources.Load<GameObject> ("Decoration/DecoL"));
			bLeft.transform.position += new Vector3 (0.5f-0.03125f,0,i+0.5f);
			edgeDecorations.Add (bLeft);
			
			GameObject bRight = (GameObject)Instantiate (Resources.Load<GameObject> ("Decoration/DecoL"));
			bRight.transform.position += new Vector3 (width-1+0.5f+0.03125f,0,i+0.5f);
			edgeDecorations.Add (bRight);
		}

		// Both cameras are re-centred above the board, and the zoom is adjusted for the new
		// height.
		GameObject.Find ("MainCameraTop").transform.position = new Vector3(width/2.0f, 10.0f, height/2.0f);
		Globals.instance.cameraController.setPosition (new Vector3(width/2.0f, 10.0f, height/2.0f));
		Globals.instance.cameraController.setZoomForHeight (height);
	}

	public void checkGameOver () {
		// The game ends as soon as the cube count reaches the active area, even if a move or merge
		// could still free a cell.
		if (totalCubeCount >= width*height) {
			Globals.instance.ec.eventOccured("GameStateChanged", "GameOver");
		}
	}

	public void handleGameStateChanged (object o) {
		string str = (string)o;
		// Only the "Play" state clears the pause. Other states leave gamePaused as it is.
		if (str == "Play") {
			gamePaused = false;
		}
	}
	public void handleInitGrid (object o) {
		initGrid ();
	}

	public void handleGamePaused (object o) {
		// gamePaused only halts the Tempo timer in Update. Key handling does not check it.
		gamePaused = true;
	}

	public void handleGameUnpaused (object o) {
		gamePaused = false;
	}

}
