/// <summary>
/// Static random helpers built on UnityEngine.Random.value.
/// </summary>
internal class MyRand
{
	public MyRand()
	{
	}

	public static float uniform(float x, float y)
	{
		return x + UnityEngine.Random.value * (y - x);
	}

	public static float uniform()
	{
		return UnityEngine.Random.value;
	}

	public static int uniformIndex(int count)
	{
		// The Min clamps the rare value 1.0, which would otherwise give count, so results stay
		// within 0..count-1.
		return UnityEngine.Mathf.Min((int) UnityEngine.Mathf.Floor(UnityEngine.Random.value * count), count - 1);
	}

	public static int uniformInt(int x, int y)
	{
		// Results run from x to y-1 after rounding, e.g. x=0, y=5 gives 0..4.
		return (int) UnityEngine.Mathf.Round(x + UnityEngine.Random.value * (y - x - 1));
	}
}
