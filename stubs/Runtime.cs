// Stand-in for the game engine's (UnityEngine) static services: time, input, saved settings, level
// loading, the log, random numbers, layers, sphere overlap, web requests and the small types the
// scripts name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get { return (float) Engine.time; } }
		public static float deltaTime;
		public static float timeScale = 1;
	}

	public enum KeyCode { None, B, Escape, LeftShift, RightShift }

	public static class Input
	{
		internal static HashSet<KeyCode> pressed = new HashSet<KeyCode>(), keys = new HashSet<KeyCode>();

		// The host's call: the key goes down on the next frame and up after it.
		public static void Press (KeyCode key) { pressed.Add(key); }
		public static bool GetKey (KeyCode key) { return keys.Contains(key); }
		public static bool GetKeyDown (KeyCode key) { return keys.Contains(key); }
		// A touch game: there are no axes to read or reset.
		public static float GetAxisRaw (string axisName) { return 0; }
		public static void ResetInputAxes () { }
	}

	// In memory.
	public static class PlayerPrefs
	{
		static Dictionary<string, object> prefs = new Dictionary<string, object>();

		public static int GetInt (string key, int defaultValue = 0) { object v; return prefs.TryGetValue(key, out v) && v is int ? (int) v : defaultValue; }
		public static string GetString (string key, string defaultValue = "") { object v; return prefs.TryGetValue(key, out v) && v is string ? (string) v : defaultValue; }
		public static void SetInt (string key, int value) { prefs[key] = value; }
		public static void SetString (string key, string value) { prefs[key] = value; }
		public static void DeleteAll () { prefs.Clear(); }
	}

	// Scenes are not rebuilt: loading one logs it and sets loadedLevelName.
	public static class Application
	{
		public static string loadedLevelName = string.Empty;
		public static void LoadLevel (string name) { Debug.Log("LoadLevel " + name); loadedLevelName = name; }
	}

	public static class Debug
	{
		public static void Log (object message) { Console.WriteLine(message); }
		public static void LogError (object message) { Console.WriteLine("Error: " + message); }
		public static void LogException (Exception exception) { Console.WriteLine("Exception: " + exception); }
	}

	public static class Random
	{
		static System.Random random = new System.Random();
		public static int Range (int min, int max) { return random.Next(min, max); }
	}

	public static class AudioListener
	{
		public static float volume = 1;
	}

	public static class LayerMask
	{
		public static int NameToLayer (string layerName)
		{
			switch (layerName)
			{
				case "Default": return 0;
				case "Enemy": return 8;
				case "StoreGUI": return 9;
				default: return -1;
			}
		}
	}

	public static class Physics
	{
		// Colliders of active objects whose position lies within the radius.
		public static Collider[] OverlapSphere (Vector3 position, float radius)
		{
			List<Collider> hits = new List<Collider>();
			foreach (GameObject go in Engine.objects)
				if (go.activeInHierarchy && go.collider && Vector3.Distance(go.transform.position, position) <= radius) hits.Add(go.collider);
			return hits.ToArray();
		}
	}

	// A real GET of an http or file URL, made when the request is; a coroutine that yields it goes
	// on at the next frame.
	public class WWW
	{
		static HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		public string text = string.Empty;
		public string error;

		public WWW (string url)
		{
			try
			{
				Uri uri = new Uri(url);
				text = uri.IsFile ? File.ReadAllText(uri.LocalPath) : client.GetStringAsync(uri).Result;
			}
			catch (Exception e) { error = e.GetBaseException().Message; }
		}
	}

	public class RequireComponent : Attribute
	{
		public RequireComponent (Type requiredComponent) { }
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum WrapMode { Default, Once, Loop }

	[Flags]
	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	public class Collision
	{
		public Collider collider;
	}

	public class ControllerColliderHit
	{
		public Collider collider;
		public Vector3 moveDirection;
		public GameObject gameObject { get { return collider.gameObject; } }
	}
}
