// Stand-in for the Unity engine (UnityEngine): objects, components, transforms, messages, coroutines and destruction.
// Unity itself can't run here; this keeps what the game's scripts read back. Host.cs is the host side.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		internal readonly int id = ++nextId;
		internal bool destroyed;
		string _name = "";

		public virtual string name { get { return _name; } set { _name = value ?? ""; } }
		public int GetInstanceID() { return id; }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object other ? this == other : (o == null && destroyed); }
		public override int GetHashCode() { return id; }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			Host.QueueDestroy(obj, Time.time + t);
		}

		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			// This stub marks the root of any object it is given. Unity keeps only root objects,
			// or components on them, and ignores the call for a child with a warning.
			if (go != null) go.transform.root.gameObject.keep = true;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			Array found = Host.Live(type).ToArray();
			Array typed = Array.CreateInstance(type, found.Length);
			found.CopyTo(typed, 0);
			return (Object[])typed;
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			Object copy = Clone(original, null);
			Transform t = (copy as GameObject)?.transform ?? (copy as Component)?.transform;
			if (t != null) { t.position = position; t.rotation = rotation; }
			return (T)copy;
		}
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			Object copy = Clone(original, parent);
			Transform t = (copy as GameObject)?.transform ?? (copy as Component)?.transform;
			if (t != null) { t.position = position; t.rotation = rotation; }
			return (T)copy;
		}

		static Object Clone(Object original, Transform parent)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject ?? (original as Component)?.gameObject;
			if (go == null) return original.CloneAsset();
			var map = new Dictionary<Object, Object>();
			GameObject copy = go.CopyTree(map);
			copy.name = go.name + "(Clone)";
			if (parent != null) copy.transform.SetParent(parent, false);
			copy.transform.localPosition = go.transform.localPosition;
			copy.transform.localRotation = go.transform.localRotation;
			copy.transform.localScale = go.transform.localScale;
			if (parent == null) { copy.transform.position = go.transform.position; copy.transform.rotation = go.transform.rotation; }
			foreach (var pair in map) if (pair.Key is Component c && !(c is Transform)) Cloner.CopyFields(c, (Component)pair.Value, map);
			copy.Awaken();
			return map[original];
		}

		/// <summary>An asset (mesh, material...) copies its fields; references stay shared.</summary>
		internal virtual Object CloneAsset()
		{
			Object copy = (Object)Activator.CreateInstance(GetType(), true);
			Cloner.CopyFields(this, copy, null);
			copy.name = name + "(Clone)";
			return copy;
		}
	}

	static class Cloner
	{
		static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

		static FieldInfo[] Fields(Type type)
		{
			if (cache.TryGetValue(type, out var list)) return list;
			var fields = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(Component); t = t.BaseType)
			{
				bool engine = t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly && !engine) continue;
					if (!engine && (f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || !Serializable(f.FieldType))) continue;
					fields.Add(f);
				}
			}
			return cache[type] = fields.ToArray();
		}

		static bool Serializable(Type t)
		{
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsPointer) return false;
			if (t.IsGenericType && t.GetGenericTypeDefinition() != typeof(List<>)) return false;
			return true;
		}

		internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			foreach (var f in Fields(from.GetType()))
			{
				if (f.IsInitOnly) continue;
				f.SetValue(to, Remap(f.GetValue(from), map));
			}
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			if (value == null || map == null) return value;
			if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : value;
			// Arrays of primitives, and objects that are neither lists nor engine objects, stay
			// shared between the original and the clone here. Field types without the Serializable
			// attribute are copied too. Unity's Instantiate gives the clone its own copies and
			// skips fields it cannot serialize.
			if (value is Array a && !a.GetType().GetElementType().IsPrimitive)
			{
				Array copy = (Array)a.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (var item in list) copy.Add(Remap(item, map));
				return copy;
			}
			return value;
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken, started;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return go.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }

		internal virtual bool IsEnabled { get { return true; } }
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (go != null && awoken && go.activeInHierarchy) Messages.Send(this, value ? "OnEnable" : "OnDisable");
			}
		}
		internal override bool IsEnabled { get { return _enabled; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal readonly List<Routine> routines = new List<Routine>();

		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			// This stub starts the coroutine even when the object is inactive. Unity refuses to
			// start it there and logs an error.
			var r = new Routine(this, routine, null);
			r.Run();
			return r.handle;
		}
		public Coroutine StartCoroutine(string methodName)
		{
			var m = Messages.Find(GetType(), methodName, 0);
			if (m == null) { Debug.Log("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var r = new Routine(this, (IEnumerator)m.Invoke(this, null), methodName);
			r.Run();
			return r.handle;
		}
		public void StopCoroutine(string methodName) { foreach (var r in routines.ToArray()) if (r.methodName == methodName) r.Stop(); }
		public void StopCoroutine(IEnumerator routine) { foreach (var r in routines.ToArray()) if (r.Holds(routine)) r.Stop(); }
		public void StopCoroutine(Coroutine routine) { foreach (var r in routines.ToArray()) if (r.handle == routine) r.Stop(); }
		public void StopAllCoroutines() { foreach (var r in routines.ToArray()) r.Stop(); }
	}

	public class ScriptableObject : Object
	{
		public ScriptableObject() { }
	}

	public sealed class Coroutine { internal bool done; }

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	/// <summary>A running coroutine: a stack of enumerators and what the top one waits for.</summary>
	class Routine
	{
		internal readonly MonoBehaviour owner;
		internal readonly string methodName;
		internal readonly Coroutine handle = new Coroutine();
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal float wakeTime;
		internal bool endOfFrame;
		internal Func<bool> waitUntil;
		internal int resumeFrame;

		internal Routine(MonoBehaviour owner, IEnumerator body, string methodName)
		{
			this.owner = owner;
			this.methodName = methodName;
			stack.Push(body);
		}

		internal bool Holds(IEnumerator e) { return stack.Contains(e); }

		internal void Stop()
		{
			handle.done = true;
			owner.routines.Remove(this);
			Host.routines.Remove(this);
		}

		/// <summary>Runs until the next yield; returns when waiting or done.</summary>
		internal void Run()
		{
			while (stack.Count > 0)
			{
				IEnumerator top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Host.Report(e); more = false; stack.Clear(); break; }
				if (!more) { stack.Pop(); continue; }
				object y = top.Current;
				endOfFrame = false; waitUntil = null; wakeTime = 0; resumeFrame = Time.frameCount + 1;
				if (y is IEnumerator nested) { stack.Push(nested); continue; }
				if (y is WaitForSeconds w) wakeTime = Time.time + w.seconds;
				else if (y is WaitForEndOfFrame) { endOfFrame = true; resumeFrame = Time.frameCount; }
				else if (y is Coroutine c) waitUntil = () => c.done;
				else if (y is AsyncOperation op) waitUntil = () => op.isDone;
				if (!owner.routines.Contains(this)) { owner.routines.Add(this); Host.routines.Add(this); }
				return;
			}
			Stop();
		}

		internal bool Ready(bool atEndOfFrame)
		{
			if (endOfFrame != atEndOfFrame) return false;
			if (Time.frameCount < resumeFrame) return false;
			if (waitUntil != null) return waitUntil();
			return Time.time >= wakeTime - 1e-5f;
		}
	}

	/// <summary>Unity's messages, found by name on the component's class or its base classes.</summary>
	static class Messages
	{
		static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

		internal static MethodInfo Find(Type type, string name, int args)
		{
			if (cache.TryGetValue((type, name, args), out var m)) return m;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
			{
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
				if (m != null) break;
			}
			return cache[(type, name, args)] = m;
		}

		internal static void Send(Component c, string name, params object[] args)
		{
			if (!(c is MonoBehaviour)) return;
			var m = Find(c.GetType(), name, args.Length);
			if (m == null) return;
			try
			{
				object result = m.Invoke(c, args.Length == 0 ? null : args);
				if (result is IEnumerator e && (name == "Start")) ((MonoBehaviour)c).StartCoroutine(e);
			}
			catch (TargetInvocationException e) { Host.Report(e.InnerException); }
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true, keep;
		int _layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			Attach(new Transform());
			Host.objects.Add(this);
		}

		internal GameObject(string name, bool bare) { this.name = name; Host.objects.Add(this); }

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelfValue; } }
		internal bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent) if (!t.go.activeSelfValue) return false;
				return !destroyed;
			}
		}
		public int layer { get { return _layer; } set { _layer = value; } }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (activeInHierarchy) Host.Awaken(c);
			return c;
		}

		internal void Attach(Component c) { c.go = this; components.Add(c); }

		public T GetComponent<T>()
		{
			foreach (var c in components) if (!c.destroyed && c is T t) return t;
			return default(T);
		}
		public Component GetComponent(Type type)
		{
			foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }
		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var found = new List<T>();
			Collect(found, includeInactive);
			return found.ToArray();
		}
		void Collect<T>(List<T> found, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return;
			found.AddRange(GetComponents<T>());
			foreach (var child in transform.children) child.go.Collect(found, includeInactive);
		}

		public void SetActive(bool value)
		{
			if (activeSelfValue == value) return;
			bool was = activeInHierarchy;
			activeSelfValue = value;
			bool now = activeInHierarchy;
			if (was == now) return;
			if (now) Awaken();
			else foreach (var c in Subtree()) { if (c.awoken && c.IsEnabled) Messages.Send(c, "OnDisable"); if (c is MonoBehaviour mb) mb.StopAllCoroutines(); }
		}

		internal IEnumerable<Component> Subtree()
		{
			var list = new List<Component>(components);
			foreach (var child in transform.children.ToArray())
				if (child.go.activeSelfValue) list.AddRange(child.go.Subtree());
			return list;
		}

		/// <summary>Awake (once) and OnEnable for the components of this active tree.</summary>
		internal void Awaken()
		{
			if (!activeInHierarchy) return;
			foreach (var c in Subtree().ToArray()) if (!c.destroyed && c.go.activeInHierarchy) Host.Awaken(c);
		}

		internal GameObject CopyTree(Dictionary<Object, Object> map)
		{
			var copy = new GameObject(name, true);
			copy._layer = _layer;
			copy.activeSelfValue = activeSelfValue;
			map[this] = copy;
			foreach (var c in components)
			{
				if (c.destroyed) continue;
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.Attach(nc);
				map[c] = nc;
			}
			var t = transform;
			copy.transform.localPosition = t.localPosition;
			copy.transform.localRotation = t.localRotation;
			copy.transform.localScale = t.localScale;
			foreach (var child in t.children)
			{
				if (child.go.destroyed) continue;
				var cc = child.go.CopyTree(map);
				cc.transform.SetParent(copy.transform, false);
			}
			return copy;
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform _parent;
		Vector3 _localPosition = Vector3.zero;
		Quaternion _localRotation = Quaternion.identity;
		Vector3 _localScale = Vector3.one;

		internal Transform() { }

		public Transform parent { get { return _parent; } set { SetParent(value, true); } }
		internal Transform root { get { Transform t = this; while (t._parent != null) t = t._parent; return t; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		/// <summary>
		/// A root transform always gives 0 here. In Unity it gives the transform's index among the
		/// scene's root objects.
		/// </summary>
		public int GetSiblingIndex() { return _parent == null ? 0 : _parent.children.IndexOf(this); }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == _parent) return; // the same parent: nothing moves, the sibling index stays
			Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
			bool wasActive = go.activeInHierarchy;
			if (_parent != null) _parent.children.Remove(this);
			_parent = p;
			if (p != null) p.children.Add(this);
			if (worldPositionStays)
			{
				position = pos; rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				_localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			// Only the change from inactive to active is handled. Moving under an inactive parent
			// sends no OnDisable and leaves coroutines running, unlike Unity, which disables the
			// moved subtree.
			if (!wasActive && go.activeInHierarchy) go.Awaken();
		}
		static float Div(float a, float b) { return b == 0f ? a : a / b; }

		public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
		public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }
		public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }

		public Vector3 position
		{
			get { return _parent == null ? _localPosition : _parent.localToWorldMatrix.MultiplyPoint3x4(_localPosition); }
			set { _localPosition = _parent == null ? value : _parent.worldToLocalMatrix.MultiplyPoint3x4(value); }
		}
		public Quaternion rotation
		{
			get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
			set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}
		internal Vector3 lossyScale { get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); } }

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return _localRotation.eulerAngles; } set { _localRotation = Quaternion.Euler(value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(_localPosition, _localRotation, _localScale);
				return _parent == null ? local : _parent.localToWorldMatrix * local;
			}
		}
		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }
		public Vector3 TransformPoint(Vector3 p) { return localToWorldMatrix.MultiplyPoint3x4(p); }
		public Vector3 InverseTransformPoint(Vector3 p) { return worldToLocalMatrix.MultiplyPoint3x4(p); }
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

		public void Rotate(Vector3 eulers) { _localRotation = _localRotation * Quaternion.Euler(eulers); }
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
	}
}
