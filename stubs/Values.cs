// Stand-in for the Unity engine's value types and static services (vectors, colours, maths,
// random numbers, the log, time and the screen), as far as the game's scripts call them.
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }

		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }

		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }

		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }

		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			t = Math.Clamp(t, 0f, 1f);
			return a + (b - a) * t;
		}
	}

	public struct Color : IEquatable<Color>
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a = 1f)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color operator +(Color x, Color y) { return new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a); }

		/// <summary>
		/// Compares the four floats exactly through Equals; Unity's Color == goes through Vector4
		/// equality, which counts very close colours as equal.
		/// </summary>
		public static bool operator ==(Color x, Color y) { return x.Equals(y); }

		public static bool operator !=(Color x, Color y) { return !x.Equals(y); }

		public bool Equals(Color other) { return r == other.r && g == other.g && b == other.b && a == other.a; }

		public override bool Equals(object other) { return other is Color c && Equals(c); }

		public override int GetHashCode() { return HashCode.Combine(r, g, b, a); }
	}

	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	public static class Mathf
	{
		public static int Min(int a, int b) { return Math.Min(a, b); }

		public static float Max(float a, float b) { return Math.Max(a, b); }

		public static float Floor(float f) { return (float)Math.Floor(f); }

		public static float Round(float f) { return (float)Math.Round(f); }

		public static float Abs(float f) { return Math.Abs(f); }

		public static float Sign(float f) { return f >= 0f ? 1f : -1f; }

		public static float Log10(float f) { return (float)Math.Log10(f); }
	}

	public static class Random
	{
		/// <summary>
		/// NextDouble stays below 1, so value here never reaches 1, whereas Unity's Random.value
		/// can return 1.
		/// </summary>
		static System.Random generator = new System.Random();

		/// <summary>From 0 to 1, both included.</summary>
		public static float value { get { return (float)generator.NextDouble(); } }

		public static void InitState(int seed)
		{
			generator = new System.Random(seed);
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}

	public static class Time
	{
		/// <summary>A fixed step: the player runs 30 frames a second.</summary>
		public static float deltaTime { get { return 1f / 30f; } }

		public static float time { get { return (float)Engine.time; } }
	}

	/// <summary>A portrait phone screen.</summary>
	public static class Screen
	{
		public static int width { get { return 1080; } }

		public static int height { get { return 1920; } }
	}
}
