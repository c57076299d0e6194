// Stands in for the Unity engine (UnityEngine): Object, with Unity's null semantics after Destroy,
// Instantiate (a deep copy of a hierarchy that points inner references at the copies) and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int s_nextId;
		internal int m_id = ++s_nextId;
		internal bool m_destroyed;
		string m_name;

		public virtual string name { get { return m_name; } set { m_name = value; } }

		static bool IsAlive(Object o) { return !ReferenceEquals(o, null) && !o.m_destroyed; }
		public static implicit operator bool(Object o) { return IsAlive(o); }
		public static bool operator ==(Object a, Object b)
		{
			bool la = IsAlive(a), lb = IsAlive(b);
			if (!la || !lb) return la == lb;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object && this == (Object)o; }
		public override int GetHashCode() { return m_id; }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		// ---- Instantiate ----
		public static Object Instantiate(Object original) { return Clone(original, null, false, null); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, null); }

		internal virtual Object CloneAsset() { return (Object)MemberwiseCloneFresh(); }
		object MemberwiseCloneFresh()
		{
			Object copy = (Object)MemberwiseClone();
			copy.m_id = ++s_nextId;
			copy.m_destroyed = false;
			return copy;
		}

		static Object Clone(Object original, Transform parent, bool worldPositionStays, Action<Transform> place)
		{
			if (!IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject;
			Component comp = original as Component;
			if (comp != null) source = comp.gameObject;
			if (source == null)
			{
				Object copy = original.CloneAsset();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			GameObject root = source.CopyHierarchy(map);
			root.name = source.name + "(Clone)";
			foreach (var pair in map)
			{
				var c = pair.Value as Component;
				if (c != null && !(c is Transform)) CopyFields(pair.Key, c, map);
			}
			Headless.AttachToScene(root);
			if (parent != null) root.transform.SetParent(parent, worldPositionStays);
			if (place != null) place(root.transform);
			root.ActivateCopy();
			return comp != null ? map[comp] : root;
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Component); t = t.BaseType)
			{
				// The engine's own components keep their whole state (a renderer's sprite, a collider's size).
				bool engine = t.Assembly == typeof(Object).Assembly && t != typeof(MonoBehaviour) && t != typeof(Behaviour);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (engine ? f.IsDefined(typeof(NonSerializedAttribute), false) : !Serialized(f)) continue;
					f.SetValue(to, CopyValue(f.GetValue(from), map));
				}
			}
		}

		static bool Serialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}

		// The serializer gives a new component empty arrays and lists and new serializable objects
		// (UnityEvent among them) where its fields hold none.
		internal static void InitSerialized(Component c)
		{
			for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!Serialized(f) || f.GetValue(c) != null) continue;
					Type ft = f.FieldType;
					if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
					else if (ft.IsClass && !ft.IsAbstract && ft != typeof(string) && ft.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(ft)) f.SetValue(c, Activator.CreateInstance(ft, true));
				}
			}
		}

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			if (v == null) return null;
			var o = v as Object;
			if (o != null)
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Type t = v.GetType();
			if (t.IsArray)
			{
				var a = (Array)v;
				var copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(t);
				foreach (var e in (IList)v) list.Add(CopyValue(e, map));
				return list;
			}
			if (t.IsClass && t != typeof(string) && t.IsDefined(typeof(SerializableAttribute), false) && !(v is Events.UnityEventBase))
			{
				object copy = Activator.CreateInstance(t, true);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (Serialized(f)) f.SetValue(copy, CopyValue(f.GetValue(v), map));
				}
				return copy;
			}
			return v;
		}

		// ---- Destroy ----
		public static void Destroy(Object obj) { Destroy(obj, 0); }
		public static void Destroy(Object obj, float t)
		{
			if (IsAlive(obj)) Headless.ScheduleDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (IsAlive(obj)) Headless.DestroyNow(obj);
		}
		public static void DestroyObject(Object obj) { Destroy(obj, 0); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (target is Component) go = ((Component)target).gameObject;
			if (go != null) Headless.KeepOnLoad(go.transform.root.gameObject);
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (var c in Headless.AllComponents(typeof(T)))
			{
				if (c.gameObject.activeInHierarchy) return (T)(Object)c;
			}
			return null;
		}
	}

	[AttributeUsage(AttributeTargets.All)]
	public sealed class SerializeField : Attribute { }
	/// <summary>
	/// Header, Space and Range discard their arguments in this stub; Unity keeps them in public
	/// readonly fields (header, height, min and max).
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
}
