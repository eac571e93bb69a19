using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A test builds its level with the host's scene and plays it with the host's command lines; what
// the console shows (labels, sounds, plug-ins) is kept in Log.
public abstract class Play
{
	protected readonly StringWriter Log = new StringWriter();

	protected Play ()
	{
		PlayerPrefs.DeleteAll();
		AudioListener.volume = 1;
		Console.SetOut(Log);
	}

	protected static void Run (params string[] lines)
	{
		foreach (string line in lines) Scene.Run(line);
	}

	protected static GameObject Find (string name) { return GameObject.Find(name); }
	protected static T Get<T> (string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }
	protected static string Text (string label) { return Get<UILabel>(label).text; }
	protected static ThirdPersonController Player { get { return Get<ThirdPersonController>("Player"); } }
	protected static Vector3 At (string name) { return Find(name).transform.position; }
}
