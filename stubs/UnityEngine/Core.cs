// A stand-in for the Unity engine: the core types that the game's scripts call, each doing the
// plain thing. Sprites and clips are named blank placeholders. What a player would see or hear
// is printed through Engine.Log.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		public string name { get; set; }
	}

	/// <summary>
	/// Has no parent or children, unlike Unity's GameObject, so activeSelf alone decides whether it
	/// is shown.
	/// </summary>
	public class GameObject : Object
	{
		private readonly List<Component> components = new List<Component>();
		private bool active = true;

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		public Transform transform { get; private set; }
		public bool activeSelf { get { return active; } }

		public void SetActive(bool value)
		{
			if (active == value) return;
			active = value;
			Engine.Log(name + (value ? " shown" : " hidden"));
			// A graphic that is shown again rebuilds its mesh, as in the engine.
			if (value) foreach (var graphic in components.OfType<UI.Graphic>()) graphic.SetVerticesDirty();
		}

		public T GetComponent<T>()
		{
			return components.OfType<T>().FirstOrDefault();
		}

		public T AddComponent<T>() where T : Component
		{
			var component = (T)Activator.CreateInstance(typeof(T), true);
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		internal IEnumerable<Component> Components() { return components; }
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
	}

	public class Transform : Component
	{
		public Vector3 position { get; set; }
		/// <summary>
		/// Moves in world space, while Unity's Translate with no Space argument moves in the
		/// object's own space; both give the same result here because nothing rotates.
		/// </summary>
		public void Translate(float x, float y, float z) { position += new Vector3(x, y, z); }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y) : this(x, y, 0) {}
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 right { get { return new Vector3(1, 0, 0); } }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##})", x, y, z); }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "RGBA({0:0.##}, {1:0.##}, {2:0.##}, {3:0.##})", r, g, b, a); }
	}

	public class Sprite : Object
	{
		public Sprite(string name) { this.name = name; }
	}

	public class AudioClip : Object
	{
		public AudioClip(string name) { this.name = name; }
	}

	public class SpriteRenderer : Component
	{
		private Sprite shown;
		public Color color = new Color(1, 1, 1, 1);
		public Sprite sprite
		{
			get { return shown; }
			set { if (shown != value) Engine.Log(gameObject.name + " sprite " + value?.name); shown = value; }
		}
	}

	public class AudioSource : Component
	{
		public void PlayOneShot(AudioClip clip) { Engine.Log("sound " + clip.name); }
	}

	public class Animator : Component
	{
		public void SetTrigger(string name) { Engine.Log(gameObject.name + " animates " + name); }
	}

	/// <summary>Kept in a file in the working folder, written by Save and when the game closes.</summary>
	public static class PlayerPrefs
	{
		private const string FileName = "PlayerPrefs.txt";
		private static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();

		internal static void Load()
		{
			prefs.Clear();
			if (!File.Exists(FileName)) return;
			foreach (var line in File.ReadAllLines(FileName))
			{
				var parts = line.Split('\t');
				prefs[parts[0]] = parts[1] == "int" ? int.Parse(parts[2]) : (object)parts[2];
			}
		}

		public static int GetInt(string key, int defaultValue) { return prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
		public static void SetInt(string key, int value) { prefs[key] = value; }
		public static string GetString(string key) { return prefs.TryGetValue(key, out var v) && v is string s ? s : string.Empty; }
		public static void SetString(string key, string value) { prefs[key] = value; }

		public static void Save()
		{
			File.WriteAllLines(FileName, prefs.Select(p => p.Key + (p.Value is int ? "\tint\t" : "\tstring\t") + p.Value));
		}
	}

	public static class Debug
	{
		public static void LogWarning(object message) { Engine.Log("warning " + message); }
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	/// <summary>A triangle list: three indexes into vertices for each triangle.</summary>
	public class Mesh
	{
		/// <summary>
		/// Live lists that callers change in place, unlike Unity, whose Mesh.vertices and
		/// Mesh.triangles hand out array copies.
		/// </summary>
		public readonly List<Vector3> vertices = new List<Vector3>();
		public readonly List<int> triangles = new List<int>();
	}

	public struct UIVertex
	{
		public Vector3 position;
	}

	public class SerializeField : Attribute {}

	public class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName, int order) {}
	}
}
