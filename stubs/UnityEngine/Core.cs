// Stand-in for the Unity engine's object model: Object, GameObject, Component, MonoBehaviour, Transform,
// coroutines, Instantiate/Destroy and the frame loop (Engine), headless, with only what the scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }

	public class Object
	{
		[NonSerialized] internal bool destroyed;
		[NonSerialized] string _name = "";
		static int nextId = 1;
		[NonSerialized] readonly int id = nextId++;

		public virtual string name { get { return _name; } set { _name = value; } }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool la = Alive(a), lb = Alive(b);
			if (!la || !lb) return la == lb;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return Alive(o); }
		public override bool Equals(object o) { return o is Object u ? this == u : (o == null && !Alive(this)); }
		public override int GetHashCode() { return id; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (Alive(obj)) Engine.destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }
		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object obj)
		{
			var go = obj as GameObject ?? (obj as Component)?.gameObject;
			// Here a child object marks its whole root to be kept across loads. Unity accepts only
			// root objects (or components on them) and logs a warning for any other.
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}

		/// <summary>
		/// Anything other than a GameObject or a component comes back as the same object here, not
		/// a copy. Unity's Instantiate copies any Object.
		/// </summary>
		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null); }
		public static Object Instantiate(Object original) { return Engine.Clone(original, null); }

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		public static Object[] FindObjectsOfType(Type type)
		{
			var list = new List<Object>();
			foreach (var go in Engine.SceneObjects().Where(g => g.activeInHierarchy))
			{
				if (type.IsAssignableFrom(typeof(GameObject))) list.Add(go);
				list.AddRange(go.components.Where(c => type.IsInstanceOfType(c)));
			}
			return list.ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal List<Component> components = new List<Component>();
		[NonSerialized] internal bool isPrefab;
		[NonSerialized] internal bool keepOnLoad;
		[NonSerialized] bool _active = true;
		public string tag = "Untagged";
		public int layer;
		internal event Action Destroyed;
		internal void RaiseDestroyed() { var d = Destroyed; Destroyed = null; d?.Invoke(); }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components) : this(name, false, components) { }
		internal GameObject(string name, bool ui, params Type[] types)
		{
			this.name = name;
			var tr = ui || types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
			tr.gameObject = this;
			this.components.Add(tr);
			isPrefab = Engine.buildingPrefab;
			if (!isPrefab) Engine.allObjects.Add(this);
			foreach (var t in types) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return _active; } }
		public bool activeInHierarchy { get { return _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		internal bool inScene { get { return !destroyed && !transform.root.gameObject.isPrefab; } }

		public void SetActive(bool value)
		{
			if (_active == value) return;
			var before = Behaviours(true).Where(b => b.gameObject.activeInHierarchy).ToList();
			_active = value;
			if (!inScene) return;
			if (value) Engine.Wake(this);
			else foreach (var b in before) Engine.Disable(b);
		}

		internal IEnumerable<GameObject> Hierarchy()
		{
			yield return this;
			foreach (var c in transform.children.ToList()) foreach (var g in c.gameObject.Hierarchy()) yield return g;
		}
		internal IEnumerable<MonoBehaviour> Behaviours(bool children)
		{
			return (children ? Hierarchy() : new[] { this }).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			c.name = name;
			Engine.FillSerialized(c);
			components.Add(c);
			if (c is MonoBehaviour mb && inScene && activeInHierarchy && !Engine.loading) Engine.Awake(mb);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
		public Component GetComponent(string type) { return components.FirstOrDefault(c => c.GetType().Name == type && !c.destroyed); }
		public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }
		public Component[] GetComponents(Type type) { return components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray(); }

		public T GetComponentInChildren<T>(bool includeInactive = false) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component GetComponentInChildren(Type type, bool includeInactive = false) { return GetComponentsInChildren(type, includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			return Hierarchy().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.GetComponents(type)).ToArray();
		}
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
		public Component GetComponentInParent(Type type) { return GetComponentsInParent(type, false).FirstOrDefault(); }
		public T[] GetComponentsInParent<T>(bool includeInactive = false) { return GetComponentsInParent(typeof(T), includeInactive).Cast<T>().ToArray(); }
		public Component[] GetComponentsInParent(Type type, bool includeInactive = false)
		{
			var list = new List<Component>();
			for (var t = transform; t != null; t = t.parent)
				if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents(type));
			return list.ToArray();
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null); }
		/// <summary>
		/// A method that no behaviour has is skipped silently here. Unity's SendMessage by default
		/// logs an error when nothing receives the message.
		/// </summary>
		public void SendMessage(string methodName, object value)
		{
			foreach (var b in components.OfType<MonoBehaviour>().ToList()) Engine.Send(b, methodName, value, true);
		}

		public static GameObject Find(string name)
		{
			var active = Engine.SceneObjects().Where(g => g.activeInHierarchy);
			if (!name.Contains("/")) return active.FirstOrDefault(g => g.name == name);
			var parts = name.Trim('/').Split('/');
			var roots = active.Where(g => g.transform.parent == null && g.name == parts[0]);
			if (!name.StartsWith("/")) roots = active.Where(g => g.name == parts[0]);
			foreach (var r in roots)
			{
				var t = r.transform.Find(string.Join("/", parts.Skip(1)));
				if (parts.Length == 1) return r;
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}
		/// <summary>
		/// Gives an empty object named after the primitive type. Unity's primitive also comes with
		/// a mesh filter, a renderer and a collider.
		/// </summary>
		public static GameObject CreatePrimitive(PrimitiveType type) { return new GameObject(type.ToString()); }
		/// <summary>
		/// A tag that no active object carries gives null, or an empty array below. Unity throws
		/// when the tag is not defined.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.SceneObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray(); }
	}

	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

	public class Component : Object
	{
		[NonSerialized] internal GameObject _gameObject;
		public GameObject gameObject { get { return _gameObject; } internal set { _gameObject = value; } }
		public Transform transform { get { return _gameObject.transform; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public override string name { get { return _gameObject != null ? _gameObject.name : base.name; } set { if (_gameObject != null) _gameObject.name = value; else base.name = value; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
		public Component[] GetComponents(Type type) { return gameObject.GetComponents(type); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }
		public Component GetComponentInChildren(Type type, bool includeInactive = false) { return gameObject.GetComponentInChildren(type, includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return gameObject.GetComponentsInChildren(type, includeInactive); }
		public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
		public Component GetComponentInParent(Type type) { return gameObject.GetComponentInParent(type); }
		public T[] GetComponentsInParent<T>(bool includeInactive = false) { return gameObject.GetComponentsInParent<T>(includeInactive); }
		public Component[] GetComponentsInParent(Type type, bool includeInactive = false) { return gameObject.GetComponentsInParent(type, includeInactive); }
		public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }
	}

	public class Behaviour : Component
	{
		[NonSerialized] bool _enabled = true;
		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (this is MonoBehaviour mb && mb.awoken && gameObject.activeInHierarchy)
				{
					if (value) Engine.Send(mb, "OnEnable", null, false); else Engine.Disable(mb, true);
				}
			}
		}
		public bool isActiveAndEnabled { get { return _enabled && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, started;
		[NonSerialized] internal List<Coroutine> coroutines = new List<Coroutine>();


		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var co = new Coroutine(this, routine);
			if (!isActiveAndEnabled && !(awoken && gameObject.activeInHierarchy))
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return co;
			}
			coroutines.Add(co);
			co.Step();
			return co;
		}
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = Engine.FindMethod(GetType(), methodName);
			var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			var co = StartCoroutine(routine);
			co.methodName = methodName;
			return co;
		}
		public void StopCoroutine(string methodName) { foreach (var c in coroutines.Where(c => c.methodName == methodName).ToList()) c.Stop(); }
		public void StopCoroutine(IEnumerator routine) { foreach (var c in coroutines.Where(c => c.routine == routine).ToList()) c.Stop(); }
		public void StopCoroutine(Coroutine routine) { routine?.Stop(); }
		public void StopAllCoroutines() { foreach (var c in coroutines.ToList()) c.Stop(); }
	}

	public class YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal string methodName;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object waitFor;
		float resumeAt;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
			stack.Push(routine);
		}

		internal void Stop() { done = true; owner.coroutines.Remove(this); }

		internal bool Ready(bool endOfFrame)
		{
			if (done) return false;
			if (waitFor is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (waitFor is WaitForSeconds) return Time.time >= resumeAt;
			if (waitFor is Coroutine c) return c.done;
			if (waitFor is CustomYieldInstruction y) return !y.keepWaiting;
			return true;
		}

		internal void Step()
		{
			while (!done)
			{
				var top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Engine.Report(e); Stop(); return; }
				if (!more)
				{
					stack.Pop();
					if (stack.Count == 0) { Stop(); return; }
					continue;
				}
				waitFor = top.Current;
				if (waitFor is WaitForSeconds w) resumeAt = Time.time + w.seconds;
				if (waitFor is IEnumerator nested && !(waitFor is CustomYieldInstruction)) { stack.Push(nested); continue; }
				return;
			}
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	/// <summary>The frame loop that the engine runs, driven by the player.</summary>
	public static class Engine
	{
		internal static readonly List<GameObject> allObjects = new List<GameObject>();
		internal static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static List<Action> later = new List<Action>();
		internal static bool loading, buildingPrefab;
		public static readonly List<Exception> Exceptions = new List<Exception>();

		/// <summary>Ticked once a frame after the coroutines: UniRx's frame streams and iTween.</summary>
		public static event Action FrameStreams;

		/// <summary>Runs the action on the next frame, in the frame-stream step.</summary>
		public static void Later(Action action) { later.Add(action); }

		/// <summary>Builds a prefab: objects created inside get no messages until instantiated.</summary>
		public static GameObject Prefab(string name, Action<GameObject> build = null, bool ui = false)
		{
			var was = buildingPrefab;
			buildingPrefab = true;
			try
			{
				var go = new GameObject(name, ui);
				build?.Invoke(go);
				return go;
			}
			finally { buildingPrefab = was; }
		}

		/// <summary>Builds a scene object (or a UI object with a RectTransform) under a parent.</summary>
		public static GameObject Create(string name, Transform parent = null, bool ui = false)
		{
			var go = new GameObject(name, ui || parent is RectTransform);
			if (parent != null) go.transform.SetParent(parent, false);
			return go;
		}

		internal static IEnumerable<GameObject> SceneObjects() { return allObjects.Where(g => g.inScene).ToList(); }

		internal static void Report(Exception e)
		{
			if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
			Exceptions.Add(e);
			Debug.LogException(e);
		}

		// Looked up once per type and name: every frame sends Update to every behaviour.
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out var found)) return found;
			MethodInfo m = null;
			for (var t = type; t != null && t != typeof(object) && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
			return methods[(type, name)] = m;
		}

		internal static void Send(MonoBehaviour b, string method, object arg, bool withArg)
		{
			if (b.destroyed) return;
			var m = FindMethod(b.GetType(), method);
			if (m == null) return;
			try
			{
				var ps = m.GetParameters();
				var result = m.Invoke(b, ps.Length == 0 ? null : new[] { withArg || arg != null ? arg : (ps[0].HasDefaultValue ? ps[0].DefaultValue : null) });
				if (result is IEnumerator routine) b.StartCoroutine(routine);
			}
			catch (Exception e) { Report(e); }
		}

		internal static void Awake(MonoBehaviour b)
		{
			if (b.awoken || b.destroyed) return;
			b.awoken = true;
			Send(b, "Awake", null, false);
			if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Send(b, "OnEnable", null, false);
		}

		internal static void Wake(GameObject go)
		{
			foreach (var b in go.Behaviours(true))
			{
				if (!b.gameObject.activeInHierarchy) continue;
				if (!b.awoken) Awake(b);
				else if (b.enabled) Send(b, "OnEnable", null, false);
			}
		}

		internal static void Disable(MonoBehaviour b, bool keepCoroutines = false)
		{
			if (!b.awoken) return;
			if (b.enabled) Send(b, "OnDisable", null, false);
			if (!keepCoroutines) b.StopAllCoroutines();
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed) return;
			if (obj is GameObject go)
			{
				foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
				var comps = go.components.Where(c => !c.destroyed).ToList();
				foreach (var b in comps.OfType<MonoBehaviour>()) Destroying(b);
				foreach (var c in comps) c.destroyed = true;
				go.destroyed = true;
				go.transform.SetParent(null);
				allObjects.Remove(go);
				go.RaiseDestroyed();
			}
			else if (obj is Transform tr) DestroyNow(tr.gameObject);
			else if (obj is Component c)
			{
				if (c is MonoBehaviour b) Destroying(b);
				c.destroyed = true;
			}
			else obj.destroyed = true;
		}

		static void Destroying(MonoBehaviour b)
		{
			if (!b.awoken) return;
			if (b.gameObject.activeInHierarchy) Disable(b);
			b.StopAllCoroutines();
			Send(b, "OnDestroy", null, false);
		}

		// ---- the frame ----
		public static void Frame(float deltaSeconds)
		{
			Time.deltaTime = deltaSeconds;
			Time.time += deltaSeconds;
			Time.frameCount++;

			for (int guard = 0; guard < 20; guard++)
			{
				var toStart = Behaviours().Where(b => !b.started && b.awoken && b.isActiveAndEnabled).ToList();
				if (toStart.Count == 0) break;
				foreach (var b in toStart) { if (b.started || b.destroyed) continue; b.started = true; Send(b, "Start", null, false); }
			}
			// Only Start and Update are sent each frame. Unity's frame also sends FixedUpdate and
			// LateUpdate, which no behaviour gets here.
			foreach (var b in Behaviours()) if (b.started && b.isActiveAndEnabled && !b.destroyed) Send(b, "Update", null, false);
			RunCoroutines(false);
			var actions = later;
			later = new List<Action>();
			foreach (var a in actions) { try { a(); } catch (Exception e) { Report(e); } }
			try { FrameStreams?.Invoke(); } catch (Exception e) { Report(e); }
			RunCoroutines(true);
			foreach (var d in destroyQueue.Where(d => d.Value <= Time.time).ToList())
			{
				destroyQueue.Remove(d);
				DestroyNow(d.Key);
			}
			SceneManagement.SceneManager.LoadPending();
		}

		static List<MonoBehaviour> Behaviours()
		{
			return SceneObjects().SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => !b.destroyed).ToList();
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (var b in Behaviours())
				foreach (var c in b.coroutines.ToList())
					if (c.Ready(endOfFrame)) c.Step();
		}

		public static void Pause(bool pause) { foreach (var b in Behaviours().Where(b => b.gameObject.activeInHierarchy)) Send(b, "OnApplicationPause", pause, true); }
		public static void Quit() { foreach (var b in Behaviours().Where(b => b.gameObject.activeInHierarchy)) Send(b, "OnApplicationQuit", null, false); }

		/// <summary>Resets the engine's state (time, objects, scene), for a new start in the same process.</summary>
		public static void Reset()
		{
			foreach (var go in allObjects.ToList()) if (go.transform.parent == null) DestroyNow(go);
			allObjects.Clear(); destroyQueue.Clear(); later.Clear(); Exceptions.Clear();
			Time.time = 0; Time.frameCount = 0;
			SceneManagement.SceneManager.ResetScenes();
		}

		// ---- loading ----
		internal static void LoadScene(Action build)
		{
			foreach (var go in SceneObjects().Where(g => g.transform.parent == null && !g.keepOnLoad).ToList()) DestroyNow(go);
			loading = true;
			try { build(); }
			finally { loading = false; }
			foreach (var go in SceneObjects().Where(g => g.transform.parent == null).ToList()) Wake(go);
		}

		// ---- Instantiate ----
		internal static Object Clone(Object original, Transform parent)
		{
			var go = original as GameObject ?? (original as Component)?.gameObject;
			if (go == null) return original;
			var map = new Dictionary<Object, Object>();
			var was = loading;
			loading = true;
			GameObject copy;
			try { copy = CopyTree(go, parent, map, true); }
			finally { loading = was; }
			foreach (var pair in map.ToList()) if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
			if (copy.inScene && copy.activeInHierarchy && !loading) Wake(copy);
			return original is GameObject ? copy : map[original];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map, bool root)
		{
			var buildWas = buildingPrefab;
			buildingPrefab = false;
			GameObject go;
			try { go = new GameObject(root ? src.name + "(Clone)" : src.name, src.transform is RectTransform); }
			finally { buildingPrefab = buildWas; }
			go.tag = src.tag; go.layer = src.layer;
			if (!src.activeSelf) go.SetActive(false);
			map[src] = go;
			map[src.transform] = go.transform;
			src.transform.CopyTo(go.transform);
			if (parent != null) go.transform.SetParent(parent, false);
			foreach (var c in src.components.Skip(1).Where(c => !c.destroyed))
			{
				var copy = go.AddComponent(c.GetType());
				if (copy is Behaviour b) b.enabled = ((Behaviour)c).enabled;
				map[c] = copy;
			}
			foreach (var child in src.transform.children.ToList()) CopyTree(child.gameObject, go.transform, map, false);
			return go;
		}

		static bool Serialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
			if (f.DeclaringType.Assembly == typeof(Object).Assembly) return true;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (var t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (Serialized(f)) yield return f;
		}

		static bool Serializable(Type t)
		{
			// Delegates and any struct count as copyable here, so a clone keeps the same delegates
			// and struct values. Unity's serializer skips delegate fields and structs not marked
			// [Serializable], so in a Unity clone they stay at their defaults.
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t)
				|| t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) || t.IsDefined(typeof(SerializableAttribute), false)
				|| typeof(Delegate).IsAssignableFrom(t);
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			foreach (var f in SerializedFields(src.GetType()))
				if (Serializable(f.FieldType)) f.SetValue(dst, CopyValue(f.GetValue(src), map));
		}

		static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			if (value == null) return null;
			if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
			var t = value.GetType();
			if (t.IsValueType || value is string || value is Delegate) return value;
			if (value is Array a)
			{
				var copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && t.IsGenericType)
			{
				var copy = (IList)Activator.CreateInstance(t);
				foreach (var item in list) copy.Add(CopyValue(item, map));
				return copy;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false))
			{
				var copy = Activator.CreateInstance(t, true);
				CopyFields(value, copy, map);
				return copy;
			}
			return null;
		}

		/// <summary>As the serializer does, public or [SerializeField] lists, arrays and strings left null get empty ones.</summary>
		internal static void FillSerialized(object target)
		{
			if (target.GetType().Assembly == typeof(Object).Assembly) return;
			foreach (var f in SerializedFields(target.GetType()))
			{
				if (f.GetValue(target) != null) continue;
				var t = f.FieldType;
				if (t == typeof(string)) f.SetValue(target, "");
				else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(t));
			}
		}
	}

	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform _parent;
		[NonSerialized] internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Vector3 localEulerAngles;

		public Transform parent { get { return _parent; } set { SetParent(value); } }
		public Transform root { get { var t = this; while (t._parent != null) t = t._parent; return t; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (_parent == p) return;
			var world = position;
			_parent?.children.Remove(this);
			_parent = p;
			p?.children.Add(this);
			// A RectTransform keeps its local values even when worldPositionStays is true. Unity
			// keeps its world position and adjusts its anchored position instead.
			if (worldPositionStays && p != null && !(this is RectTransform)) position = world;
		}

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (var part in path.Split('/'))
			{
				if (part.Length == 0) continue;
				t = t.children.FirstOrDefault(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}

		/// <summary>
		/// A root object gives 0 here. In Unity it gives the object's place among the scene's root
		/// objects.
		/// </summary>
		public int GetSiblingIndex() { return _parent == null ? 0 : _parent.children.IndexOf(this); }
		public void SetSiblingIndex(int index)
		{
			if (_parent == null) return;
			_parent.children.Remove(this);
			_parent.children.Insert(Math.Max(0, Math.Min(index, _parent.children.Count)), this);
		}
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		public Quaternion localRotation { get { return Quaternion.Euler(localEulerAngles); } set { localEulerAngles = value.eulerAngles; } }
		/// <summary>
		/// World angles are summed axis by axis. This agrees with Unity's quaternion composition
		/// only for turns about a single axis.
		/// </summary>
		public Vector3 eulerAngles { get { return _parent == null ? localEulerAngles : _parent.eulerAngles + localEulerAngles; } set { localEulerAngles = _parent == null ? value : value - _parent.eulerAngles; } }
		public Vector3 lossyScale { get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); } }
		public Vector3 position
		{
			// The parent's rotation is left out: the position is the parent's position plus the
			// local offset scaled per axis. For example, a parent at (1,0,0) with scale (2,2,2)
			// and local (1,1,0) gives (3,2,0). Unity also rotates the offset by the parent's
			// rotation.
			get { return _parent == null ? localPosition : _parent.position + Vector3.Scale(_parent.lossyScale, localPosition); }
			set
			{
				if (_parent == null) { localPosition = value; return; }
				var s = _parent.lossyScale;
				var d = value - _parent.position;
				localPosition = new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
			}
		}

		internal virtual void CopyTo(Transform t)
		{
			t.localPosition = localPosition; t.localScale = localScale; t.localEulerAngles = localEulerAngles;
		}
	}

	public sealed class RectTransform : Transform
	{
		public Vector2 sizeDelta = new Vector2(100, 100);
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);

		/// <summary>
		/// Here the anchored position is just the x and y of localPosition, whatever the anchors.
		/// In Unity it is measured from the anchor reference point.
		/// </summary>
		public Vector2 anchoredPosition { get { return new Vector2(localPosition.x, localPosition.y); } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
		public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }
		/// <summary>
		/// Only sizeDelta and pivot make the rect here. For example, size (100,50) with pivot
		/// (0.5,0.5) gives x -50, y -25, width 100, height 50. In Unity, stretched anchors also add
		/// a share of the parent's size.
		/// </summary>
		public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }

		internal override void CopyTo(Transform t)
		{
			base.CopyTo(t);
			var r = (RectTransform)t;
			r.sizeDelta = sizeDelta; r.anchorMin = anchorMin; r.anchorMax = anchorMax; r.pivot = pivot;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		static string active = "", pending;

		/// <summary>The player registers how each scene is built.</summary>
		public static void Register(string name, Action build) { builders[name] = build; }
		public static Scene GetActiveScene() { return new Scene { name = active }; }
		public static void LoadScene(string name) { pending = name; }

		internal static void LoadPending()
		{
			if (pending == null) return;
			var name = pending;
			pending = null;
			if (!builders.TryGetValue(name, out var build)) { Debug.LogError("Scene '" + name + "' couldn't be loaded"); return; }
			active = name;
			Engine.LoadScene(build);
		}

		/// <summary>Loads a pending scene now, for the player's first scene.</summary>
		public static void LoadNow(string name) { pending = name; LoadPending(); }
		internal static void ResetScenes() { active = ""; pending = null; }
	}
}
