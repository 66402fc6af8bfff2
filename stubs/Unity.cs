// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.EventSystems): only what the scripts call,
// with a plain player loop (Awake, Start, then Update and coroutines each frame) and SendMessage. Nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class Object { public string name; }
	public class Texture : Object { }
	public class Material : Object { public Texture mainTexture; }

	public class Component : Object
	{
		public GameObject gameObject;
		public Component GetComponent(Type type) => gameObject.GetComponent(type);
	}

	public class Behaviour : Component { public bool enabled = true; }
	public class Renderer : Behaviour { public Material material = new Material(); }
	public class RectTransform : Component { public Vector3 localScale = new Vector3(1, 1, 1); }

	public class Animator : Behaviour
	{
		Dictionary<string, bool> bools = new Dictionary<string, bool>();
		public void SetBool(string name, bool value) => bools[name] = value;
		public bool GetBool(string name) => bools.GetValueOrDefault(name);
		/// <summary>
		/// In this stub, SetTrigger ignores its argument, while Unity sets the trigger parameter.
		/// </summary>
		public void SetTrigger(string name) { }
	}

	public class MonoBehaviour : Behaviour
	{
		public static void print(object message) => Debug.Log(message);
		public Coroutine StartCoroutine(IEnumerator routine) => new Coroutine(routine);
	}

	public class GameObject : Object
	{
		public static List<GameObject> all = new List<GameObject>();
		public bool activeSelf = true;
		List<Component> components = new List<Component>();

		public GameObject(string name) { this.name = name; all.Add(this); }
		/// <summary>
		/// Finds any registered object with a matching name, inactive ones too, unlike Unity, where
		/// GameObject.Find returns only active objects.
		/// </summary>
		public static GameObject Find(string name) => all.Find(g => g.name == name);
		public T AddComponent<T>() where T : Component, new() { T c = new T { gameObject = this }; components.Add(c); return c; }
		public Component GetComponent(Type type) => components.Find(type.IsInstanceOfType);
		public void SetActive(bool value) => activeSelf = value;

		// Calls the named method on every component; one that returns an IEnumerator runs as a coroutine.
		public void SendMessage(string method, object value = null)
		{
			foreach (Component c in components.ToArray())
			{
				// GetMethod sees only public methods, so private handlers are never called, unlike
				// Unity's SendMessage, which reaches them. An object with no receiver is skipped
				// silently, where Unity by default logs an error.
				var m = c.GetType().GetMethod(method);
				if (m != null && m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value }) is IEnumerator routine) new Coroutine(routine);
			}
		}
	}

	public class Coroutine
	{
		public static List<Coroutine> running = new List<Coroutine>();
		IEnumerator routine;
		object wait;
		int frame;
		bool done;

		internal Coroutine(IEnumerator routine) { this.routine = routine; Resume(); if (!done) running.Add(this); }

		void Resume()
		{
			if (routine.MoveNext()) { wait = routine.Current; frame = Time.frameCount; }
			else done = true;
		}

		bool Ready() => wait is WaitForSeconds s ? Time.time >= s.until : wait is Coroutine c ? c.done : wait is WWW w ? w.isDone : frame < Time.frameCount;

		internal static void StepAll()
		{
			foreach (Coroutine c in running.ToArray()) if (c.Ready()) c.Resume();
			running.RemoveAll(c => c.done);
		}
	}

	public class WaitForEndOfFrame { }
	public class WaitForSeconds { internal float until; public WaitForSeconds(float seconds) { until = Time.time + seconds; } }

	public static class PlayerLoop
	{
		static void SendToAll(string method)
		{
			foreach (GameObject g in GameObject.all.ToArray()) g.SendMessage(method);
		}

		public static void Start()
		{
			SendToAll("Awake");
			SendToAll("Start");
		}

		public static void Frame(float time)
		{
			Time.deltaTime = time - Time.time;
			Time.time = time;
			Time.frameCount++;
			SendToAll("Update");
			Coroutine.StepAll();
			Input.keyDown = KeyCode.None;
		}
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
	}

	public static class Time { public static float time, deltaTime; public static int frameCount; }
	public static class Debug { public static void Log(object message) => Console.WriteLine(message); }
	public static class Resources { public static void UnloadAsset(Object asset) { } }

	public enum KeyCode { None, Escape }

	public static class Input
	{
		public static KeyCode keyDown;
		public static bool GetKeyDown(KeyCode key) => keyDown == key;
		public static void ResetInputAxes() { }
	}

	public static class Application
	{
		public static bool quitRequested;
		public static string temporaryCachePath = Path.Combine(Path.GetTempPath(), "unity-cache");
		public static void Quit() => quitRequested = true;
	}
}

namespace UnityEngine.UI
{
	public class Button : MonoBehaviour { public bool interactable = true; }
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current;
		public EventSystem() { current = this; }
	}
}
