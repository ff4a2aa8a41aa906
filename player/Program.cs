// The console player: it plays the engine's part for the game. It loads the scene, runs frames,
// feeds typed commands to the stand-in's Input and, for `show`, prints the screen (a plain
// stand-in for the renderer). See README for the commands.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	public static void Main(string[] args)
	{
		if (args.Length > 0) {
			UnityEngine.Random.InitState(int.Parse(args[0]));
		}
		loadScene(null);
		string line;
		while (!Engine.quit && (line = Console.ReadLine()) != null) {
			run(line);
		}
		Engine.stop();
	}

	/// <summary>The scene's own objects, in the order the scripts expect to find them; the
	/// Globals script's Awake starts the game.</summary>
	public static void loadScene(string dataPath)
	{
		Engine.reset(dataPath);
		new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
		new GameObject("MainCameraTop");
		new GameObject("Floor").AddComponent<Renderer>();
		new GameObject("Background") { tag = "GameBackground" }.AddComponent<Renderer>();
		new GameObject("Globals").AddComponent<Globals>();
	}

	/// <summary>One typed command: a frame of input, then a third of a second of frames.</summary>
	public static void run(string line)
	{
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		int frames = 10;
		switch (words.FirstOrDefault()) {
			case "click":
				Button button = words.Length > 1 ? GameObject.Find(words[1])?.GetComponents<Button>().FirstOrDefault() : null;
				if (button == null) {
					Console.WriteLine("no button " + words.ElementAtOrDefault(1) + " on the screen");
					return;
				}
				try {
					button.onClick.Invoke();
				} catch (Exception e) {
					Debug.Log(e);
				}
				break;
			case "tap":
				Input.pointer = new Vector2(int.Parse(words[1]), int.Parse(words[2]));
				Input.mouseDown = true;
				break;
			case "key":
				Input.keysDown.Add(Enum.Parse<KeyCode>(words[1]));
				break;
			case "swipe":
				Vector2 direction = words[1] == "left" ? new Vector2(-1, 0) : words[1] == "right" ? new Vector2(1, 0) : words[1] == "up" ? new Vector2(0, 1) : new Vector2(0, -1);
				// The finger starts below the board, so no cube is under it.
				Input.pointer = null;
				Vector2 start = new Vector2(540, 300);
				Input.touches = new[] { new Touch { phase = TouchPhase.Began, position = start } };
				Engine.runFrame();
				Input.touches = new[] { new Touch { phase = TouchPhase.Ended, position = start + new Vector2(direction.x * 300, direction.y * 300) } };
				break;
			case "wait":
				frames = (int)Math.Round(double.Parse(words[1], CultureInfo.InvariantCulture) * 30) - 1;
				break;
			case "show":
				Console.Write(screen());
				return;
			default:
				Console.WriteLine("commands: click NAME, tap X Y, key NAME, swipe left|right|up|down, wait SECONDS, show");
				return;
		}
		Engine.runFrame();
		for (int i = 0; i < frames && !Engine.quit; i++) {
			Engine.runFrame();
		}
	}

	/// <summary>The active canvases with their texts, sprites and buttons, the background colour,
	/// and the board seen from the top camera, top row first.</summary>
	public static string screen()
	{
		string text = "";
		foreach (GameObject canvas in Engine.scene.Where(o => o.transform.parent == null && o.activeInHierarchy && o.name.EndsWith("Canvas"))) {
			text += canvas.name + "\n" + describe(canvas.transform, canvas.name);
		}
		text += "Background " + hex(GameObject.FindGameObjectWithTag("GameBackground").GetComponent<Renderer>().material.color) + "\n";
		GridController grid = Globals.instance.gridController;
		for (int y = grid.height - 1; y >= 0; y--) {
			for (int x = 0; x < grid.width; x++) {
				Cube cube = Engine.scene.Select(o => o.GetComponents<Cube>().FirstOrDefault())
					.FirstOrDefault(c => c != null && Mathf.Floor(c.transform.position.x) == x && Mathf.Floor(c.transform.position.z) == y);
				Transform avatar = cube?.transform.Find("Avatar");
				text += (cube == null ? "." : hex(avatar.GetComponent<Renderer>().material.color) + " " + avatar.Find("StackIndicator").GetComponent<TextMesh>().text
					+ (avatar.Find("SelectedIndicator").gameObject.activeSelf ? "*" : "")).PadRight(13);
			}
			text = text.TrimEnd() + "\n";
		}
		return text;
	}

	static string describe(Transform parent, string path)
	{
		string text = "";
		for (int i = 0; i < parent.childCount; i++) {
			GameObject child = parent.GetChild(i).gameObject;
			if (!child.activeSelf) {
				continue;
			}
			string name = path + "/" + child.name;
			foreach (Text label in child.GetComponents<Text>()) {
				text += name + ": " + label.text + (label.color == Text.defaultColor ? "" : " " + hex(label.color)) + "\n";
			}
			foreach (Image image in child.GetComponents<Image>().Where(image => image.sprite != null)) {
				text += name + ": sprite " + image.sprite.name + "\n";
			}
			if (child.GetComponents<Button>().Length > 0) {
				text += name + ": button\n";
			}
			text += describe(child.transform, name);
		}
		return text;
	}

	static string hex(Color c)
	{
		return "#" + string.Concat(new[] { c.r, c.g, c.b }.Select(v => ((int)Math.Round(Math.Clamp(v, 0, 1) * 255)).ToString("X2")));
	}
}
