// Stand-in for the Unity engine's parts that the game's scripts use: rendering, text, sound,
// camera, textures and the UI. Nothing is drawn or played; the console player prints what they hold.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class Material
	{
		public Color color = new Color(1, 1, 1);
		public Vector2 mainTextureScale = new Vector2(1, 1);
	}

	public class Renderer : Component
	{
		public Material material = new Material();
	}

	public class TextMesh : Component
	{
		public string text = "";
		public int fontSize;
	}

	public class Animator : Behaviour
	{
		public void SetTrigger(string name)
		{
		}
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public bool loop;
		public bool playOnAwake;
		public AudioClip clip;

		public bool isPlaying { get { return false; } }
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5;
	}

	/// <summary>No art is here: a sprite is a blank placeholder with a name.</summary>
	public class Sprite : Object
	{
		public Sprite(string name)
		{
			this.name = name;
		}
	}

	public enum TextureFormat { RGB24 }

	/// <summary>The renderer is not rebuilt, so the texture stays blank; its PNG is real.</summary>
	public class Texture2D : Object
	{
		readonly int width;
		readonly int height;

		public Texture2D(int width, int height, TextureFormat format, bool mipChain)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>Nothing is rendered, so nothing is read; a rect that reaches past the screen or
		/// the texture is reported, as the engine does.</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			if (source.x < 0 || source.y < 0 || source.x + source.width > Screen.width || source.y + source.height > Screen.height
				|| destX + source.width > width || destY + source.height > height) {
				Debug.Log("ReadPixels: reading pixels out of bounds");
			}
		}

		public void Apply()
		{
		}

		public byte[] EncodeToPNG()
		{
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			chunk(png, "IHDR", bigEndian(width).Concat(bigEndian(height)).Concat(new byte[] { 8, 2, 0, 0, 0 }).ToArray());
			MemoryStream pixels = new MemoryStream();
			using (ZLibStream zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true)) {
				byte[] row = new byte[1 + width * 3];
				for (int y = 0; y < height; y++) {
					zlib.Write(row);
				}
			}
			chunk(png, "IDAT", pixels.ToArray());
			chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static byte[] bigEndian(int value)
		{
			return new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
		}

		static void chunk(Stream png, string type, byte[] data)
		{
			byte[] body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
			uint crc = 0xFFFFFFFF;
			foreach (byte b in body) {
				crc ^= b;
				for (int k = 0; k < 8; k++) {
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
				}
			}
			png.Write(bigEndian(data.Length));
			png.Write(body);
			png.Write(bigEndian((int)~crc));
		}
	}
}

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public static readonly Color defaultColor = new Color(0.196f, 0.196f, 0.196f);
		public string text = "";
		public Color color = defaultColor;
	}

	public class Image : Behaviour
	{
		public Color color = new Color(1, 1, 1);
		public Sprite sprite;
	}

	public class InputField : Behaviour
	{
		public string text = "";
	}

	public class Button : Behaviour
	{
		public class ButtonClickedEvent
		{
			readonly List<Action> listeners = new List<Action>();

			public void AddListener(Action call)
			{
				listeners.Add(call);
			}

			public void Invoke()
			{
				listeners.ToList().ForEach(call => call());
			}
		}

		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}
}

namespace UnityEngine.SceneManagement
{
	/// <summary>Scripts import the namespace; none of them loads a scene.</summary>
	public static class SceneManager
	{
	}
}
