// Stands in for the Unity engine (UnityEngine): GameObject, Component and Behaviour, with activation
// and the messages Unity sends on it (Awake, OnEnable, OnDisable).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		internal Headless.SceneData m_scene;
		Transform m_transform;
		string m_tag = "Untagged";

		public GameObject(string name) : this(name, typeof(Transform)) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			Type t = components.FirstOrDefault(c => typeof(Transform).IsAssignableFrom(c)) ?? typeof(Transform);
			m_transform = (Transform)Activator.CreateInstance(t, true);
			m_transform.Attach(this);
			m_components.Add(m_transform);
			Headless.AttachToScene(this);
			foreach (Type c in components)
			{
				if (!typeof(Transform).IsAssignableFrom(c)) AddComponent(c);
			}
		}
		internal GameObject(Transform transform, string name)
		{
			this.name = name;
			m_transform = transform;
			m_transform.Attach(this);
			m_components.Add(m_transform);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_activeSelf; } }
		public bool activeInHierarchy { get { return ActiveChain && IsInScene(); } }
		internal bool ActiveChain
		{
			get
			{
				for (Transform t = m_transform; t != null; t = t.parent)
				{
					if (!t.gameObject.m_activeSelf) return false;
				}
				return true;
			}
		}
		/// <summary>
		/// A tag that is not defined is stored as given in this stub, unlike Unity, whose tag
		/// setter throws a UnityException for it.
		/// </summary>
		public string tag { get { return m_tag; } set { m_tag = value; } }
		/// <summary>
		/// Any int is kept as the layer in this stub, while Unity logs an error for a layer outside
		/// 0 to 31.
		/// </summary>
		public int layer { get; set; }

		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			var before = Headless.ActiveStates(this);
			m_activeSelf = value;
			Headless.ApplyActivation(this, before);
		}

		internal void ActivateCopy()
		{
			Headless.ApplyActivation(this, Headless.ActiveStates(this, false));
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (type == typeof(RectTransform) && !(m_transform is RectTransform)) ReplaceTransform(new RectTransform());
				return m_transform;
			}
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			}
			var c = (Component)Activator.CreateInstance(type, true);
			Object.InitSerialized(c);
			c.Attach(this);
			m_components.Add(c);
			Headless.ComponentAdded(c);
			return c;
		}

		// A RectTransform takes the place of the plain Transform, as in Unity.
		void ReplaceTransform(RectTransform t)
		{
			Transform old = m_transform;
			t.Attach(this);
			t.CopyFrom(old);
			t.m_parent = old.m_parent;
			if (old.m_parent != null) old.m_parent.m_children[old.m_parent.m_children.IndexOf(old)] = t;
			foreach (Transform c in old.m_children)
			{
				c.m_parent = t;
				t.m_children.Add(c);
			}
			m_components[m_components.IndexOf(old)] = t;
			m_transform = t;
			old.m_destroyed = true;
		}

		internal GameObject CopyHierarchy(Dictionary<Object, Object> map)
		{
			var t = (Transform)Activator.CreateInstance(m_transform.GetType(), true);
			var copy = new GameObject(t, name);
			t.CopyFrom(m_transform);
			copy.m_activeSelf = m_activeSelf;
			copy.m_tag = m_tag;
			copy.layer = layer;
			map[this] = copy;
			map[m_transform] = t;
			foreach (Component c in m_components)
			{
				if (c is Transform) continue;
				var cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.Attach(copy);
				if (c is Behaviour) ((Behaviour)cc).m_enabled = ((Behaviour)c).m_enabled;
				copy.m_components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in m_transform.m_children)
			{
				GameObject cg = child.gameObject.CopyHierarchy(map);
				cg.transform.SetParentRaw(t);
			}
			return copy;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
			{
				if (type.IsInstanceOfType(c) && !c.m_destroyed) return c;
			}
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type)
		{
			foreach (Component c in m_components)
			{
				if (c.GetType().Name == type && !c.m_destroyed) return c;
			}
			return null;
		}
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			Collect(this, typeof(T), includeInactive, list);
			return list.ToArray();
		}
		static void Collect<T>(GameObject go, Type type, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !go.ActiveChain) return;
			foreach (Component c in go.m_components)
			{
				if (type.IsInstanceOfType(c) && !c.m_destroyed) list.Add((T)(object)c);
			}
			foreach (Transform child in go.transform.m_children) Collect(child.gameObject, type, includeInactive, list);
		}
		internal bool IsInScene() { return m_transform.root.gameObject.m_scene != null; }
		public T GetComponentInParent<T>()
		{
			for (Transform t = m_transform; t != null; t = t.parent)
			{
				if (!t.gameObject.ActiveChain) continue;
				T c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		public void SendMessage(string methodName) { Headless.SendMessage(this, methodName, null, false); }
		public void SendMessage(string methodName, object value) { Headless.SendMessage(this, methodName, value, true); }

		public static GameObject Find(string name) { return Headless.Find(name); }
		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			if (!Headless.IsTag(tag)) throw new UnityException("Tag: " + tag + " is not defined.");
			return Headless.AllObjects().Where(g => g.activeInHierarchy && g.m_tag == tag).ToArray();
		}
	}

	public class UnityException : Exception
	{
		public UnityException(string message) : base(message) { }
	}

	public class Component : Object
	{
		GameObject m_gameObject;
		internal virtual void Attach(GameObject go) { m_gameObject = go; }
		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.transform; } }
		public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }
		public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }
		public void SendMessage(string methodName) { m_gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { m_gameObject.SendMessage(methodName, value); }
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;
		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				Headless.EnabledChanged(this);
			}
		}
		public bool isActiveAndEnabled { get { return m_enabled && !m_destroyed && gameObject.activeInHierarchy; } }
	}
}
