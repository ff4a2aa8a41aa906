// Stand-in for the phone behind Unity's Android bridge. It models only what the game's share
// button calls: an Intent built with setAction, putExtra and setType, Uri.parse, and the current
// activity, whose startActivity prints the intent it was given.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		readonly string className;
		readonly List<string> calls = new List<string>();
		string text;

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
		}

		public T Call<T>(string methodName, params object[] args)
		{
			calls.Add(methodName + " " + string.Join(" ", args));
			return (T)(object)this;
		}

		public void Call(string methodName, params object[] args)
		{
			Console.WriteLine(methodName + " " + string.Join(" ", args));
		}

		/// <summary>Intent's ACTION_X and EXTRA_X constants, and UnityPlayer.currentActivity.</summary>
		public T GetStatic<T>(string fieldName)
		{
			if (fieldName == "currentActivity") {
				return (T)(object)new AndroidJavaObject("android.app.Activity");
			}
			string[] parts = fieldName.Split('_', 2);
			return (T)(object)("android.intent." + parts[0].ToLowerInvariant() + "." + parts[1]);
		}

		/// <summary>Uri.parse.</summary>
		public T CallStatic<T>(string methodName, params object[] args)
		{
			return (T)(object)new AndroidJavaObject(className) { text = (string)args[0] };
		}

		public override string ToString()
		{
			return text ?? className + " {\n  " + string.Join("\n  ", calls) + "\n}";
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
