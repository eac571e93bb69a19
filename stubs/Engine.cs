// Stand-in for the game engine (UnityEngine): scene objects, components, messages, coroutines and
// the frame loop. No rendering and no physics engine: the host (example/) builds the objects,
// delivers touches, keys and triggers, and runs frames with Engine.Step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		public virtual string name { get; set; }

		static bool IsNull (Object o) { return (object) o == null || o.destroyed; }
		public static implicit operator bool (Object o) { return !IsNull(o); }
		public static bool operator == (Object a, Object b) { return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b); }
		public static bool operator != (Object a, Object b) { return !(a == b); }

		// Deep-clones the object with its children and components as "Name(Clone)".
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation)
		{
			GameObject source = original as GameObject ?? ((Component) original).gameObject;
			GameObject copy = source.Clone(null);
			copy.name = source.name + "(Clone)";
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			if (copy.activeInHierarchy) copy.Notify(true);
			return original is GameObject ? copy : copy.components[source.components.IndexOf((Component) original)];
		}

		// The scripts destroy whole objects only.
		public static void Destroy (Object obj)
		{
			// Takes effect at once and sends no OnDestroy, unlike Unity, which destroys at the end
			// of the frame and calls OnDestroy.
			GameObject go = (GameObject) obj;
			if (!go) return;
			if (go.activeInHierarchy) go.Notify(false);
			go.Kill();
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		public string tag = "Untagged";
		public int layer;
		public bool activeSelf { get; private set; }
		public Transform transform;

		public GameObject (string name)
		{
			this.name = name;
			activeSelf = true;
			transform = new Transform { gameObject = this };
			components.Add(transform);
			Engine.objects.Add(this);
		}

		public bool activeInHierarchy { get { return activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public bool active { get { return activeSelf; } set { SetActive(value); } }
		string path { get { return transform.parent == null ? name : transform.parent.gameObject.path + "/" + name; } }

		public void SetActive (bool value)
		{
			if (activeSelf == value) return;
			bool before = activeInHierarchy;
			activeSelf = value;
			if (before != activeInHierarchy) Notify(value);
		}

		// Awake (the first time) and OnEnable, or OnDisable, through this object and its active children.
		internal void Notify (bool on)
		{
			foreach (Component c in components.ToArray()) c.Notify(on);
			foreach (Transform child in transform.children.ToArray())
				if (child.gameObject.activeSelf) child.gameObject.Notify(on);
		}

		internal void Kill ()
		{
			destroyed = true;
			foreach (Component c in components) c.destroyed = true;
			foreach (Transform child in transform.children.ToArray()) child.gameObject.Kill();
			if (transform.parent != null) transform.parent.children.Remove(transform);
			Engine.objects.Remove(this);
		}

		internal GameObject Clone (Transform parent)
		{
			GameObject copy = new GameObject(name) { tag = tag, layer = layer, activeSelf = activeSelf };
			copy.transform.parent = parent;
			copy.transform.localPosition = transform.localPosition;
			copy.transform.rotation = transform.rotation;
			copy.transform.localScale = transform.localScale;
			foreach (Component c in components)
				if (!(c is Transform)) copy.components.Add(c.Copy(copy));
			foreach (Transform child in transform.children) child.gameObject.Clone(copy.transform);
			return copy;
		}

		public Component AddComponent (Type type)
		{
			Component c = (Component) Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			if (activeInHierarchy && !Engine.loading) c.Notify(true);
			return c;
		}
		public T AddComponent<T> () where T : Component { return (T) AddComponent(typeof(T)); }

		public Component GetComponent (Type type) { return components.Find(type.IsInstanceOfType); }
		public Component GetComponent (string type) { return components.Find(c => c.GetType().Name == type); }
		public T GetComponent<T> () where T : Component { return (T) GetComponent(typeof(T)); }

		public void SendMessage (string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		// Calls the method on every component, public or not, with the value or, if it takes none, without.
		public void SendMessage (string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			foreach (Component c in components.ToArray()) received |= Engine.Call(c, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
		}

		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		// Active objects only; a name with "/" is matched against the end of an object's path.
		public static GameObject Find (string name)
		{
			return Engine.objects.Find(go => go.activeInHierarchy && ("/" + go.path).EndsWith("/" + name));
		}
		/// <summary>
		/// An undefined tag gives null here, unlike Unity, which throws for a tag that is not
		/// defined.
		/// </summary>
		public static GameObject FindGameObjectWithTag (string tag) { return Engine.objects.Find(go => go.activeInHierarchy && go.tag == tag); }
		public static GameObject[] FindGameObjectsWithTag (string tag) { return Engine.objects.FindAll(go => go.activeInHierarchy && go.tag == tag).ToArray(); }
	}

	public class Component : Object
	{
		public GameObject gameObject;
		internal bool awake;

		internal void Notify (bool on)
		{
			if (on && !awake) { awake = true; Engine.Call(this, "Awake"); }
			if (!(this is Behaviour) || ((Behaviour) this).enabled) Engine.Call(this, on ? "OnEnable" : "OnDisable");
		}

		internal virtual Component Copy (GameObject owner)
		{
			// MemberwiseClone copies fields as they are, so a field that refers to an object
			// inside the original still points there. Unity instead redirects it to the matching
			// copy.
			Component c = (Component) MemberwiseClone();
			c.gameObject = owner;
			c.awake = false;
			return c;
		}

		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public bool active { get { return gameObject.activeSelf; } set { gameObject.SetActive(value); } }
		public Component GetComponent (Type type) { return gameObject.GetComponent(type); }
		public Component GetComponent (string type) { return gameObject.GetComponent(type); }
		public T GetComponent<T> () where T : Component { return gameObject.GetComponent<T>(); }
		public void SendMessage (string methodName, SendMessageOptions options) { gameObject.SendMessage(methodName, null, options); }
		public void SendMessage (string methodName, object value = null) { gameObject.SendMessage(methodName, value); }

		public Animation animation { get { return gameObject.animation; } }
		public AudioSource audio { get { return gameObject.audio; } }
		public Collider collider { get { return gameObject.collider; } }
		public Renderer renderer { get { return gameObject.renderer; } }
		public Light light { get { return gameObject.light; } }
		public ParticleSystem particleSystem { get { return gameObject.particleSystem; } }
		public Rigidbody rigidbody { get { return gameObject.rigidbody; } }
		public Camera camera { get { return gameObject.camera; } }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		internal override Component Copy (GameObject owner)
		{
			MonoBehaviour m = (MonoBehaviour) base.Copy(owner);
			m.started = false;
			return m;
		}

		// Runs the body at once up to its first yield.
		public Coroutine StartCoroutine (IEnumerator routine) { return Engine.Resume(new Engine.Routine { owner = this, body = routine }); }

		public void Invoke (string methodName, float time) { InvokeRepeating(methodName, time, -1); }
		public void InvokeRepeating (string methodName, float time, float repeatRate)
		{
			Engine.Resume(new Engine.Routine { owner = this, body = Invoker(methodName, time, repeatRate), invoke = true });
		}
		public void CancelInvoke () { Engine.routines.RemoveAll(r => ReferenceEquals(r.owner, this) && r.invoke); }

		IEnumerator Invoker (string methodName, float time, float repeatRate)
		{
			yield return new WaitForSeconds(time);
			while (true)
			{
				Engine.Call(this, methodName);
				if (repeatRate < 0) yield break;
				yield return new WaitForSeconds(repeatRate);
			}
		}
	}

	public class Coroutine { }

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	// The frame loop, the stand-in's own.
	public static class Engine
	{
		internal class Routine { public MonoBehaviour owner; public IEnumerator body; public bool invoke; public int frame; public float until; }

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Routine> routines = new List<Routine>();
		internal static List<Func<bool>> tweens = new List<Func<bool>>();
		internal static double time;
		static int frame;
		internal static bool loading;

		// Loads a scene: the objects that build makes wake together once all are made and set.
		public static void Load (Action build)
		{
			loading = true;
			try { build(); }
			finally { loading = false; }
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null && go.activeInHierarchy) go.Notify(true);
		}

		// Runs frames of 1/60 s: pending Starts, Updates, due coroutines and Invokes, tweens.
		public static void Step (float seconds)
		{
			// Each frame is 1/60 s, and only Start and Update are called. Unlike Unity, there is
			// no FixedUpdate, LateUpdate or OnGUI.
			for (int n = (int) Math.Round(seconds * 60); n > 0; n--)
			{
				frame++;
				Time.deltaTime = Time.timeScale / 60;
				time += Time.deltaTime;
				Input.keys = Input.pressed;
				Input.pressed = new HashSet<KeyCode>();
				foreach (GameObject go in objects.ToArray())
					foreach (Component c in go.components.ToArray())
					{
						MonoBehaviour m = c as MonoBehaviour;
						if (m == null || !m.enabled || !go.activeInHierarchy) continue;
						if (!m.started) { m.started = true; Call(m, "Start"); }
						Call(m, "Update");
					}
				foreach (Routine r in routines.ToArray())
				{
					if (!routines.Contains(r) || r.frame == frame || Time.time < r.until) continue;
					routines.Remove(r);
					// A routine ends here only when its owner is destroyed. Unity also stops
					// coroutines when the object is deactivated.
					if (r.owner) Resume(r);
				}
				tweens.RemoveAll(t => !t());
				Input.keys.Clear();
			}
		}

		// Destroys every object and zeroes time and input.
		public static void Reset ()
		{
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null) Object.Destroy(go);
			objects.Clear();
			routines.Clear();
			tweens.Clear();
			time = 0;
			Time.timeScale = 1;
			Input.pressed.Clear();
		}

		internal static Coroutine Resume (Routine r)
		{
			try
			{
				if (!r.body.MoveNext()) return new Coroutine();
			}
			catch (Exception e) { Debug.LogException(e); return new Coroutine(); }
			WaitForSeconds wait = r.body.Current as WaitForSeconds;
			// Only WaitForSeconds delays a routine; any other value, a Coroutine included, waits
			// one frame. Unity waits for a yielded Coroutine to finish.
			r.until = wait == null ? 0 : Time.time + wait.seconds;
			r.frame = frame;
			routines.Add(r);
			return new Coroutine();
		}

		// Calls a message on a component: false if it has no such method. A method returning
		// IEnumerator runs as a coroutine; an exception is logged and the frame goes on.
		internal static bool Call (Component c, string name, object arg = null)
		{
			MethodInfo m = Array.Find(c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic),
				x => x.Name == name && x.GetParameters().Length <= 1);
			if (m == null) return false;
			try
			{
				IEnumerator routine = m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg }) as IEnumerator;
				if (routine != null) ((MonoBehaviour) c).StartCoroutine(routine);
			}
			catch (Exception e) { Debug.LogException(e is TargetInvocationException ? e.InnerException : e); }
			return true;
		}
	}
}
