// Stand-in for the Unity engine's input: what the console player feeds it is seen for one frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { LeftArrow, RightArrow, UpArrow, DownArrow, Escape }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public TouchPhase phase;
		public Vector2 position;
	}

	public static class Input
	{
		public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		public static bool mouseDown;
		public static Touch[] touches = new Touch[0];
		/// <summary>The board cell (column, row) under the pointer, if any.</summary>
		public static Vector2? pointer;

		public static int touchCount { get { return touches.Length; } }

		public static bool GetKeyDown(KeyCode key)
		{
			return keysDown.Contains(key);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && mouseDown;
		}

		internal static void clear()
		{
			keysDown.Clear();
			mouseDown = false;
			touches = new Touch[0];
		}
	}
}
