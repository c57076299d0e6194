// Stands in for the Unity engine's player loop. The host and the tests call this class, and only they
// do: Reset starts a fresh world with the player's build list, Frame runs one frame at a fixed step
// (1/60 s), and SetPointer / SetKey / acceleration stand for the device's input. Everything the engine
// logs, plays and loads is reported through onLog.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Headless
	{
		public const float FrameStep = 1f / 60f;
		public static event Action<string> onLog;

		internal class SceneData
		{
			public string name;
			public int buildIndex;
			public int handle;
			public bool loaded = true;
			public readonly List<GameObject> roots = new List<GameObject>();
		}

		static string[] s_buildScenes = new string[0];
		static readonly List<SceneData> s_scenes = new List<SceneData>();
		static SceneData s_active, s_dontDestroy, s_creating;
		static int s_nextHandle;
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> s_toStart = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> s_toDestroy = new List<KeyValuePair<Object, float>>();
		static readonly List<Action> s_pendingLoads = new List<Action>();
		static readonly string[] s_builtinTags = { "Untagged", "Respawn", "Finish", "EditorOnly", "MainCamera", "Player", "GameController" };
		static readonly HashSet<string> s_tags = new HashSet<string>();
		static readonly Dictionary<string, MethodInfo> s_messages = new Dictionary<string, MethodInfo>();
		static int s_frameDepth;

		// ---- the host's and tests' part ----
		public static void Reset(params string[] buildScenes)
		{
			foreach (GameObject go in AllObjects().ToList()) MarkDestroyed(go);
			s_scenes.Clear();
			s_behaviours.Clear();
			s_toStart.Clear();
			s_coroutines.Clear();
			s_toDestroy.Clear();
			s_pendingLoads.Clear();
			s_buildScenes = buildScenes;
			s_tags.Clear();
			s_tags.UnionWith(s_builtinTags);
			s_active = NewScene("", -1);
			s_dontDestroy = null;
			s_creating = null;
			Time.Reset();
			Input.Reset();
			PlayerPrefs.DeleteAll();
			Application.Reset();
			AudioListener.Reset();
			Camera.ResetMain();
			SceneManager.ClearHandlers();
			Sdk.NativeSdk.Reset();
			EventSystems.ExecuteEvents.s_pointerOnUI = false;
		}

		// The project's own tags, as its tag settings list them.
		public static void AddTag(string tag) { s_tags.Add(tag); }

		public static void SetPointer(Vector2 screenPosition, bool pressed) { Input.SetPointer(screenPosition, pressed); }
		public static void SetKey(KeyCode key, bool pressed) { Input.SetKey(key, pressed); }
		public static Vector3 acceleration { set { Input.s_acceleration = value; } }

		public static void Run(float seconds)
		{
			int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameStep));
			for (int i = 0; i < frames; i++) Frame();
		}

		public static bool RunUntil(Func<bool> condition, float maxSeconds)
		{
			for (float t = 0; t < maxSeconds; t += FrameStep)
			{
				if (condition()) return true;
				Frame();
			}
			return condition();
		}

		public static void Frame()
		{
			s_frameDepth++;
			try
			{
				Time.Advance(FrameStep);
				Input.BeginFrame();
				Sdk.NativeSdk.Deliver();
				var loads = s_pendingLoads.ToList();
				s_pendingLoads.Clear();
				foreach (Action load in loads) load();
				RunStarts();
				// No FixedUpdate message is sent in this frame, unlike Unity's loop, which calls
				// FixedUpdate before Update.
				foreach (MonoBehaviour b in s_behaviours.ToList())
				{
					if (b.isActiveAndEnabled && b.m_started) Call(b, "Update");
				}
				RunStarts();
				ResumeCoroutines(false);
				b_lateUpdate();
				ResumeCoroutines(true);
				ProcessDestroys();
				Input.EndFrame();
			}
			finally { s_frameDepth--; }
		}

		static void b_lateUpdate()
		{
			foreach (MonoBehaviour b in s_behaviours.ToList())
			{
				if (b.isActiveAndEnabled && b.m_started) Call(b, "LateUpdate");
			}
		}

		internal static void Log(string message)
		{
			if (onLog != null) onLog(message);
		}

		// ---- scenes ----
		static SceneData NewScene(string name, int buildIndex)
		{
			var s = new SceneData { name = name, buildIndex = buildIndex, handle = ++s_nextHandle };
			s_scenes.Add(s);
			return s;
		}

		internal static int SceneCount { get { return s_scenes.Count(s => s != s_dontDestroy && s.loaded); } }
		internal static Scene ActiveScene { get { return new Scene(s_active); } }
		internal static Scene SceneAt(int i) { return new Scene(s_scenes.Where(s => s != s_dontDestroy && s.loaded).ElementAt(i)); }

		internal static AsyncOperation LoadScene(string name, int index, LoadSceneMode mode)
		{
			if (name != null) index = Array.IndexOf(s_buildScenes, name);
			if (index < 0 || index >= s_buildScenes.Length)
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
				return null;
			}
			string sceneName = s_buildScenes[index];
			var op = new AsyncOperation();
			Action load = null;
			load = () =>
			{
				if (mode == LoadSceneMode.Single)
				{
					foreach (SceneData s in s_scenes.ToList())
					{
						if (s != s_dontDestroy && s.loaded) Unload(s, false);
					}
				}
				SceneData scene = NewScene(sceneName, index);
				if (mode == LoadSceneMode.Single) s_active = scene;
				Log("Scene loaded: " + sceneName + (mode == LoadSceneMode.Additive ? " (additive)" : ""));
				SceneData was = s_creating;
				s_creating = scene;
				try { SceneManager.RaiseSceneLoaded(new Scene(scene), mode); }
				finally { s_creating = was; }
				op.Finish();
			};
			s_pendingLoads.Add(load);
			return op;
		}

		internal static AsyncOperation UnloadScene(string name)
		{
			SceneData s = s_scenes.FirstOrDefault(x => x.name == name && x.loaded && x != s_dontDestroy);
			// In this stub the only loaded scene can be unloaded, and Unload then makes a new
			// empty active scene; Unity refuses to unload the last loaded scene and returns null.
			if (s == null) return null;
			var op = new AsyncOperation();
			s_pendingLoads.Add(() => { Unload(s, true); op.Finish(); });
			return op;
		}

		/// <summary>
		/// No sceneUnloaded event is raised here, unlike Unity's SceneManager, which raises it when
		/// a scene is unloaded.
		/// </summary>
		static void Unload(SceneData s, bool keepActive)
		{
			foreach (GameObject go in s.roots.ToList()) DestroyNow(go);
			s.loaded = false;
			s_scenes.Remove(s);
			if (s_active == s && keepActive) s_active = s_scenes.FirstOrDefault(x => x != s_dontDestroy && x.loaded) ?? NewScene("", -1);
		}

		internal static void AttachToScene(GameObject go) { AttachToScene(go, s_creating ?? s_active); }
		internal static void AttachToScene(GameObject go, SceneData scene)
		{
			if (scene == null) return;
			go.m_scene = scene;
			scene.roots.Add(go);
		}
		internal static void DetachRoot(GameObject go)
		{
			if (go.m_scene != null) go.m_scene.roots.Remove(go);
			go.m_scene = null;
		}
		internal static void KeepOnLoad(GameObject root)
		{
			if (s_dontDestroy == null)
			{
				s_dontDestroy = NewScene("DontDestroyOnLoad", -1);
			}
			if (root.m_scene == s_dontDestroy || root.m_scene == null) return;
			DetachRoot(root);
			AttachToScene(root, s_dontDestroy);
		}

		internal static IEnumerable<GameObject> AllObjects()
		{
			foreach (SceneData s in s_scenes.ToList())
			{
				foreach (GameObject root in s.roots.ToList())
				{
					foreach (GameObject go in Subtree(root)) yield return go;
				}
			}
		}
		static IEnumerable<GameObject> Subtree(GameObject go)
		{
			yield return go;
			foreach (Transform c in go.transform.m_children.ToList())
			{
				foreach (GameObject g in Subtree(c.gameObject)) yield return g;
			}
		}
		internal static IEnumerable<Component> AllComponents(Type type)
		{
			return AllObjects().SelectMany(g => g.m_components).Where(c => type.IsInstanceOfType(c) && !c.m_destroyed);
		}
		internal static bool IsTag(string tag) { return s_tags.Contains(tag); }

		internal static GameObject Find(string path)
		{
			bool rooted = path.StartsWith("/");
			string[] parts = path.Trim('/').Split('/');
			foreach (SceneData s in s_scenes.ToList())
			{
				foreach (GameObject root in s.roots)
				{
					if (root.m_destroyed) continue;
					IEnumerable<GameObject> starts = rooted ? new[] { root } : Subtree(root);
					foreach (GameObject start in starts)
					{
						if (start.name != parts[0] || !start.activeInHierarchy) continue;
						Transform t = parts.Length == 1 ? start.transform : start.transform.Find(string.Join("/", parts, 1, parts.Length - 1));
						if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
					}
				}
			}
			return null;
		}

		// ---- activation and messages ----
		internal static Dictionary<GameObject, bool> ActiveStates(GameObject go) { return ActiveStates(go, null); }
		internal static Dictionary<GameObject, bool> ActiveStates(GameObject go, bool? all)
		{
			var d = new Dictionary<GameObject, bool>();
			foreach (GameObject g in Subtree(go)) d[g] = all ?? g.activeInHierarchy;
			return d;
		}

		internal static void ApplyActivation(GameObject go, Dictionary<GameObject, bool> before)
		{
			foreach (var pair in before)
			{
				GameObject g = pair.Key;
				if (g.m_destroyed) continue;
				bool now = g.activeInHierarchy;
				if (now == pair.Value) continue;
				foreach (Component c in g.m_components.ToList())
				{
					var b = c as MonoBehaviour;
					if (b == null || b.m_destroyed || g.activeInHierarchy != now) continue;
					if (now)
					{
						Awaken(b);
						if (b.m_enabled && !b.m_destroyed && g.activeInHierarchy) Call(b, "OnEnable");
					}
					else if (b.m_awoken && b.m_enabled)
					{
						Call(b, "OnDisable");
					}
					if (!now) StopCoroutines(b);
				}
			}
		}

		static void Awaken(MonoBehaviour b)
		{
			if (b.m_awoken) return;
			b.m_awoken = true;
			s_behaviours.Add(b);
			s_toStart.Add(b);
			Call(b, "Awake");
		}

		internal static void ComponentAdded(Component c)
		{
			var b = c as MonoBehaviour;
			if (b == null || !c.gameObject.activeInHierarchy) return;
			Awaken(b);
			if (b.m_enabled && !b.m_destroyed && b.gameObject.activeInHierarchy) Call(b, "OnEnable");
		}

		internal static void EnabledChanged(Behaviour c)
		{
			var b = c as MonoBehaviour;
			if (b == null || !b.m_awoken || !b.gameObject.activeInHierarchy || b.m_destroyed) return;
			Call(b, b.m_enabled ? "OnEnable" : "OnDisable");
		}

		static void RunStarts()
		{
			while (true)
			{
				MonoBehaviour next = s_toStart.FirstOrDefault(b => b.m_destroyed || b.isActiveAndEnabled);
				if (next == null) return;
				s_toStart.Remove(next);
				if (next.m_destroyed) continue;
				next.m_started = true;
				object r = Call(next, "Start");
				var e = r as IEnumerator;
				if (e != null) next.StartCoroutine(e);
			}
		}

		static MethodInfo FindMessage(Type type, string name, object arg, bool hasArg)
		{
			string key = type.FullName + ":" + name + ":" + (hasArg ? (arg == null ? "null" : arg.GetType().FullName) : "");
			MethodInfo found;
			if (s_messages.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				var candidates = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && !m.IsGenericMethod).ToList();
				if (candidates.Count == 0) continue;
				found = candidates.FirstOrDefault(m => Accepts(m, arg, hasArg))
					?? candidates.FirstOrDefault(m => m.GetParameters().Length == 0);
				if (found != null) break;
			}
			s_messages[key] = found;
			return found;
		}

		static bool Accepts(MethodInfo m, object arg, bool hasArg)
		{
			ParameterInfo[] ps = m.GetParameters();
			if (!hasArg) return ps.Length == 0;
			if (ps.Length != 1) return false;
			return arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg);
		}

		internal static object Call(MonoBehaviour b, string name)
		{
			MethodInfo m = FindMessage(b.GetType(), name, null, false);
			if (m == null || m.GetParameters().Length != 0) return null;
			return Invoke(b, m, null);
		}

		static object Invoke(MonoBehaviour b, MethodInfo m, object[] args)
		{
			try { return m.Invoke(b, args); }
			catch (TargetInvocationException e)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}

		internal static void SendMessage(GameObject go, string name, object arg, bool hasArg)
		{
			bool sent = false;
			foreach (Component c in go.m_components.ToList())
			{
				var b = c as MonoBehaviour;
				if (b == null || b.m_destroyed) continue;
				MethodInfo m = FindMessage(b.GetType(), name, arg, hasArg);
				if (m == null) continue;
				sent = true;
				Invoke(b, m, m.GetParameters().Length == 0 ? null : new[] { arg });
			}
			if (!sent) Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine(owner, routine);
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				co.done = true;
				return co;
			}
			s_coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutine(MonoBehaviour owner, Func<Coroutine, bool> match)
		{
			foreach (Coroutine co in s_coroutines.ToList())
			{
				if (co.owner == owner && match(co)) { co.done = true; s_coroutines.Remove(co); }
			}
		}
		static void StopCoroutines(MonoBehaviour owner) { StopCoroutine(owner, c => true); }

		static void Step(Coroutine co)
		{
			while (!co.done)
			{
				IEnumerator top = co.stack.Peek();
				bool more;
				more = top.MoveNext();
				if (co.done) return;
				if (!more)
				{
					co.stack.Pop();
					if (co.stack.Count == 0) { Finish(co); return; }
					continue;
				}
				object y = top.Current;
				var nested = y as IEnumerator;
				if (nested != null && !(y is CustomYieldInstruction))
				{
					co.stack.Push(nested);
					continue;
				}
				co.Wait(y);
				return;
			}
		}

		static void Finish(Coroutine co)
		{
			co.done = true;
			s_coroutines.Remove(co);
		}

		static void ResumeCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in s_coroutines.ToList())
			{
				if (co.done) continue;
				if (co.owner.m_destroyed || !co.owner.gameObject.activeInHierarchy) { Finish(co); continue; }
				if (co.Ready(endOfFrame)) Step(co);
			}
		}

		// ---- destroy ----
		internal static void ScheduleDestroy(Object obj, float delay)
		{
			s_toDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static void ProcessDestroys()
		{
			var due = s_toDestroy.Where(p => p.Value <= Time.time + 1e-4f).ToList();
			foreach (var p in due)
			{
				s_toDestroy.Remove(p);
				if (p.Key) DestroyNow(p.Key);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			var go = obj as GameObject;
			var comp = obj as Component;
			if (go != null)
			{
				var before = ActiveStates(go);
				// As in Unity, the whole hierarchy is turned off before any of it is destroyed.
				foreach (GameObject g in before.Keys)
				{
					foreach (Component c in g.m_components.ToList()) DisableComponent(c, before[g]);
				}
				foreach (GameObject g in Subtree(go).Reverse())
				{
					foreach (Component c in g.m_components.ToList()) DestroyComponent(c, false);
					g.m_destroyed = true;
				}
				if (go.transform.m_parent != null) go.transform.m_parent.m_children.Remove(go.transform);
				else DetachRoot(go);
			}
			else if (comp != null)
			{
				// A Transform is left in place without any message in this stub, while Unity logs
				// an error when asked to destroy a Transform component.
				if (comp is Transform) return;
				DestroyComponent(comp, comp.gameObject.activeInHierarchy);
				comp.gameObject.m_components.Remove(comp);
			}
			else obj.m_destroyed = true;
		}

		static void DisableComponent(Component c, bool wasActive)
		{
			var b = c as MonoBehaviour;
			if (b != null && !b.m_destroyed && wasActive && b.m_awoken && b.m_enabled) Call(b, "OnDisable");
		}

		static void DestroyComponent(Component c, bool wasActive)
		{
			if (c.m_destroyed) return;
			var b = c as MonoBehaviour;
			if (b != null)
			{
				DisableComponent(b, wasActive);
				StopCoroutines(b);
				if (b.m_awoken) Call(b, "OnDestroy");
				s_behaviours.Remove(b);
				s_toStart.Remove(b);
			}
			c.m_destroyed = true;
		}

		static void MarkDestroyed(GameObject go)
		{
			foreach (Component c in go.m_components) c.m_destroyed = true;
			go.m_destroyed = true;
		}
	}
}
