// Stand-in for the Unity engine (UnityEngine): Animation, Animator, AudioSource and ParticleSystem keep their state
// (a clip plays until its length has passed by Time.time; particles are counted), and the Android Java bridge is recorded.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Hosts make one with a name and a length: new AnimationClip { name = "open", length = 0.5f }.</summary>
	public class AnimationClip : Object
	{
		public float length { get; set; }
		/// <summary>Host side: the clip's animation events, each a time and the name of the method it calls.</summary>
		internal readonly List<(float time, string function)> Events = new List<(float, string)>();
	}

	public class AnimationState
	{
		internal AnimationState(AnimationClip clip) { length = clip.length; }
		public float length { get; }
	}

	public enum QueueMode { PlayNow = 2 }

	/// <summary>One track: the clip last played runs from its start time until its length has passed.</summary>
	public class Animation : Behaviour
	{
		Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
		string playing;
		float playStart;

		public void AddClip(AnimationClip clip, string newName)
		{
			clips = new Dictionary<string, AnimationClip>(clips) { [newName] = clip };
		}
		public AnimationClip GetClip(string name) { return clips.TryGetValue(name, out var c) ? c : null; }
		public AnimationState this[string name] { get { var c = GetClip(name); return c == null ? null : new AnimationState(c); } }

		public bool Play(string animation)
		{
			if (GetClip(animation) == null)
			{
				Debug.Log("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			playing = animation;
			playStart = Time.time;
			fired = -1f;
			return true;
		}

		float fired;
		/// <summary>After Update, as the engine samples animations: events whose time has come call their method on this object's scripts.</summary>
		internal void FireEvents()
		{
			var c = playing == null ? null : GetClip(playing);
			if (c == null) return;
			float t = Time.time - playStart;
			foreach (var e in c.Events)
				if (e.time > fired && e.time <= t)
					foreach (var mb in go.GetComponents<MonoBehaviour>()) Messages.Send(mb, e.function);
			fired = t;
		}
		public void CrossFade(string animation) { Play(animation); }
		public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue)
		{
			return Play(animation) ? this[animation] : null;
		}
		public void Stop() { playing = null; }
		public void Stop(string name) { if (playing == name) playing = null; }
		public bool IsPlaying(string name)
		{
			var c = playing == name ? GetClip(name) : null;
			return c != null && Time.time < playStart + c.length;
		}
	}

	public struct AnimatorStateInfo
	{
		readonly string state;
		internal AnimatorStateInfo(string state) { this.state = state; }
		public bool IsName(string name) { return state != null && state == name; }
	}

	/// <summary>No state machine: the host sets the current state; SetBool records the parameters.</summary>
	public class Animator : Behaviour
	{
		public string state;
		Dictionary<string, bool> bools = new Dictionary<string, bool>();
		internal IReadOnlyDictionary<string, bool> Bools { get { return bools; } }

		public void SetBool(string name, bool value) { bools = new Dictionary<string, bool>(bools) { [name] = value }; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(state); }
	}

	/// <summary>Hosts make one with a name and a length: new AudioClip { name = "pop", length = 0.3f }.</summary>
	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	/// <summary>Plays its clip from Play until the clip's length has passed at the source's pitch (or on, if it loops).</summary>
	public class AudioSource : Behaviour
	{
		AudioClip _clip;
		float _pitch = 1f;
		bool playing;
		float playStart, playOffset;

		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public int priority { get; set; } = 128;
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public float spread { get; set; }
		public float dopplerLevel { get; set; } = 1f;
		public AudioRolloffMode rolloffMode { get; set; }

		public AudioClip clip
		{
			get { return _clip; }
			set { if (!ReferenceEquals(value, _clip)) playing = false; _clip = value; }
		}
		public float pitch
		{
			get { return _pitch; }
			set { playOffset = Position; playStart = Time.time; _pitch = value; }
		}

		float Position { get { return playing ? playOffset + (Time.time - playStart) * Math.Abs(_pitch) : 0f; } }
		public bool isPlaying { get { return playing && _clip != null && _clip.length > 0f && (loop || Position < _clip.length); } }
		public float time
		{
			get { return isPlaying ? (loop ? Position % _clip.length : Position) : 0f; }
		}

		public void Play()
		{
			if (!enabled || !gameObject.activeInHierarchy) { Debug.Log("Can not play a disabled audio source"); return; }
			playing = _clip != null;
			playStart = Time.time;
			playOffset = 0f;
		}
		public void Stop() { playing = false; }
	}

	public struct ParticleCollisionEvent { public Collider collider { get; internal set; } public Vector3 intersection { get; internal set; } }

	/// <summary>Keeps its particles in a list: Emit adds, Clear removes; no simulation.</summary>
	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 velocity { get; set; }
		}

		Particle[] particles = new Particle[0];
		bool playing;

		public Color startColor { get; set; } = Color.white;
		public bool isPlaying { get { return playing; } }
		public int particleCount { get { return particles.Length; } }

		public void Play() { playing = true; }
		public void Stop() { playing = false; }
		public void Clear() { particles = new Particle[0]; }
		public void Emit(int count)
		{
			if (count <= 0) return;
			var grown = new Particle[particles.Length + count];
			particles.CopyTo(grown, 0);
			particles = grown;
		}
		public int GetParticles(Particle[] particles)
		{
			int n = Math.Min(particles.Length, this.particles.Length);
			Array.Copy(this.particles, particles, n);
			return n;
		}
		public void SetParticles(Particle[] particles, int size)
		{
			size = Math.Max(0, Math.Min(size, particles.Length));
			var kept = new Particle[size];
			Array.Copy(particles, kept, size);
			this.particles = kept;
		}
	}

	/// <summary>Nothing collides here: no collision events.</summary>
	public static class ParticlePhysicsExtensions
	{
		public static int GetSafeCollisionEventSize(this ParticleSystem ps) { return 0; }
		public static int GetCollisionEvents(this ParticleSystem ps, GameObject go, ParticleCollisionEvent[] collisionEvents) { return 0; }
	}

	/// <summary>The Java bridge is only recorded: each call adds "new:", "class:", "Call:", "CallStatic:" or "GetStatic:" and the name to Calls, and is logged.</summary>
	public class AndroidJavaObject
	{
		public static List<string> Calls = new List<string>();
		internal readonly string className;

		public AndroidJavaObject(string className, params object[] args) : this(true, className) { Record("new:" + className); }
		internal AndroidJavaObject(bool proxy, string className) { this.className = className; }

		internal static void Record(string entry)
		{
			Calls.Add(entry);
			Debug.Log("[host] AndroidJava " + entry);
		}
		/// <summary>A returned Java object is a fresh proxy (so calls on it are recorded too); other results are default.</summary>
		static T Result<T>(string name)
		{
			return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(true, name) : default(T);
		}

		public void Call(string methodName, params object[] args) { Record("Call:" + methodName); }
		public T Call<T>(string methodName, params object[] args) { Record("Call:" + methodName); return Result<T>(methodName); }
		public T CallStatic<T>(string methodName, params object[] args) { Record("CallStatic:" + methodName); return Result<T>(methodName); }
		public T GetStatic<T>(string fieldName) { Record("GetStatic:" + fieldName); return Result<T>(fieldName); }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(true, className) { Record("class:" + className); }
	}
}
