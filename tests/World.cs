using System.Collections.Generic;
using System.Linq;
using JALVETRO;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A fresh world for each test, the log of what the game logged, played and loaded, and the input
// a player gives.
static class World
{
	public static readonly string[] BuildScenes =
	{
		"EmptyScene", "LaunchPage", "HomeScene", "StoryScene", "ChooseScene", "SpringRollScene",
		"DimSumScene", "DumplingScene", "NoodleScene", "CookieScene", "TransitionScene", "LoadingPage"
	};

	public static readonly List<string> Log = new List<string>();

	static World()
	{
		Headless.onLog += message => Log.Add(message);
	}

	public static void Fresh()
	{
		Headless.Reset(BuildScenes);
		Headless.AddTag("Canvas");
		Headless.AddTag("Dialog");
		Log.Clear();
		Messenger.Cleanup();
		PluginManager.netAvailable = false;
		InputUtil.isOnUI = false;
		UnlockManager.instance.Init();
	}

	public static bool Logged(string text) { return Log.Any(l => l.Contains(text)); }
	public static int Count(string text) { return Log.Count(l => l.Contains(text)); }

	public static void Run(float seconds) { Headless.Run(seconds); }

	public static string ActiveScene { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; } }

	// Loads a scene as the player does and runs the frame in which it arrives.
	public static void Load(string scene)
	{
		UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
		Headless.Frame();
	}

	public static Vector2 Screen(Vector3 world) { return Camera.main.WorldToScreenPoint(world); }

	// A tap on a world position: pointer down for a frame, then up.
	public static void Tap(Vector3 world)
	{
		Headless.SetPointer(Screen(world), true);
		Headless.Frame();
		Headless.SetPointer(Screen(world), false);
		Headless.Frame();
	}

	// A drag with the pointer held, from one world position to another in a few frames.
	public static void Drag(Vector3 from, Vector3 to, int steps = 10)
	{
		Headless.SetPointer(Screen(from), true);
		Headless.Frame();
		for (int i = 1; i <= steps; i++)
		{
			Headless.SetPointer(Screen(Vector3.Lerp(from, to, (float)i / steps)), true);
			Headless.Frame();
		}
		Headless.SetPointer(Screen(to), false);
		Headless.Frame();
	}

	// A UI drag as the EventSystem hands it to the item: pointer down on the item, the drag begun at
	// the first move, a move a frame along the path (ten to each point), then pointer up and end drag.
	public static void DragUI(GameObject item, params Vector3[] path)
	{
		Vector3 from = item.transform.position;
		var data = new PointerEventData(null) { position = Screen(from), pressPosition = Screen(from) };
		ExecuteEvents.Execute(item, data, ExecuteEvents.pointerDownHandler);
		Headless.Frame();
		foreach (Vector3 to in path)
		{
			for (int i = 1; i <= 10; i++)
			{
				Vector2 before = data.position;
				data.position = Screen(Vector3.Lerp(from, to, i / 10f));
				data.delta = data.position - before;
				if (!data.dragging)
				{
					data.dragging = true;
					ExecuteEvents.Execute(item, data, ExecuteEvents.beginDragHandler);
				}
				ExecuteEvents.Execute(item, data, ExecuteEvents.dragHandler);
				Headless.Frame();
			}
			from = to;
		}
		ExecuteEvents.Execute(item, data, ExecuteEvents.pointerUpHandler);
		ExecuteEvents.Execute(item, data, ExecuteEvents.endDragHandler);
		Headless.Frame();
	}

	// A UI click as the EventSystem hands it to the object under the pointer.
	public static void Click(GameObject target)
	{
		var data = new PointerEventData(null) { position = Screen(target.transform.position), pressPosition = Screen(target.transform.position) };
		ExecuteEvents.Execute(target, data, ExecuteEvents.pointerDownHandler);
		ExecuteEvents.Execute(target, data, ExecuteEvents.pointerUpHandler);
		ExecuteEvents.Execute(target, data, ExecuteEvents.pointerClickHandler);
	}
}
