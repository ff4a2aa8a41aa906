/*
 * Turns keyboard, mouse and touch input into events on the shared event channel. Escape is always
 * sent as "KeyPressed" "Back"; the other inputs are read only while the game state is "Play".
 * Arrow keys and touch swipes become "KeyPressed" arrow names, and clicks, taps and touch starts
 * become "MouseClicked". processSwipe tracks one touch from start to end. Entering "Play" clears
 * the gesture flag through handleGameStateChanged.
 */
using UnityEngine;

public class InputController : MonoBehaviour
{

	Vector2 touchStart;
	Vector2 touchEnd;
	bool reportedSwipe;
	/// <summary>
	/// In screen pixels; a touch that moves less than this counts as a tap.
	/// </summary>
	float minSwipeDistance = 10f;
	/// <summary>
	/// Set only when a touch begins during play; an end without it, such as a touch started before
	/// the state became "Play", is ignored.
	/// </summary>
	bool properSwipeBegin;
	enum SwipeDirection {Up, Down, Left, Right, Tap, None};

	// Use this for initialization
	public void init()
	{
		Globals.instance.ec.registerDelegate("GameStateChanged", handleGameStateChanged);
	}

	// Update is called once per frame
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape)) {
			Globals.instance.ec.eventOccured("KeyPressed", "Back");
		}
        // Escape is checked above this return so "Back" still works from menus.
        if (Globals.instance.currentGameState != "Play") {
			return;
		}

		if (Input.GetMouseButtonDown(0)) {
			Globals.instance.ec.eventOccured("MouseClicked", null);
		}


		if (Input.GetKeyDown(KeyCode.LeftArrow)) {
			Globals.instance.ec.eventOccured("KeyPressed", "LeftArrow");
		}

		if (Input.GetKeyDown(KeyCode.RightArrow)) {
			Globals.instance.ec.eventOccured("KeyPressed", "RightArrow");
		}

		if (Input.GetKeyDown(KeyCode.UpArrow)) {
			Globals.instance.ec.eventOccured("KeyPressed", "UpArrow");
		}

		if (Input.GetKeyDown(KeyCode.DownArrow)) {
			Globals.instance.ec.eventOccured("KeyPressed", "DownArrow");
		}

		// Only the first touch is read; extra fingers are ignored.
		if (Input.touchCount > 0) {
			switch (processSwipe()) {
				case SwipeDirection.Up:
					Globals.instance.ec.eventOccured("KeyPressed", "UpArrow");
					break;
				case SwipeDirection.Down:
					Globals.instance.ec.eventOccured("KeyPressed", "DownArrow");
					break;
				case SwipeDirection.Left:
					Globals.instance.ec.eventOccured("KeyPressed", "LeftArrow");
					break;
				case SwipeDirection.Right:
					Globals.instance.ec.eventOccured("KeyPressed", "RightArrow");
					break;
				case SwipeDirection.Tap:
					Globals.instance.ec.eventOccured("MouseClicked", null);
					break;
				default:
					break;
			}
		}
	}

	private SwipeDirection processSwipe()
	{
		if (Input.touches[0].phase == TouchPhase.Began) {
			properSwipeBegin = true;
			touchStart = Input.touches[0].position;
			reportedSwipe = false;
            // Every touch start also sends "MouseClicked", separately from the tap reported when
            // the touch ends.
            Globals.instance.ec.eventOccured("MouseClicked", null);
			return SwipeDirection.None;
		}

		if (Input.touches[0].phase == TouchPhase.Ended && properSwipeBegin) {
			touchEnd = Input.touches[0].position;
			Vector2 delta = touchEnd - touchStart;
			if (!reportedSwipe && delta.magnitude > minSwipeDistance) {
				// One axis must be more than twice the other, e.g. delta (30, 10) is a Right
				// swipe. A delta such as (20, 15) matches neither test and falls through to None.
				if (Mathf.Abs(delta.x) > 2 * Mathf.Abs(delta.y)) {
                    reportedSwipe = true;
                    return Mathf.Sign(delta.x) == -1 ? SwipeDirection.Left : SwipeDirection.Right;
				}
				if (Mathf.Abs(delta.y) > 2 * Mathf.Abs(delta.x)) {
					reportedSwipe = true;
					return Mathf.Sign(delta.y) == -1 ? SwipeDirection.Down : SwipeDirection.Up;
				}
			}
            else {
                // Reached when the move is at most 10 pixels or a swipe was already reported, e.g.
                // delta (5, 5) with magnitude about 7 becomes a Tap.
                reportedSwipe = true;
                return SwipeDirection.Tap;
			}
			reportedSwipe = false;
			return SwipeDirection.None;


		}

		return SwipeDirection.None;
	}

    public void handleGameStateChanged(object o)
	{
		string s = (string) o;
		if (s == "Play") {
			// reset the gesture swipe
			properSwipeBegin = false;
		}
	}
}
