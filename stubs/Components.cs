// Stand-in for the game engine's (UnityEngine) built-in components: transform, animation, audio,
// camera, colliders, rigidbody, renderer, light, particles and the character controller.
using System.Collections.Generic;

namespace UnityEngine
{
	// Parents' rotation and scale are ignored: world position = parent's world position + localPosition.
	public class Transform : Component
	{
		internal List<Transform> children = new List<Transform>();
		Transform parentTransform;
		public Vector3 localPosition;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Vector3 position
		{
			get { return parent == null ? localPosition : parent.position + localPosition; }
			set { localPosition = parent == null ? value : value - parent.position; }
		}

		public Vector3 localEulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

		// Setting the parent keeps the world position.
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 world = position;
				if (parentTransform != null) parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null) value.children.Add(this);
				position = world;
			}
		}

		// Walks the children by name, inactive ones too.
		public Transform Find (string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				t = t.children.Find(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}

		public void Translate (Vector3 translation) { position += rotation * translation; }
		public Vector3 TransformDirection (Vector3 direction) { return rotation * direction; }
	}

	public class AnimationClip : Object { }

	public class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float speed = 1;
		public float time;
		public WrapMode wrapMode;
	}

	// Plays by name; the playing clip is remembered, no pose is computed.
	public class Animation : Behaviour
	{
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		string playing;
		public AnimationClip clip;

		public AnimationState this[string name] { get { AnimationState s; return states.TryGetValue(name, out s) ? s : null; } }
		public void AddClip (AnimationClip clip, string newName) { states[newName] = new AnimationState { name = newName, clip = clip }; }

		public bool Play () { return clip != null && Play(clip.name); }
		public bool Play (string animation)
		{
			if (this[animation] == null) { Debug.LogError("The animation state " + animation + " could not be played (" + name + ")"); return false; }
			playing = animation;
			return true;
		}
		/// <summary>
		/// Switches at once with no blend, unlike Unity, which fades over fadeLength seconds.
		/// </summary>
		public void CrossFade (string animation, float fadeLength = 0.3f) { Play(animation); }
		public void Stop () { playing = null; }
		public bool isPlaying { get { return playing != null; } }
		public bool IsPlaying (string animation) { return playing == animation; }
	}

	public class AudioClip : Object { }

	// Sounds are printed on the console.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool isPlaying { get; private set; }

		public void Play () { isPlaying = true; Say(clip, "(" + name + ")"); }
		public void Stop () { isPlaying = false; }
		public void PlayOneShot (AudioClip clip) { Say(clip, "(" + name + ")"); }
		public static void PlayClipAtPoint (AudioClip clip, Vector3 position) { Say(clip, "at " + position); }
		static void Say (AudioClip clip, string where) { Debug.Log("Sound: " + (clip ? clip.name : "") + " " + where); }
	}

	public class Camera : Behaviour
	{
		public int cullingMask = -1;
		// The active camera tagged MainCamera.
		public static Camera main
		{
			get
			{
				// The camera's enabled flag is not checked, unlike Unity, which returns only an
				// enabled camera.
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
					if (go.camera) return go.camera;
				return null;
			}
		}
	}

	public class Collider : Behaviour
	{
		public bool isTrigger;
		/// <summary>
		/// Only a Rigidbody on the same object counts, whereas Unity also looks at the parents.
		/// </summary>
		public Rigidbody attachedRigidbody { get { return rigidbody; } }
	}

	public class Rigidbody : Component
	{
		public bool useGravity = true;
		public bool isKinematic;
		public Vector3 velocity;
	}

	public class Renderer : Behaviour { }

	public class Light : Behaviour { }

	public class ParticleSystem : Component
	{
		public bool loop = true;
		public bool isPlaying { get; private set; }
		public void Play () { isPlaying = true; }
	}

	// Moves its transform; the only ground is the plane y = 0.
	public class CharacterController : Collider
	{
		public Vector3 velocity { get; private set; }

		public CollisionFlags Move (Vector3 motion)
		{
			Vector3 from = transform.position, to = from + motion;
			CollisionFlags flags = CollisionFlags.None;
			// Nothing but y = 0 stops the move. Walls and other colliders never give Sides or
			// Above, as they can in Unity.
			if (to.y <= 0) { to.y = 0; flags = CollisionFlags.Below; }
			transform.position = to;
			velocity = Time.deltaTime > 0 ? (to - from) / Time.deltaTime : Vector3.zero;
			return flags;
		}
	}
}
