// Stand-in for the Unity engine (namespace UnityEngine). Unity is a host program that is not
// rebuilt here: this file holds only the engine members that the game's scripts, the start and the
// tests call, and the host's frame loop (Engine), so that the scripts run outside Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool isDestroyed;

		// As in Unity, a destroyed object converts to false and compares equal to null.
		public static implicit operator bool (Object o) { return !ReferenceEquals (o, null) && !o.isDestroyed; }

		public static bool operator == (Object a, Object b)
		{
			bool aAlive = a, bAlive = b;
			return aAlive && bAlive ? ReferenceEquals (a, b) : aAlive == bAlive;
		}

		public static bool operator != (Object a, Object b) { return !(a == b); }

		public override bool Equals (object other) { return other is Object o ? this == o : other == null && !this; }

		public override int GetHashCode () { return base.GetHashCode (); }

		public static void Destroy (Object o)
		{
			if (o is GameObject gameObject) {
				foreach (var component in gameObject.components) component.isDestroyed = true;
				Engine.objects.Remove (gameObject);
			}
			o.isDestroyed = true;
		}

		// There are no scene changes here, so every object already outlives the scene.
		public static void DontDestroyOnLoad (Object o) { }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component> ();

		public Transform transform { get; }
		public bool activeSelf { get; private set; } = true;

		public GameObject (string name)
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			components.Add (transform);
			Engine.objects.Add (this);
		}

		public T AddComponent<T> () where T : Component, new()
		{
			var component = new T { gameObject = this };
			components.Add (component);
			if (activeSelf) Engine.Awake (component);
			return component;
		}

		public T GetComponent<T> () where T : Component
		{
			foreach (var component in components)
				if (component is T found) return found;
			return null;
		}

		public T GetComponentInParent<T> () where T : Component
		{
			for (var t = transform; t != null; t = t.parent) {
				var found = t.gameObject.GetComponent<T> ();
				if (found) return found;
			}
			return null;
		}

		// An object activated for the first time gets its Awake then, as in Unity.
		public void SetActive (bool value)
		{
			activeSelf = value;
			if (value)
				foreach (var component in components.ToArray ()) Engine.Awake (component);
		}

		public void SendMessage (string methodName, object value)
		{
			foreach (var component in components.ToArray ())
				if (component is MonoBehaviour behaviour) Engine.Call (behaviour, methodName, value);
		}
	}

	public class Component : Object
	{
		internal bool isAwake;

		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T> () where T : Component { return gameObject.GetComponent<T> (); }
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Transform parent;
		private Vector3 forwardAxis = new Vector3 (0, 0, 1);

		public Vector3 forward { get { return forwardAxis; } set { forwardAxis = value.normalized; } }
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public float magnitude { get { return (float)Math.Sqrt (x * x + y * y + z * z); } }
		public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : new Vector3 (); } }

		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator * (Vector3 a, float d) { return new Vector3 (a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator / (Vector3 a, float d) { return new Vector3 (a.x / d, a.y / d, a.z / d); }
		// As in Unity, vectors closer than 1e-5 are equal.
		public static bool operator == (Vector3 a, Vector3 b) { return (a - b).magnitude < 1e-5f; }
		public static bool operator != (Vector3 a, Vector3 b) { return !(a == b); }
		public override bool Equals (object other) { return other is Vector3 v && this == v; }
		public override int GetHashCode () { return (x, y, z).GetHashCode (); }
		public override string ToString () { return string.Format ("({0:F2}, {1:F2}, {2:F2})", x, y, z); }

		public static Vector3 MoveTowards (Vector3 current, Vector3 target, float maxDistanceDelta)
		{
			Vector3 toTarget = target - current;
			float distance = toTarget.magnitude;
			return distance <= maxDistanceDelta ? target : current + toTarget / distance * maxDistanceDelta;
		}
	}

	public class MonoBehaviour : Component
	{
		internal bool isStarted;

		public void StartCoroutine (IEnumerator routine) { Engine.StartCoroutine (this, routine); }

		public void StopAllCoroutines () { Engine.StopCoroutines (this); }

		public void Invoke (string methodName, float time) { Engine.invokes.Add ((this, methodName, Time.time + time)); }
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitUntil
	{
		internal readonly Func<bool> predicate;
		public WaitUntil (Func<bool> predicate) { this.predicate = predicate; }
	}

	/// <summary>
	/// Not Unity API: the host's part, for the start and the tests. Step runs one frame: Start for
	/// behaviours not yet started, Update for active ones, due Invokes, then due coroutines. A
	/// script's exception is logged with its stack and the frame goes on.
	/// </summary>
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject> ();
		internal static readonly List<(MonoBehaviour behaviour, string methodName, float time)> invokes = new List<(MonoBehaviour, string, float)> ();
		static readonly List<Routine> routines = new List<Routine> ();
		static int frameCount;

		class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator body;
			public Func<bool> isDue;
			public int frame;
		}

		public static void Step (float deltaTime)
		{
			frameCount++;
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;

			foreach (var behaviour in Behaviours ())
				if (!behaviour.isStarted) { behaviour.isStarted = true; Call (behaviour, "Start"); }
			foreach (var behaviour in Behaviours ())
				if (behaviour.isStarted && behaviour) Call (behaviour, "Update");
			foreach (var invoke in invokes.ToArray ())
				if (invoke.time <= Time.time) { invokes.Remove (invoke); if (invoke.behaviour) Call (invoke.behaviour, invoke.methodName); }
			foreach (var routine in routines.ToArray ())
				if (routine.frame < frameCount && routines.Contains (routine)) Resume (routine);
		}

		/// <summary>Removes every object and everything pending, for the tests.</summary>
		public static void Clear ()
		{
			foreach (var gameObject in objects.ToArray ()) Object.Destroy (gameObject);
			invokes.Clear ();
			routines.Clear ();
			Time.time = 0;
		}

		static List<MonoBehaviour> Behaviours ()
		{
			var behaviours = new List<MonoBehaviour> ();
			foreach (var gameObject in objects.ToArray ())
				if (gameObject.activeSelf)
					foreach (var component in gameObject.components)
						if (component is MonoBehaviour behaviour && behaviour.isAwake && behaviour) behaviours.Add (behaviour);
			return behaviours;
		}

		internal static void Awake (Component component)
		{
			if (component.isAwake) return;
			component.isAwake = true;
			if (component is MonoBehaviour behaviour) Call (behaviour, "Awake");
		}

		internal static void Call (MonoBehaviour behaviour, string methodName, params object[] args)
		{
			var method = behaviour.GetType ().GetMethod (methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method == null) return;
			try {
				method.Invoke (behaviour, method.GetParameters ().Length == 0 ? null : args);
			} catch (TargetInvocationException e) {
				Debug.LogError (e.InnerException);
			}
		}

		internal static void StartCoroutine (MonoBehaviour owner, IEnumerator body)
		{
			var routine = new Routine { owner = owner, body = body, isDue = () => true };
			routines.Add (routine);
			Resume (routine);
		}

		// A coroutine that stops itself runs on to its next yield, as in the engine, and no further.
		internal static void StopCoroutines (MonoBehaviour owner) { routines.RemoveAll (routine => routine.owner == owner); }

		// Runs the coroutine on to its next yield once what it waits for is due: null waits one
		// frame, WaitForSeconds that much game time, WaitUntil until its predicate holds.
		static void Resume (Routine routine)
		{
			try {
				if (!routine.owner) { routines.Remove (routine); return; }
				if (!routine.isDue ()) return;
				if (!routine.body.MoveNext ()) { routines.Remove (routine); return; }
				object instruction = routine.body.Current;
				float wakeTime = Time.time + (instruction is WaitForSeconds wait ? wait.seconds : 0);
				routine.isDue = instruction is WaitUntil until ? until.predicate : () => Time.time >= wakeTime;
				routine.frame = frameCount;
			} catch (Exception e) {
				routines.Remove (routine);
				Debug.LogError (e);
			}
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
	}

	public static class Debug
	{
		public static void Log (object message) { Console.WriteLine (message ?? "Null"); }
		public static void LogError (object message) { Console.WriteLine ("ERROR: " + (message ?? "Null")); }
	}

	/// <summary>Kept in memory for the run; DeleteAll empties it, for the tests.</summary>
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> values = new Dictionary<string, object> ();

		public static string GetString (string key, string defaultValue = "") { return values.TryGetValue (key, out var v) && v is string s ? s : defaultValue; }
		public static void SetString (string key, string value) { values[key] = value; }
		public static int GetInt (string key, int defaultValue = 0) { return values.TryGetValue (key, out var v) && v is int i ? i : defaultValue; }
		public static void SetInt (string key, int value) { values[key] = value; }
		public static void DeleteAll () { values.Clear (); }
	}

	public static class Random
	{
		static readonly System.Random random = new System.Random ();

		/// <summary>The maximum is excluded.</summary>
		public static int Range (int min, int max) { return max <= min ? min : random.Next (min, max); }
	}

	public static class SystemInfo
	{
		/// <summary>Stable on one machine: derived from its name.</summary>
		public static string deviceUniqueIdentifier { get; } =
			Convert.ToHexString (SHA1.HashData (Encoding.UTF8.GetBytes (Environment.MachineName))).ToLowerInvariant ();
	}

	/// <summary>
	/// The local user signs in only when the environment setting UNITY_SOCIAL_USER names the user;
	/// otherwise Authenticate fails.
	/// </summary>
	public static class Social
	{
		public static ILocalUser localUser { get; } = new LocalUser ();

		class LocalUser : ILocalUser
		{
			public bool authenticated { get; private set; }
			public string userName { get; private set; }

			public void Authenticate (Action<bool> callback)
			{
				userName = Environment.GetEnvironmentVariable ("UNITY_SOCIAL_USER");
				authenticated = !string.IsNullOrEmpty (userName);
				callback (authenticated);
			}
		}
	}

	[AttributeUsage (AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public void Play () { isPlaying = true; Debug.Log ("PARTICLES " + gameObject.name + " AT " + transform.position + " FACING " + transform.forward); }
	}

	public class AudioSource : Component
	{
		public bool isPlaying { get; private set; }
		public void Play () { isPlaying = true; Debug.Log ("AUDIO " + gameObject.name); }
	}

	public class Collider2D : Component { }

	public static class JsonUtility
	{
		public static T FromJson<T> (string json) { return JsonSerializer.Deserialize<T> (json, new JsonSerializerOptions { IncludeFields = true }); }
	}
}

namespace UnityEngine.UI
{
	public class Text : Component
	{
		public string text = "";
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		void Authenticate (Action<bool> callback);
		bool authenticated { get; }
		string userName { get; }
	}
}
