// Stand-in for the game engine's object model (UnityEngine): objects, components, transforms,
// lifecycle messages found by name, Invoke and coroutines on scaled time, Destroy at the end of the
// frame, Instantiate, and the frame step and scene loading that the host (example/) drives through
// the Engine class. Not the engine: only what the game's scripts, the replacements and the host call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public class Object {
		public virtual string name { get; set; }
		internal bool destroyed;

		static bool Gone(Object o) => o is null || o.destroyed;
		public static bool operator ==(Object a, Object b) => Gone(a) || Gone(b) ? Gone(a) && Gone(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !Gone(o);
		public override bool Equals(object o) => o is Object u ? this == u : o is null && destroyed;
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => name;

		/// <summary>
		/// Only a GameObject can be copied here: a component passed in becomes null and the clone
		/// fails. Unity instead copies the component's object and returns the matching component.
		/// </summary>
		public static T Instantiate<T>(T original) where T : Object => (T)(Object)Engine.Clone(original as GameObject, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Clone(original as GameObject, position, rotation);
		/// <summary>
		/// Destroying a component here destroys its whole GameObject, whereas Unity removes only
		/// that component. In both, the object goes at the end of the frame.
		/// </summary>
		public static void Destroy(Object o) {
			GameObject g = o as GameObject ?? (o as Component)?.gameObject;
			if (g != null) Engine.destroys.Add(g);
		}

		/// <summary>The first active one in the scene.</summary>
		public static T FindObjectOfType<T>() where T : Component =>
			Engine.objects.Where(g => !g.destroyed && g.activeInHierarchy).Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);
	}

	public sealed class GameObject : Object {
		public string tag = "Untagged";
		public int layer;
		internal bool selfActive = true;
		internal readonly List<Component> components = new List<Component>();
		public Transform transform { get; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) {
			this.name = name;
			transform = new Transform { gameObject = this };
			components.Add(transform);
			Engine.objects.Add(this);
		}

		public bool activeSelf => selfActive;
		public bool activeInHierarchy => selfActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type) {
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			if (Engine.playing && c is MonoBehaviour mb && activeInHierarchy)
				Engine.Wake(mb);
			return c;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public T[] GetComponents<T>() => components.OfType<T>().ToArray();
		public T GetComponentInParent<T>() where T : Component {
			for (Transform t = transform; t != null; t = t.parent) {
				T c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return null;
		}

		/// <summary>Sends OnEnable/OnDisable to the behaviours whose activeInHierarchy changes.</summary>
		public void SetActive(bool value) {
			if (value == selfActive)
				return;
			bool parentActive = transform.parent == null || transform.parent.gameObject.activeInHierarchy;
			selfActive = value;
			if (parentActive && Engine.playing && !destroyed)
				Engine.ActiveChanged(this, value);
		}

		/// <summary>Calls the named method, private or public, on each behaviour that has it.</summary>
		public void SendMessage(string method, object arg = null) {
			// A message that no behaviour handles does nothing here, unlike Unity's default, which
			// logs an error.
			foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
				Engine.Call(mb, method, arg);
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T[] GetComponents<T>() => gameObject.GetComponents<T>();
		public T GetComponentInParent<T>() where T : Component => gameObject.GetComponentInParent<T>();
	}

	public class Behaviour : Component {
		/// <summary>
		/// enabled is a plain field here, so changing it sends no OnEnable or OnDisable, unlike
		/// Unity's enabled property.
		/// </summary>
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started;

		public void Invoke(string method, float time) => Engine.timers.Add(new Engine.Timer { owner = this, method = method, due = Time.time + time, rate = -1 });
		public void InvokeRepeating(string method, float time, float rate) => Engine.timers.Add(new Engine.Timer { owner = this, method = method, due = Time.time + time, rate = rate });
		public void CancelInvoke(string method) => Engine.timers.RemoveAll(t => t.owner == this && t.method == method);

		/// <summary>Runs to the first yield now; WaitForSeconds waits on scaled time, null a frame.</summary>
		public Coroutine StartCoroutine(IEnumerator routine) {
			Coroutine c = new Coroutine { owner = this, routine = routine };
			Engine.coroutines.Add(c);
			Engine.Resume(c);
			return c;
		}

		public static void print(object message) => Debug.Log(message);
	}

	public class Coroutine {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal double resumeAt;
		internal long resumeFrame;
	}

	public class WaitForSeconds {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public enum Space { World, Self }

	public class Transform : Component {
		Transform parentTransform;
		readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		internal Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

		public Vector3 position {
			get => parent == null ? localPosition : parent.position + parent.rotation * Vector3.Scale(parent.lossyScale, localPosition);
			set {
				if (parent == null) { localPosition = value; return; }
				Vector3 s = parent.lossyScale, v = Quaternion.Inverse(parent.rotation) * (value - parent.position);
				localPosition = new Vector3(v.x / s.x, v.y / s.y, v.z / s.z);
			}
		}
		public Quaternion rotation {
			get => parent == null ? localRotation : parent.rotation * localRotation;
			set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 up => rotation * Vector3.up;
		public Vector3 right => rotation * Vector3.right;

		/// <summary>Setting it keeps the world pose, as SetParent does.</summary>
		public Transform parent { get => parentTransform; set => SetParent(value); }
		public void SetParent(Transform p) {
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			parentTransform?.children.Remove(this);
			parentTransform = p;
			p?.children.Add(this);
			position = pos;
			rotation = rot;
			Vector3 ps = p == null ? Vector3.one : p.lossyScale;
			localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
		}

		public int childCount => children.Count;
		public Transform GetChild(int i) => children[i];
		internal List<Transform> Children => children;
		/// <summary>
		/// Only direct children are searched, by exact name. Unity's Find also accepts a
		/// slash-separated path.
		/// </summary>
		public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);
		public Transform FindChild(string n) => Find(n);

		public void Translate(Vector3 t, Space relativeTo = Space.Self) => position += relativeTo == Space.Self ? rotation * t : t;
		public void Rotate(Vector3 eulers, Space relativeTo = Space.Self) =>
			rotation = relativeTo == Space.Self ? rotation * Quaternion.Euler(eulers) : Quaternion.Euler(eulers) * rotation;
		public void LookAt(Transform target) => LookAt(target.position);
		public void LookAt(Vector3 point) => rotation = Quaternion.LookRotation(point - position, Vector3.up);
	}

	/// <summary>
	/// What the engine and the saved scenes would do, driven by the host: scenes registered in build
	/// order, prefabs and Resources folders, loading, and the frame step.
	/// </summary>
	public static class Engine {
		internal class Timer { public MonoBehaviour owner; public string method; public double due; public float rate; }

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Timer> timers = new List<Timer>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<GameObject> destroys = new List<GameObject>();
		internal static bool building;
		/// <summary>A scene is loaded and not being built: new parts wake at once.</summary>
		internal static bool playing => !building && activeScene != null;
		internal static long frame;
		internal static Dictionary<string, List<GameObject>> resources = new Dictionary<string, List<GameObject>>();
		static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static string pendingScene;

		public static string activeScene { get; private set; }
		/// <summary>How many scenes have been loaded.</summary>
		public static int loads { get; private set; }
		public static int activeSceneIndex => scenes.FindIndex(s => s.name == activeScene);
		/// <summary>Set by Application.Quit: the host stops.</summary>
		public static bool quitRequested;
		/// <summary>The objects of the active scene.</summary>
		public static IEnumerable<GameObject> sceneObjects => objects.Where(g => !g.destroyed);

		public static void AddScene(string name, Action build) => scenes.Add((name, build));

		/// <summary>Takes the object and its children out of the scene: it never runs.</summary>
		public static GameObject MakePrefab(GameObject go) {
			foreach (GameObject g in Tree(go))
				objects.Remove(g);
			return go;
		}

		public static void AddResource(string folder, GameObject prefab) {
			if (!resources.ContainsKey(folder))
				resources[folder] = new List<GameObject>();
			resources[folder].Add(MakePrefab(prefab));
		}

		internal static void RequestLoad(string name) {
			if (scenes.Any(s => s.name == name))
				pendingScene = name;
			else
				Debug.Log("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
		}
		internal static void RequestLoad(int index) => RequestLoad(index >= 0 && index < scenes.Count ? scenes[index].name : "#" + index);

		/// <summary>Loads a scene requested since the last call; true when one was loaded.</summary>
		public static bool LoadPending() {
			if (pendingScene == null)
				return false;
			string name = pendingScene;
			pendingScene = null;
			foreach (GameObject g in objects.ToList())
				MarkDestroyed(g);
			objects.Clear(); timers.Clear(); coroutines.Clear(); destroys.Clear();
			Physics.pairs.Clear();
			activeScene = name;
			loads++;
			building = true;
			try {
				scenes.First(s => s.name == name).build();
			} finally {
				building = false;
			}
			foreach (GameObject g in objects.ToList())
				if (!g.destroyed && g.activeInHierarchy)
					foreach (MonoBehaviour mb in g.GetComponents<MonoBehaviour>())
						if (!mb.awoken) Wake(mb);
			return true;
		}

		/// <summary>
		/// One frame: Start where due; while timeScale > 0, FixedUpdate and contacts; then Update,
		/// due Invokes and coroutines, LateUpdate, pending destroys, and a requested scene load.
		/// </summary>
		public static void Step(float dt) {
			frame++;
			Time.Advance(dt);
			foreach (MonoBehaviour mb in Live())
				if (!mb.started) { mb.started = true; Call(mb, "Start"); }
			// FixedUpdate runs once per frame here. Unity runs it on a fixed step, which can mean
			// several times or none in one frame.
			if (Time.timeScale > 0) {
				Broadcast("FixedUpdate");
				Physics.Contacts();
			}
			Broadcast("Update");
			foreach (Timer t in timers.ToList()) {
				if (t.due > Time.time || t.owner.destroyed || !timers.Contains(t))
					continue;
				if (t.rate < 0) timers.Remove(t); else t.due += t.rate;
				Call(t.owner, t.method);
			}
			foreach (Coroutine c in coroutines.ToList())
				if (coroutines.Contains(c) && Time.time >= c.resumeAt && frame >= c.resumeFrame)
					Resume(c);
			Broadcast("LateUpdate");
			for (int i = 0; i < destroys.Count; i++)
				if (!destroys[i].destroyed) {
					if (destroys[i].activeInHierarchy)
						ActiveChanged(destroys[i], false);
					destroys[i].transform.parent = null;
					MarkDestroyed(destroys[i]);
				}
			destroys.Clear();
			Input.EndFrame();
			LoadPending();
		}

		/// <summary>Checked as it goes, so what a message turns off gets no further message.</summary>
		static IEnumerable<MonoBehaviour> Live() => objects.ToList()
			.Where(g => !g.destroyed && g.activeInHierarchy)
			.SelectMany(g => g.GetComponents<MonoBehaviour>())
			.Where(mb => mb.enabled && mb.awoken && mb.gameObject.activeInHierarchy);

		static void Broadcast(string method) {
			foreach (MonoBehaviour mb in Live())
				if (mb.started)
					Call(mb, method);
		}

		static IEnumerable<GameObject> Tree(GameObject g) =>
			new[] { g }.Concat(g.transform.Children.ToList().SelectMany(c => Tree(c.gameObject)));

		/// <summary>
		/// Destroyed objects get no OnDestroy here, and on a scene load they get no OnDisable
		/// either, while Unity sends both.
		/// </summary>
		static void MarkDestroyed(GameObject g) {
			foreach (GameObject d in Tree(g)) {
				d.destroyed = true;
				foreach (Component c in d.components)
					c.destroyed = true;
				objects.Remove(d);
			}
			timers.RemoveAll(t => t.owner.destroyed);
			coroutines.RemoveAll(c => c.owner.destroyed);
		}

		internal static void Wake(MonoBehaviour mb) {
			mb.awoken = true;
			Call(mb, "Awake");
			if (mb.enabled && !mb.destroyed)
				Call(mb, "OnEnable");
		}

		/// <summary>Walks the children whose activeInHierarchy followed the change.</summary>
		internal static void ActiveChanged(GameObject g, bool active) {
			foreach (MonoBehaviour mb in g.GetComponents<MonoBehaviour>()) {
				if (active && !mb.awoken)
					Wake(mb);
				else if (mb.awoken && mb.enabled)
					Call(mb, active ? "OnEnable" : "OnDisable");
				if (!active)
					coroutines.RemoveAll(c => c.owner == mb);
			}
			foreach (Transform child in g.transform.Children.ToList())
				if (child.gameObject.selfActive)
					ActiveChanged(child.gameObject, active);
		}

		internal static void Resume(Coroutine c) {
			bool more;
			try {
				more = c.routine.MoveNext();
			} catch (Exception e) {
				Report(c.owner, e);
				more = false;
			}
			if (!more) {
				coroutines.Remove(c);
				return;
			}
			// Anything yielded other than WaitForSeconds, including another coroutine, resumes on
			// the next frame here. Unity waits for a yielded coroutine to finish.
			c.resumeAt = c.routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
			c.resumeFrame = frame + 1;
		}

		/// <summary>Calls a message by name, private or public, with the argument if it takes one.</summary>
		internal static void Call(MonoBehaviour mb, string method, object arg = null) {
			Type type = mb.GetType();
			if (!methods.TryGetValue((type, method), out MethodInfo m)) {
				for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == method && x.GetParameters().Length <= 1);
				methods[(type, method)] = m;
			}
			if (m == null)
				return;
			try {
				m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null);
			} catch (TargetInvocationException e) {
				Report(mb, e.InnerException);
			}
		}

		static void Report(MonoBehaviour mb, Exception e) =>
			Debug.Log(e.GetType().Name + " in " + mb.GetType().Name + " on " + mb.name + ": " + e.Message);

		/// <summary>
		/// Copies the object and its children with their components; public fields of the game's
		/// scripts and all fields of the engine's parts, references into the copy pointing at the copy.
		/// </summary>
		internal static GameObject Clone(GameObject original, Vector3? position, Quaternion? rotation) {
			Dictionary<object, object> map = new Dictionary<object, object>();
			bool wasBuilding = building;
			building = true;
			GameObject copy = CopyTree(original, null, map);
			foreach (KeyValuePair<object, object> pair in map)
				if (pair.Key is Component from && !(from is Transform))
					CopyFields(from, (Component)pair.Value, map);
			building = wasBuilding;
			copy.name = original.name + "(Clone)";
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			if (playing && copy.activeInHierarchy)
				ActiveChanged(copy, true);
			return copy;
		}

		static GameObject CopyTree(GameObject from, Transform parent, Dictionary<object, object> map) {
			GameObject to = new GameObject(from.name) { tag = from.tag, layer = from.layer, selfActive = from.selfActive };
			map[from] = to;
			map[from.transform] = to.transform;
			to.transform.parent = parent;
			to.transform.localPosition = from.transform.localPosition;
			to.transform.localRotation = from.transform.localRotation;
			to.transform.localScale = from.transform.localScale;
			foreach (Component c in from.components.Where(c => !(c is Transform)))
				map[c] = to.AddComponent(c.GetType());
			foreach (Transform child in from.transform.Children)
				CopyTree(child.gameObject, to.transform, map);
			return to;
		}

		static void CopyFields(Component from, Component to, Dictionary<object, object> map) {
			for (Type t = from.GetType(); t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					bool part = t.Assembly == typeof(Engine).Assembly && !(from is MonoBehaviour);
					// Private fields marked SerializeField are not copied here, while public
					// fields of types Unity does not serialize, such as dictionaries, are copied.
					// Unity's copy does the opposite in both cases.
					if ((part || f.IsPublic) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
						f.SetValue(to, CopyValue(f.GetValue(from), map));
				}
		}

		static object CopyValue(object v, Dictionary<object, object> map) {
			switch (v) {
			case Object o:
				return map.TryGetValue(o, out object c) ? c : o;
			case Array a:
				Array na = (Array)a.Clone();
				for (int i = 0; i < a.Length; i++)
					na.SetValue(CopyValue(a.GetValue(i), map), i);
				return na;
			case IList l:
				IList nl = (IList)Activator.CreateInstance(l.GetType());
				foreach (object e in l)
					nl.Add(CopyValue(e, map));
				return nl;
			case IDictionary d:
				IDictionary nd = (IDictionary)Activator.CreateInstance(d.GetType());
				foreach (DictionaryEntry e in d)
					nd[e.Key] = CopyValue(e.Value, map);
				return nd;
			default:
				return v;
			}
		}
	}
}
