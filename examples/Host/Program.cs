// The host: does Unity's part for the game's scripts. It lays out each scene that gets loaded, runs frames in
// real time and prints the log; each line typed on standard input is a UI tap (a method name sent to the scene's
// objects, as a button's OnClick would call it), and "Escape" presses the back key.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;

public static class Program
{
	const float SecondsAfterInput = 5f;

	public static int Main(string[] args)
	{
		bool adTest = args.Contains("adtest");
		var taps = new ConcurrentQueue<string>();
		bool inputEnded = false;
		new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				taps.Enqueue(line.Trim());
			}
			inputEnded = true;
		}) { IsBackground = true }.Start();

		Engine.SceneLoaded += scene => LayOut(scene, adTest);
		LayOut("Boot", adTest);

		float idle = 0f;
		while (!Engine.QuitRequested && idle < SecondsAfterInput)
		{
			string tap;
			if (taps.TryPeek(out tap) && (tap.Length == 0 || Tap(tap)))
			{
				taps.TryDequeue(out tap);
			}
			Engine.RunFrame();
			Thread.Sleep((int)(Engine.FrameStep * 1000));
			idle = inputEnded && taps.IsEmpty ? idle + Engine.FrameStep : 0f;
		}
		Debug.Log(Engine.QuitRequested ? "Host: the program quit" : "Host: input ended");
		return 0;
	}

	/// <summary>
	/// Lays out a scene as the editor would hold it: a main camera and the scene's flow objects.
	/// </summary>
	static void LayOut(string scene, bool adTest)
	{
		Debug.Log("Host: laying out scene " + scene);
		new GameObject("Main Camera").AddComponent<Camera>();
		switch (scene)
		{
			case "Boot":
				new GameObject("LoadingFlow").AddComponent<LoadingFlow>();
				break;
			case "Game":
				if (adTest)
				{
					new GameObject("AdTestHook").AddComponent<AdTestHook>();
				}
				break;
			case "AdTester":
				new GameObject("AdTester").AddComponent<AdTester>();
				break;
		}
	}

	/// <summary>
	/// Sends the tap to every object with a behaviour that has the method; a tap that no object takes yet waits
	/// for the next frame (its scene may still be loading).
	/// </summary>
	static bool Tap(string tap)
	{
		if (tap == "Escape")
		{
			Engine.PressKey(KeyCode.Escape);
			return true;
		}
		var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		var receivers = Engine.AllGameObjects().Where(go => go.GetComponents<MonoBehaviour>().Any(mb => mb.GetType().GetMethod(tap, flags, null, Type.EmptyTypes, null) != null)).ToList();
		foreach (var go in receivers)
		{
			go.SendMessage(tap);
		}
		return receivers.Count > 0;
	}
}
