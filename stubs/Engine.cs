// Stand-in for the Unity engine (UnityEngine, UnityEngine.AI, UnityEngine.SceneManagement): objects with fake null,
// components, the transform hierarchy, Instantiate and Destroy, the frame loop with coroutines, agents, audio,
// animator parameters and scene loading. Only what src/ and the start use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

namespace UnityEngine {
	public class Object {
		public virtual string name { get; set; }
		internal bool dead;
		static List<(Object obj, float time)> destroys = new List<(Object, float)>();

		static bool IsNull(Object o) => ReferenceEquals(o, null) || o.dead;
		public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);
		public override string ToString() => name + " (" + GetType().FullName + ")";

		internal virtual void Kill() {
			dead = true;
		}

		public static void Destroy(Object obj, float t = 0) {
			destroys.Add((obj, Time.time + t));
		}

		internal static void DestroyDue() {
			var due = destroys.FindAll(d => d.time <= Time.time);
			destroys.RemoveAll(d => d.time <= Time.time);
			foreach (var d in due) {
				if (d.obj) d.obj.Kill();
			}
		}

		public static GameObject Instantiate(GameObject original) => Instantiate(original, original.transform.position, original.transform.rotation);

		// A deep copy; references to the original's parts point into the copy.
		public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) {
			var map = new Dictionary<Object, Object>();
			GameObject copy = Copy(original, null, map);
			foreach (Object o in map.Values) {
				for (Type t = o.GetType(); t != typeof(Object); t = t.BaseType) {
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (f.GetValue(o) is Object v && map.ContainsKey(v)) f.SetValue(o, map[v]);
					}
				}
			}
			copy.name += "(Clone)";
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			copy.Awaken();
			return copy;
		}

		static GameObject Copy(GameObject o, Transform parent, Dictionary<Object, Object> map) {
			GameObject c = new GameObject(o.name) { tag = o.tag, layer = o.layer, active = o.active };
			c.transform.SetParent(parent);
			c.transform.localPosition = o.transform.localPosition;
			c.transform.localRotation = o.transform.localRotation;
			c.transform.localScale = o.transform.localScale;
			map[o] = c;
			map[o.transform] = c.transform;
			foreach (Component k in o.components.Skip(1)) {
				Component n = (Component)k.MemberwiseClone();
				if (n is MonoBehaviour b) b.awoken = b.started = false;
				c.components.Add(n);
				map[k] = n;
			}
			foreach (Transform child in o.transform.children) {
				Copy(child.gameObject, c.transform, map);
			}
			return c;
		}
	}

	public class GameObject : Object {
		internal static List<GameObject> all = new List<GameObject>();
		public Transform transform;
		public string tag = "Untagged";
		public int layer;
		internal bool active = true;
		internal List<Component> components = new List<Component>();

		public GameObject(string name) {
			this.name = name;
			transform = new Transform { gameObject = this };
			components.Add(transform);
			all.Add(this);
		}

		public bool activeSelf => active;
		public bool activeInHierarchy => active && !dead && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		/// <summary>
		/// SetActive and enabled send no OnEnable or OnDisable in this stub, unlike Unity;
		/// activating only calls Awake where it has not run.
		/// </summary>
		public void SetActive(bool value) {
			active = value;
			if (value) Awaken();
		}

		public T AddComponent<T>() where T : Component, new() {
			T c = new T { gameObject = this };
			components.Add(c);
			if (!SceneManager.loading) Awaken();
			return c;
		}

		public T GetComponent<T>() where T : Component => components.Find(c => c is T && !c.dead) as T;

		internal List<GameObject> Tree() => transform.children.SelectMany(c => c.gameObject.Tree()).Prepend(this).ToList();

		internal void Awaken() {
			foreach (GameObject g in Tree()) {
				foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList()) {
					if (g.activeInHierarchy && !b.awoken) {
						b.awoken = true;
						b.Call("Awake");
					}
				}
			}
		}

		/// <summary>
		/// Destroying sends no OnDestroy here, unlike Unity.
		/// </summary>
		internal override void Kill() {
			foreach (GameObject g in Tree()) {
				g.dead = true;
				all.Remove(g);
				g.components.ForEach(c => c.dead = true);
			}
			transform.SetParent(null);
		}
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }

		public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

		public T[] GetComponentsInChildren<T>() where T : Component {
			return gameObject.Tree().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
		}

		public void SendMessage(string method, object value, SendMessageOptions options) {
			foreach (MonoBehaviour b in gameObject.components.OfType<MonoBehaviour>().ToList()) {
				b.Call(method, value);
			}
		}
	}

	public enum SendMessageOptions { DontRequireReceiver }

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started;
		const BindingFlags Methods = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		class Routine {
			public MonoBehaviour owner;
			public IEnumerator steps;
			public float wake;
			public int frame;
		}
		static List<Routine> routines = new List<Routine>();

		internal void Call(string method, params object[] args) {
			MethodInfo m = GetType().GetMethod(method, Methods);
			if (m == null) return;
			try {
				m.Invoke(this, m.GetParameters().Length == 0 ? null : args);
			} catch (TargetInvocationException e) {
				Debug.LogError(e.InnerException);
			}
		}

		public void StartCoroutine(string method) {
			Routine r = new Routine { owner = this, steps = (IEnumerator)GetType().GetMethod(method, Methods).Invoke(this, null) };
			routines.Add(r);
			Step(r);
		}

		public void StopAllCoroutines() {
			routines.RemoveAll(r => ReferenceEquals(r.owner, this));
		}

		static void Step(Routine r) {
			if (!r.steps.MoveNext()) {
				routines.Remove(r);
				return;
			}
			r.frame = Time.frameCount;
			// Only WaitForSeconds delays a step; any other yielded value, even a nested coroutine,
			// resumes next frame, whereas Unity waits for a nested coroutine to finish.
			r.wake = Time.time + (r.steps.Current is WaitForSeconds w ? w.seconds : 0);
		}

		internal static void RunRoutines() {
			foreach (Routine r in routines.ToList()) {
				if (!r.owner.gameObject.activeInHierarchy) {
					routines.Remove(r);
				} else if (routines.Contains(r) && Time.frameCount > r.frame && Time.time >= r.wake) {
					Step(r);
				}
			}
		}
	}

	public class WaitForSeconds {
		internal float seconds;

		public WaitForSeconds(float seconds) {
			this.seconds = seconds;
		}
	}

	// Unity's frame, in its order. The host calls Frame once a frame.
	public static class PlayerLoop {
		static float physicsTime;

		public static void Frame() {
			Time.frameCount++;
			Time.time += Time.deltaTime;
			Send("Start", b => !b.started && (b.started = true));
			while (physicsTime + Time.fixedDeltaTime <= Time.time) {
				physicsTime += Time.fixedDeltaTime;
				Send("FixedUpdate");
				Physics.Step();
			}
			Send("Update");
			MonoBehaviour.RunRoutines();
			Live<NavMeshAgent>().ForEach(a => a.Step());
			Send("LateUpdate");
			Object.DestroyDue();
			SceneManager.LoadPending();
		}

		internal static List<T> Live<T>() where T : Component {
			return GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().Where(c => !(c is Behaviour b) || b.enabled).ToList();
		}

		static void Send(string message, Func<MonoBehaviour, bool> first = null) {
			foreach (MonoBehaviour b in Live<MonoBehaviour>()) {
				if (!b.dead && b.enabled && b.gameObject.activeInHierarchy && (first == null ? b.started : first(b))) b.Call(message);
			}
		}
	}

	public static class Time {
		/// <summary>
		/// deltaTime stays at 1/60 s and smoothDeltaTime equals it, where Unity measures and
		/// smooths real frame times.
		/// </summary>
		public static float time, deltaTime = 1 / 60f, fixedDeltaTime = 0.02f;
		public static int frameCount;
		public static float smoothDeltaTime => deltaTime;
	}

	public static class Random {
		static System.Random random = new System.Random();

		public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);

		public static Vector3 insideUnitSphere {
			get {
				Vector3 v;
				do {
					v = new Vector3(Range(-1, 1), Range(-1, 1), Range(-1, 1));
				} while (v.sqrMagnitude > 1);
				return v;
			}
		}

		// Uniform over all rotations.
		public static Quaternion rotation {
			get {
				float u = Range(0, 1), a = Range(0, 2 * MathF.PI), b = Range(0, 2 * MathF.PI);
				float s = MathF.Sqrt(1 - u), t = MathF.Sqrt(u);
				return new Quaternion(s * MathF.Sin(a), s * MathF.Cos(a), t * MathF.Sin(b), t * MathF.Cos(b));
			}
		}
	}

	public static class Debug {
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogError(object message) => Console.WriteLine("Error: " + message);
		/// <summary>
		/// Prints the endpoints instead of drawing; color and duration are ignored.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) => Console.WriteLine($"Line {start} -> {end}");
	}

	public static class QualitySettings {
		public static int antiAliasing = 2;
	}

	public enum KeyCode { D = 100 }

	public static class Input {
		// The headset has no keyboard.
		public static bool GetKeyDown(KeyCode key) => false;
	}

	public class Renderer : Behaviour {
	}

	public class SpriteRenderer : Renderer {
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class Sprite : Object {
	}

	public class AudioClip : Object {
		/// <summary>
		/// A plain field that stays 0 unless set, where Unity reads it from the clip's audio data.
		/// </summary>
		public float length;
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1, pitch = 1;
		public bool isPlaying { get; private set; }

		/// <summary>
		/// Prints a line instead of playing, and isPlaying stays true until Stop, where Unity
		/// clears it once the clip ends.
		/// </summary>
		public void Play() {
			isPlaying = true;
			Console.WriteLine($"Sound {clip.name} at {transform.position} volume {volume} pitch {pitch}");
		}

		public void Stop() {
			isPlaying = false;
		}
	}

	public class Animator : Behaviour {
		public float speed = 1;
		public Dictionary<string, float> parameters = new Dictionary<string, float>();

		public void SetFloat(string name, float value) {
			parameters[name] = value;
		}

		/// <summary>
		/// The trigger stays at 1, where Unity clears a trigger once a transition consumes it.
		/// </summary>
		public void SetTrigger(string name) {
			parameters[name] = 1;
		}
	}

	public class Transform : Component {
		internal Transform p;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition, localScale = Vector3.one;
		public Quaternion localRotation = Quaternion.identity;

		// Setting the parent keeps the world pose.
		public Transform parent {
			get => p;
			set {
				Vector3 pos = position, scale = lossyScale;
				Quaternion rot = rotation;
				SetParent(value);
				position = pos;
				rotation = rot;
				localScale = p ? Divide(scale, p.lossyScale) : scale;
			}
		}

		internal void SetParent(Transform value) {
			p?.children.Remove(this);
			p = value;
			p?.children.Add(this);
		}

		static Vector3 Divide(Vector3 a, Vector3 b) => new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);
		Vector3 lossyScale => p ? Vector3.Scale(p.lossyScale, localScale) : localScale;

		public Vector3 position {
			get => p ? p.TransformPoint(localPosition) : localPosition;
			set => localPosition = p ? p.InverseTransformPoint(value) : value;
		}

		public Quaternion rotation {
			get => p ? p.rotation * localRotation : localRotation;
			set => localRotation = p ? Quaternion.Inverse(p.rotation) * value : value;
		}

		public Vector3 forward {
			get => rotation * Vector3.forward;
			set => rotation = Quaternion.LookRotation(value);
		}

		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];

		public Vector3 TransformPoint(Vector3 v) {
			v = localPosition + localRotation * Vector3.Scale(localScale, v);
			return p ? p.TransformPoint(v) : v;
		}

		public Vector3 InverseTransformPoint(Vector3 v) {
			if (p) v = p.InverseTransformPoint(v);
			return Divide(Quaternion.Inverse(localRotation) * (v - localPosition), localScale);
		}

		public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
		public Vector3 TransformVector(Vector3 vector) => TransformPoint(vector) - position;
		public void LookAt(Vector3 worldPosition) => forward = worldPosition - position;
		public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);
	}
}

namespace UnityEngine.AI {
	// Walks straight to its destination, facing where it walks.
	public class NavMeshAgent : Behaviour {
		/// <summary>
		/// angularSpeed is never read: the agent faces its walk direction at once and moves at full
		/// speed without acceleration, unlike Unity.
		/// </summary>
		public float speed = 3.5f, angularSpeed = 120;
		public Vector3 velocity;
		Vector3 destination;

		public bool SetDestination(Vector3 target) {
			destination = target;
			return true;
		}

		internal void Step() {
			Vector3 to = destination - transform.position;
			to.y = 0;
			float step = speed * Time.deltaTime;
			velocity = to.magnitude > step ? to.normalized * speed : Vector3.zero;
			transform.position += to.magnitude > step ? velocity * Time.deltaTime : to;
			if (to.sqrMagnitude > 1e-6f) transform.forward = to;
		}
	}
}

namespace UnityEngine.SceneManagement {
	public static class SceneManager {
		// The build settings: the code that builds each scene, by index.
		public static List<Action> scenes = new List<Action>();
		internal static bool loading;
		static int pending = -1;

		public static void LoadScene(int sceneBuildIndex) {
			pending = sceneBuildIndex;
		}

		// Clears the scene, builds the pending one, then wakes it.
		internal static void LoadPending() {
			if (pending < 0) return;
			int index = pending;
			pending = -1;
			GameObject.all.Where(g => !g.transform.parent).ToList().ForEach(g => g.Kill());
			loading = true;
			scenes[index]();
			loading = false;
			GameObject.all.Where(g => !g.transform.parent).ToList().ForEach(g => g.Awaken());
		}
	}
}
