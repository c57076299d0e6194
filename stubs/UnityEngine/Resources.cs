// Stands in for the Unity engine (UnityEngine): Resources. A prefab is one small JSON file under
// Resources/ at the path the code loads (Resources/JALVETRO/Prefab/Win.json), built into an object
// that stays outside every scene until it is instantiated. Art isn't shipped: a texture, sprite or
// clip that isn't there comes back as a blank placeholder.
//
// Prefab file: { "name": "...", "rect": true, "active": false, "tag": "...", "layer": 5,
//   "localPosition": [x, y, z], "localScale": [x, y, z], "sizeDelta": [w, h],
//   "components": [ { "type": "Image", "field or property": value, ... } ],
//   "children": [ { ...the same... } ] }
// A value "#Path/To/Child" (or "#" for the root) refers to that object, or to the component of the
// field's type on it; a string given for a Sprite, Texture or AudioClip names a placeholder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		static Object Load(string path, Type type)
		{
			string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", path + ".json");
			if (File.Exists(file))
			{
				// Each call parses the file again and builds a new object, while Unity hands back
				// the same loaded asset on repeated loads, so two loads of one path are different
				// objects here.
				GameObject prefab = Prefab.Build(file);
				if (type.IsAssignableFrom(typeof(GameObject))) return prefab;
				if (typeof(Component).IsAssignableFrom(type)) return prefab.GetComponent(type);
				return null;
			}
			string name = Path.GetFileName(path);
			if (type == typeof(Sprite)) return Placeholder.Sprite(name);
			if (type == typeof(AudioClip)) return new AudioClip { name = name };
			if (type == typeof(Object) || typeof(Texture).IsAssignableFrom(type)) return Texture2D.Placeholder(name);
			return null;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			// The operation is finished before it is returned and nothing is freed, while in Unity
			// it runs over later frames and unloads assets that nothing references.
			var op = new AsyncOperation();
			op.Finish();
			return op;
		}
	}

	static class Placeholder
	{
		public static Sprite Sprite(string name)
		{
			Texture2D t = Texture2D.Placeholder(name);
			Sprite s = UnityEngine.Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f), 100);
			s.name = name;
			return s;
		}
	}

	static class Prefab
	{
		public static GameObject Build(string file)
		{
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
			{
				var fills = new List<Action<GameObject>>();
				GameObject root = BuildObject(doc.RootElement, null, fills);
				foreach (Action<GameObject> fill in fills) fill(root);
				return root;
			}
		}

		static GameObject BuildObject(JsonElement e, Transform parent, List<Action<GameObject>> fills)
		{
			JsonElement v;
			bool rect = e.TryGetProperty("rect", out v) && v.GetBoolean();
			var go = new GameObject((Transform)Activator.CreateInstance(rect ? typeof(RectTransform) : typeof(Transform), true), Str(e, "name", "GameObject"));
			if (parent != null) go.transform.SetParentRaw(parent);
			if (e.TryGetProperty("active", out v)) go.m_activeSelf = v.GetBoolean();
			if (e.TryGetProperty("tag", out v)) go.tag = v.GetString();
			if (e.TryGetProperty("layer", out v)) go.layer = v.GetInt32();
			if (e.TryGetProperty("localPosition", out v)) go.transform.localPosition = (Vector3)Value(v, typeof(Vector3));
			if (e.TryGetProperty("localScale", out v)) go.transform.localScale = (Vector3)Value(v, typeof(Vector3));
			if (e.TryGetProperty("sizeDelta", out v)) ((RectTransform)go.transform).sizeDelta = (Vector2)Value(v, typeof(Vector2));
			if (e.TryGetProperty("components", out v))
			{
				foreach (JsonElement c in v.EnumerateArray())
				{
					// An unknown type name throws here rather than leaving a missing script on the
					// object as Unity does.
					Component comp = go.AddComponent(FindType(Str(c, "type", "")));
					JsonElement values = c;
					fills.Add(root => Fill(comp, values, root));
				}
			}
			if (e.TryGetProperty("children", out v))
			{
				foreach (JsonElement child in v.EnumerateArray()) BuildObject(child, go.transform, fills);
			}
			return go;
		}

		static string Str(JsonElement e, string key, string fallback)
		{
			JsonElement v;
			return e.TryGetProperty(key, out v) ? v.GetString() : fallback;
		}

		static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

		// Unity loads every script assembly at start; here the player's assemblies beside this one
		// are loaded on the first miss.
		internal static Type FindType(string name)
		{
			Type found;
			if (s_types.TryGetValue(name, out found)) return found;
			found = Search(name);
			if (found == null)
			{
				foreach (string dll in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
				{
					try { Assembly.Load(AssemblyName.GetAssemblyName(dll)); } catch (BadImageFormatException) { }
				}
				found = Search(name);
			}
			if (found == null) throw new ArgumentException("No component type " + name);
			s_types[name] = found;
			return found;
		}
		static Type Search(string name)
		{
			return AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => SafeTypes(a))
				.Where(t => typeof(Component).IsAssignableFrom(t) && (t.FullName == name || t.Name == name))
				.OrderBy(t => t.FullName == name ? 0 : 1).FirstOrDefault();
		}
		static IEnumerable<Type> SafeTypes(Assembly a)
		{
			try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
		}

		static void Fill(Component comp, JsonElement values, GameObject root)
		{
			foreach (JsonProperty p in values.EnumerateObject())
			{
				if (p.Name == "type") continue;
				const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
				FieldInfo f = null;
				for (Type t = comp.GetType(); f == null && t != null; t = t.BaseType) f = t.GetField(p.Name, flags | BindingFlags.DeclaredOnly);
				if (f != null) { f.SetValue(comp, Value(p.Value, f.FieldType, root)); continue; }
				PropertyInfo prop = comp.GetType().GetProperty(p.Name, flags);
				if (prop == null) throw new ArgumentException(comp.GetType().Name + " has no member " + p.Name);
				prop.SetValue(comp, Value(p.Value, prop.PropertyType, root));
			}
		}

		static object Value(JsonElement v, Type type) { return Value(v, type, null); }
		static object Value(JsonElement v, Type type, GameObject root)
		{
			if (v.ValueKind == JsonValueKind.Null) return null;
			if (v.ValueKind == JsonValueKind.String && v.GetString().StartsWith("#") && root != null)
			{
				string path = v.GetString().Substring(1);
				Transform t = path.Length == 0 ? root.transform : root.transform.Find(path);
				if (t == null) throw new ArgumentException("No object " + path + " in prefab " + root.name);
				if (type == typeof(GameObject)) return t.gameObject;
				return t.GetComponent(type);
			}
			if (type == typeof(string)) return v.GetString();
			if (type == typeof(bool)) return v.GetBoolean();
			if (type == typeof(int)) return v.GetInt32();
			if (type == typeof(float)) return v.GetSingle();
			if (type.IsEnum) return Enum.Parse(type, v.GetString());
			if (type == typeof(Sprite)) return Placeholder.Sprite(v.GetString());
			if (type == typeof(Texture2D) || type == typeof(Texture)) return Texture2D.Placeholder(v.GetString());
			if (type == typeof(AudioClip)) return new AudioClip { name = v.GetString() };
			float[] n = v.ValueKind == JsonValueKind.Array && type.IsValueType ? v.EnumerateArray().Select(x => x.GetSingle()).ToArray() : null;
			if (type == typeof(Vector2)) return new Vector2(n[0], n[1]);
			if (type == typeof(Vector3)) return new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0);
			if (type == typeof(Color)) return new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1);
			if (type.IsArray)
			{
				Type et = type.GetElementType();
				var items = v.EnumerateArray().Select(x => Value(x, et, root)).ToArray();
				Array a = Array.CreateInstance(et, items.Length);
				for (int i = 0; i < items.Length; i++) a.SetValue(items[i], i);
				return a;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(type);
				foreach (JsonElement x in v.EnumerateArray()) list.Add(Value(x, type.GetGenericArguments()[0], root));
				return list;
			}
			throw new ArgumentException("A prefab can't give a value of type " + type.Name);
		}
	}
}
