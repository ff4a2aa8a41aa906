using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The cube colours: the palette in unlock order and the colours brought into this game.
/// </summary>
public class ColourController : MonoBehaviour
{
	public Color red = new Color(0.9f, 0.2f, 0.2f);
	public Color yellow = new Color(0.95f, 0.8f, 0.1f);
	public Color blue = new Color(0.2f, 0.4f, 0.9f);
	public Color green = new Color(0.2f, 0.75f, 0.3f);
	public Color orange = new Color(0.95f, 0.55f, 0.1f);
	public Color violet = new Color(0.6f, 0.3f, 0.8f);
	public Color gray = new Color(0.5f, 0.5f, 0.5f);

	public List<Color> allColours = new List<Color>();
	public List<Color> availableColours = new List<Color>();
	public int currentColourIndex;

	public void init()
	{
		allColours.AddRange(new Color[] {red, yellow, blue, green, violet, orange});
		// 28 more, each its own pair of red and green levels
		for (int i = 0; i < 28; i ++) {
			allColours.Add(new Color((i % 4 + 1) / 5.0f, (i / 4 + 1) / 8.0f, 0.55f));
		}
		Globals.instance.ec.registerDelegate("InitGrid", handleInitGrid);
	}

	public void handleInitGrid(object o)
	{
		availableColours = allColours.GetRange(0, 2);
		currentColourIndex = 2;
	}

	public Color getRandomColor()
	{
		return availableColours[MyRand.uniformIndex(availableColours.Count)];
	}

	/// <summary>
	/// Any available colour but c, unless c is the only one left.
	/// </summary>
	public Color getRandomColor(Color c)
	{
		List<Color> others = availableColours.FindAll(colour => colour != c);
		if (others.Count == 0) {
			return getRandomColor();
		}
		return others[MyRand.uniformIndex(others.Count)];
	}

	public List<Color> getAvailableColours()
	{
		return availableColours;
	}

	public void incrementAvailableColours()
	{
		if (currentColourIndex < allColours.Count) {
			availableColours.Add(allColours[currentColourIndex]);
			currentColourIndex ++;
		}
	}

	public Color getCombination(Color a, Color b)
	{
		if ((a == red && b == yellow) || (a == yellow && b == red)) {
			return orange;
		}
		if ((a == yellow && b == blue) || (a == blue && b == yellow)) {
			return green;
		}
		if ((a == red && b == blue) || (a == blue && b == red)) {
			return violet;
		}
		return gray;
	}
}
