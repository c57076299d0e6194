// Stands in for the Unity engine (UnityEngine): Time, Debug, Application, PlayerPrefs, Screen, Input
// and Camera, driven by the Headless player loop.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		static float s_timeScale = 1;
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale { get { return s_timeScale; } set { s_timeScale = Math.Max(0, value); } }
		internal static void Reset()
		{
			time = deltaTime = realtimeSinceStartup = 0;
			frameCount = 0;
			s_timeScale = 1;
		}
		internal static void Advance(float step)
		{
			frameCount++;
			deltaTime = step * s_timeScale;
			time += deltaTime;
			realtimeSinceStartup += step;
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Headless.Log(message == null ? "Null" : message.ToString()); }
		public static void LogWarning(object message) { Headless.Log("Warning: " + message); }
		public static void LogError(object message) { Headless.Log("Error: " + message); }
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		IPhonePlayer = 8,
		WindowsEditor = 7,
		Android = 11
	}

	public static class Application
	{
		/// <summary>
		/// A fixed value: every run reports Android, whatever machine it runs on, while Unity
		/// reports the platform it is actually running on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static int targetFrameRate { get; set; }
		public static string dataPath { get { return AppDomain.CurrentDomain.BaseDirectory; } }
		public static string streamingAssetsPath { get { return System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StreamingAssets"); } }
		public static string persistentDataPath { get { return System.IO.Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "headless-player")).FullName; } }
		internal static void Reset() { targetFrameRate = -1; }
		public static void OpenURL(string url) { Headless.Log("Open URL: " + url); }
		public static void Quit() { Headless.Log("Application.Quit"); }
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Values live only in this dictionary for the life of the process, and Save does nothing,
		/// so nothing is written to disk as Unity does and nothing survives a restart.
		/// </summary>
		static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();
		public static int GetInt(string key, int defaultValue = 0)
		{
			object v;
			return s_values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}
		public static void SetInt(string key, int value) { s_values[key] = value; }
		public static void DeleteAll() { s_values.Clear(); }
		public static void Save() { }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1334 by 750, whereas Unity reports the size of the actual display or window.
		/// </summary>
		public static int width { get { return 1334; } }
		public static int height { get { return 750; } }
	}

	public enum KeyCode { None = 0, Escape = 27 }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static Vector2 s_pointer, s_lastPointer;
		static bool s_pressed, s_wasPressed, s_down, s_up;
		static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>(), s_lastKeys = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
		internal static Vector3 s_acceleration;

		public static bool multiTouchEnabled { get; set; }
		public static Vector3 mousePosition { get { return s_pointer; } }
		public static Vector3 acceleration { get { return s_acceleration; } }
		public static bool GetMouseButton(int button) { return button == 0 && s_pressed; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && s_up; }
		public static bool GetKeyDown(KeyCode key) { return s_keysDown.Contains(key); }
		public static int touchCount { get { return s_pressed || s_up ? 1 : 0; } }
		public static Touch GetTouch(int index)
		{
			if (index != 0 || touchCount == 0) throw new ArgumentException("Index out of bounds.");
			TouchPhase phase = s_down ? TouchPhase.Began : s_up ? TouchPhase.Ended
				: s_pointer != s_lastPointer ? TouchPhase.Moved : TouchPhase.Stationary;
			return new Touch { fingerId = 0, position = s_pointer, phase = phase };
		}

		internal static void Reset()
		{
			s_pointer = s_lastPointer = Vector2.zero;
			s_pressed = s_wasPressed = s_down = s_up = false;
			s_keys.Clear(); s_lastKeys.Clear(); s_keysDown.Clear();
			s_acceleration = new Vector3(0, 0, -1);
			multiTouchEnabled = true;
		}
		internal static void SetPointer(Vector2 p, bool pressed) { s_pointer = p; s_pressed = pressed; }
		internal static void SetKey(KeyCode key, bool pressed) { if (pressed) s_keys.Add(key); else s_keys.Remove(key); }
		internal static void BeginFrame()
		{
			s_down = s_pressed && !s_wasPressed;
			s_up = !s_pressed && s_wasPressed;
			s_keysDown.Clear();
			foreach (KeyCode k in s_keys) if (!s_lastKeys.Contains(k)) s_keysDown.Add(k);
		}
		internal static void EndFrame()
		{
			s_wasPressed = s_pressed;
			s_lastPointer = s_pointer;
			s_lastKeys.Clear();
			s_lastKeys.UnionWith(s_keys);
		}
	}

	public sealed class Camera : Behaviour
	{
		static Camera s_main;
		public float orthographicSize { get; set; } = 5;
		public float nearClipPlane { get; set; } = 0.3f;
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		// The scene's main camera: orthographic, size 5, at (0, 0, -10), made on first use.
		public static Camera main
		{
			get
			{
				// Unity gives null when no enabled camera is tagged MainCamera; here one is made
				// instead, so this never gives null.
				if (!s_main)
				{
					var go = new GameObject("Main Camera");
					go.tag = "MainCamera";
					go.transform.position = new Vector3(0, 0, -10);
					Object.DontDestroyOnLoad(go);
					s_main = go.AddComponent<Camera>();
				}
				return s_main;
			}
		}
		internal static void ResetMain() { s_main = null; }

		float UnitsPerPixel { get { return orthographicSize * 2 / pixelHeight; } }
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - pixelWidth / 2f) * UnitsPerPixel, c.y + (p.y - pixelHeight / 2f) * UnitsPerPixel, c.z + p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / UnitsPerPixel + pixelWidth / 2f, (p.y - c.y) / UnitsPerPixel + pixelHeight / 2f, p.z - c.z);
		}
	}
}
