/*
 * Each grid cube is shown with its colour and a stack count, and can be selected by a mouse click
 * or tap. init places it and registers for "MouseClicked". updatePosition sets a new target, and
 * Update eases the object toward it. Selection changes are reported to the grid controller. Stack
 * growth refreshes the label, and scheduleIncorporation destroys the cube after a short delay. The
 * starting stack per colour comes from a table shared by all cubes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Cube : MonoBehaviour
{

	bool selectable;
	public bool selected;
	bool needRefresh;

	public Color myColour;
	public Vector2 position; // logic position
    int stack;
	/// <summary>
	/// Built once by the first cube's Awake and shared by every Cube afterwards; maps a colour to
	/// its starting stack.
	/// </summary>
	static Dictionary<Color,int> initStack = null;

	GameObject selectedIndicator;
	GameObject avatar;
	/// <summary>
	/// Target world position; Update moves the transform toward it, so
	/// gameObject.transform.position can lag behind.
	/// </summary>
	Vector3 avatarPos;// visible position

	void Awake() {
		if(initStack == null) {
			initStack = new Dictionary<Color, int>();
			initStack[Globals.instance.colourController.red] = 1;
			initStack[Globals.instance.colourController.yellow] = 1;
			initStack[Globals.instance.colourController.blue] = 2;
			initStack[Globals.instance.colourController.green] = 3;
			initStack[Globals.instance.colourController.orange] = 3;
			initStack[Globals.instance.colourController.violet] = 4;
		}
	}

    public void init(Vector2 logicPos, Color c)
	{
		// Must run before the other lines here, since the renderer, indicator and label are all
		// children of "Avatar".
		avatar = gameObject.transform.Find("Avatar").gameObject;
		// Logic cell (x, y) maps to the cell centre on the ground plane, e.g. (2, 3) gives (2.5,
		// 0.5, 3.5); the transform snaps there at once so the first Update has nothing to ease.
		gameObject.transform.position = new Vector3(logicPos.x + 0.5f, 0.5f, logicPos.y + 0.5f);
		avatarPos = new Vector3(logicPos.x + 0.5f, 0.5f, logicPos.y + 0.5f);
		avatar.GetComponent<Renderer>().material.color = c;
		selectedIndicator = avatar.transform.Find("SelectedIndicator").gameObject;
		selectedIndicator.SetActive(false);

		myColour = c;
        stack = getInitStack(myColour);

		adjustFontSize();

		// Paired with the deregistration in OnDestroy, so a destroyed cube stops receiving clicks.
		Globals.instance.ec.registerDelegate("MouseClicked", handleMouseClicked);

		position = logicPos;

		avatar.transform.Find("StackIndicator").GetComponent<TextMesh>().text = "" + stack;
		needRefresh = true;
	}

	public void OnDestroy()
	{
		Globals.instance.ec.deregisterDelegate("MouseClicked", handleMouseClicked);
	}

    public void updatePosition(Vector2 logicPos)
	{
		avatarPos = new Vector3(logicPos.x + 0.5f, 0.5f, logicPos.y + 0.5f);
		position = logicPos;
	}

	public void updateColour()
	{
		selected = false;
		selectedIndicator.SetActive(false);
		if (selected) {
			avatar.GetComponent<Renderer>().material.color = myColour + new Color(0.3f, 0.3f, 0.3f);
		}
		else {
			avatar.GetComponent<Renderer>().material.color = myColour;
		}
	}

	// Update is called once per frame
	void Update()
	{
		// Covers half the remaining distance each frame, e.g. 1 unit away becomes 0.5, then 0.25,
		// so moves settle over several frames.
		gameObject.transform.position = Vector3.Lerp(gameObject.transform.position, avatarPos, 0.5f);
		if (needRefresh) {
			needRefresh = false;
			// "" + stack + 1 concatenates strings (a stack of 3 gives "31"); the next line
			// overwrites it with the plain count in the same frame.
			avatar.transform.Find("StackIndicator").GetComponent<TextMesh>().text = "" + stack + 1;
			avatar.transform.Find("StackIndicator").GetComponent<TextMesh>().text = "" + stack;
		}
	}

	void OnMouseEnter()
	{
		selectable = true;
	}

	void OnMouseExit()
	{
		selectable = false;
	}

	/// <summary>
	/// With notify false, only the flag and indicator change and the grid controller is not told.
	/// </summary>
	public void toggleSelect(bool notify=true)
	{
		if (selected) {
			selected = false;
		    selectedIndicator.SetActive(false);
			if (notify) {
				Globals.instance.gridController.notifyDeselect(this);
			}
		}
		else {
			selectedIndicator.SetActive(true);
			selected = true;
			if (notify) {
				Globals.instance.gridController.notifySelect(this);
			}
		}
	}

	/// <summary>
	/// Acts only while the pointer is over this cube (see OnMouseEnter/OnMouseExit), never for gray
	/// cubes. It also skips any cube whose colour matches the first selected cube, which includes
	/// that cube itself.
	/// </summary>
	public void handleMouseClicked(object o)
	{
		if (selectable && myColour != Globals.instance.colourController.gray) {
			if (Globals.instance.gridController.selectedCubes.Count == 0 || Globals.instance.gridController.selectedCubes[0].myColour != myColour) {
				toggleSelect();
			}
		}
	}

	public int getStack()
    {
		return stack;
	}

	public void incrementStack(int amount)
    {
		stack += amount;
		avatar.transform.Find("StackIndicator").GetComponent<TextMesh>().text = "" + stack;
		adjustFontSize();
	}

	/// <summary>
	/// Checks run in order and later ones override, e.g. 150000 passes the first three and ends at
	/// 60. Stacks of 999 or less leave the size unchanged.
	/// </summary>
	public void adjustFontSize() {
		if (stack > 999) {
			avatar.transform.Find("StackIndicator").GetComponent<TextMesh>().fontSize = 90;
		}
		if (stack > 9999) {
			avatar.transform.Find("StackIndicator").GetComponent<TextMesh>().fontSize = 75;
		}
		if (stack > 99999) {
			avatar.transform.Find("StackIndicator").GetComponent<TextMesh>().fontSize = 60;
		}
		if (stack > 999999) {
			avatar.transform.Find("StackIndicator").GetComponent<TextMesh>().fontSize = 50;
		}
	}

    public void animate(string trigger) {
		avatar.GetComponent<Animator>().SetTrigger(trigger);
	}

    /// <summary>
    /// Starts timedDestroy by name, so the cube stays visible for 0.2 s before removal.
    /// </summary>
    public void scheduleIncorporation() {
		StartCoroutine("timedDestroy");
    }

	IEnumerator timedDestroy() {
		yield return new WaitForSeconds(0.2f);
		Destroy(gameObject);
		yield return null;
	}

	private int getInitStack(Color c) {
		if (Globals.instance.currentGameMode == "Eradicate") {
			// Two colours share each starting value by list index, e.g. indices 0 and 1 give 1, 4
			// gives 3. A colour absent from the list gives -1 / 2 = 0 in integer division, so 1.
			return Globals.instance.colourController.allColours.IndexOf(c) / 2 + 1;
		}
		if (initStack.ContainsKey(c)) {
			return initStack[c];
		}
		return 1;
	}

	/// <summary>
	/// True once the stack differs from the colour's starting value, i.e. after any incrementStack
	/// with a non-zero amount.
	/// </summary>
	public bool everCombined() {
		return getInitStack(myColour) != stack;
	}

}
