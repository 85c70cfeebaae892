// A stand-in for the Unity engine: its own part. Scenes are built by the builders that the
// example registers; a frame is a fixed step of 0.02 s of game time that runs Update, the due
// coroutines and the due invokes. Every line printed starts with the game time in seconds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		private class Timer
		{
			public MonoBehaviour owner;
			public IEnumerator routine;
			public MethodInfo method;
			public double due, repeat = -1;
		}

		private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly List<GameObject> objects = new List<GameObject>();
		private static readonly List<Timer> timers = new List<Timer>();
		private static string pendingScene;
		private static bool building;
		private static int frame;
		internal static KeyCode? keyDown;

		/// <summary>Set by Application.Quit.</summary>
		public static bool quit { get; private set; }
		public static double time { get { return frame * (double)Time.deltaTime; } }

		public static void AddScene(string name, Action build) { scenes[name] = build; }

		/// <summary>Starts the game with its first scene and the saved preferences.</summary>
		public static void Start(string firstScene)
		{
			frame = 0;
			quit = false;
			PlayerPrefs.Load();
			Load(firstScene);
		}

		public static GameObject Find(string name) { return objects.Find(o => o.name == name); }

		/// <summary>Runs a player's action; a scene it asks for is loaded afterwards.</summary>
		public static void Run(Action action)
		{
			try { action(); }
			finally { LoadPending(); }
		}

		public static void Wait(double seconds)
		{
			for (long n = (long)Math.Round(seconds / Time.deltaTime); n > 0 && !quit; n--) Frame();
		}

		/// <summary>A key press, seen by Input.GetKeyDown during the next frame, which runs now.</summary>
		public static void PressKey(KeyCode key)
		{
			keyDown = key;
			Frame();
		}

		public static void Log(string what)
		{
			if (!building) Console.WriteLine(time.ToString("0.00", CultureInfo.InvariantCulture) + " " + what);
		}

		private static void Frame()
		{
			frame++;
			try
			{
				foreach (var behaviour in Behaviours()) Call(behaviour, "Update");
				var due = timers.FindAll(t => t.due <= time + 1e-4);
				timers.RemoveAll(due.Contains);
				foreach (var timer in due)
				{
					if (timer.routine != null)
					{
						Resume(timer.owner, timer.routine);
						continue;
					}
					timer.method.Invoke(timer.owner, null);
					if (timer.repeat >= 0)
					{
						timer.due += timer.repeat;
						timers.Add(timer);
					}
				}
			}
			finally
			{
				keyDown = null;
				LoadPending();
			}
		}

		internal static void Resume(MonoBehaviour owner, IEnumerator routine)
		{
			if (!routine.MoveNext()) return;
			var wait = routine.Current as WaitForSeconds;
			timers.Add(new Timer { owner = owner, routine = routine, due = time + (wait == null ? 0 : wait.seconds) });
		}

		internal static void Invoke(MonoBehaviour owner, string methodName, float delay, float repeat)
		{
			var method = owner.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			timers.Add(new Timer { owner = owner, method = method, due = time + delay, repeat = repeat });
		}

		internal static void LoadLevel(string name) { pendingScene = name; }
		internal static void Quit() { Log("quit"); quit = true; }

		private static void LoadPending()
		{
			if (pendingScene != null) Load(pendingScene);
		}

		private static void Load(string name)
		{
			pendingScene = null;
			objects.Clear();
			timers.Clear();
			building = true;
			try { scenes[name](); }
			finally { building = false; }
			Log("scene " + name);
			// Only scripts on objects shown at load get Awake and Start; Unity runs them when an
			// object is first shown, but here an object shown later never gets them.
			var started = Behaviours();
			foreach (var behaviour in started) Call(behaviour, "Awake");
			foreach (var behaviour in started) Call(behaviour, "Start");
		}

		/// <summary>The scripts on shown objects, taken before any of them runs.</summary>
		private static List<MonoBehaviour> Behaviours()
		{
			return objects.Where(o => o.activeSelf).SelectMany(o => o.Components()).OfType<MonoBehaviour>().ToList();
		}

		private static void Call(MonoBehaviour behaviour, string methodName)
		{
			var method = behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (method != null) method.Invoke(behaviour, null);
		}
	}

	public class MonoBehaviour : Component
	{
		/// <summary>
		/// Returns nothing, unlike Unity's Coroutine handle; as in Unity, the routine runs at once
		/// up to its first yield.
		/// </summary>
		public void StartCoroutine(IEnumerator routine) { Engine.Resume(this, routine); }
		public void Invoke(string methodName, float time) { Engine.Invoke(this, methodName, time, -1); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.Invoke(this, methodName, time, repeatRate); }
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public static class Time
	{
		/// <summary>
		/// Fixed, unlike Unity, where it is the measured time of the last frame.
		/// </summary>
		public static float deltaTime { get { return 0.02f; } }
	}

	/// <summary>
	/// Only Escape, while Unity's KeyCode names every key.
	/// </summary>
	public enum KeyCode { Escape }

	public static class Input
	{
		public static bool GetKeyDown(KeyCode key) { return Engine.keyDown == key; }
	}

	public static class Application
	{
		public static void LoadLevel(string name) { Engine.LoadLevel(name); }
		public static void Quit() { Engine.Quit(); }
	}

	public static class Screen
	{
		/// <summary>
		/// Only prints, unlike Unity, which changes the window.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Engine.Log("screen " + width + "x" + height + (fullscreen ? " full screen" : " windowed"));
		}
	}
}
