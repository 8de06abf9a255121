// Stand-in for the Unity engine's player loop: object registry, lifecycle messages, frame step, coroutines,
// Invoke, end-of-frame destroy, scene loading through builders registered by the host, and serialized-field filling.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly Scene dontDestroyScene = new Scene("DontDestroyOnLoad");
		internal static Scene activeScene = new Scene("");
		internal static Scene buildingScene;
		static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methodCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		internal static AsyncOperation pendingLoad;
		static bool inFrame;

		/// <summary>Per-frame work of engine systems (animators, tweens, physics); runs after coroutines.</summary>
		public static event Action onFrame;
		/// <summary>Set by the host: what Application.Quit does.</summary>
		public static Action onQuit;

		public static void RegisterScene(string name, Action builder) { builders[name] = builder; }

		/// <summary>Destroys every object and clears time and input: a fresh start for the host.</summary>
		public static void Reset()
		{
			foreach (GameObject g in objects.ToList()) Kill(g, false);
			objects.Clear(); pendingAwake.Clear(); destroyQueue.Clear();
			pendingLoad = null;
			activeScene = new Scene(""); buildingScene = null;
			Time.Reset(); Input.Release(); Input.Clear(); PlayerPrefs.Reload();
		}

		internal static IEnumerable<GameObject> AllObjects() { return objects.Where(g => !g.destroyed && !g.isPrefab).ToList(); }
		internal static void Register(GameObject g) { objects.Add(g); }

		internal static MethodInfo Method(Type t, string name)
		{
			Dictionary<string, MethodInfo> map;
			if (!methodCache.TryGetValue(t, out map)) methodCache[t] = map = new Dictionary<string, MethodInfo>();
			MethodInfo m;
			if (!map.TryGetValue(name, out m))
			{
				for (Type k = t; k != null && m == null; k = k.BaseType)
				{
					m = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name);
				}
				map[name] = m;
			}
			return m;
		}

		internal static void Send(Component c, string name, params object[] args)
		{
			MethodInfo m = Method(c.GetType(), name);
			if (m == null) return;
			object[] a = m.GetParameters().Length == 0 ? null : args;
			object r;
			try { r = m.Invoke(c, a); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return; }
			if (r is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
		}

		internal static Component AddComponentInternal(GameObject g, Type t)
		{
			Component c = (Component)Activator.CreateInstance(t);
			c.owner = g;
			c.name = g.name;
			g.components.Add(c);
			if (c is MonoBehaviour mb)
			{
				if (buildingScene != null) pendingAwake.Add(mb);
				else if (g.activeInHierarchy) Wake(mb);
			}
			return c;
		}

		static void Wake(MonoBehaviour mb)
		{
			if (mb.awoken || mb.destroyed) return;
			mb.awoken = true;
			Send(mb, "Awake");
			if (mb.enabledValue && !mb.destroyed && mb.owner.activeInHierarchy) Send(mb, "OnEnable");
		}

		static IEnumerable<GameObject> Tree(GameObject g)
		{
			yield return g;
			foreach (Transform c in g.transform.children.ToList()) foreach (GameObject x in Tree(c.gameObject)) yield return x;
		}

		internal static void ActiveChanged(GameObject g, bool was)
		{
			if (buildingScene != null && g.scene == buildingScene) return;
			bool now = g.activeInHierarchy;
			if (was == now) return;
			foreach (GameObject x in Tree(g).ToList())
			{
				if (now && x.activeInHierarchy) foreach (Animator an in x.components.OfType<Animator>()) an.Enabled();
				foreach (MonoBehaviour mb in x.components.OfType<MonoBehaviour>().ToList())
				{
					if (now && x.activeInHierarchy)
					{
						if (!mb.awoken) Wake(mb);
						else if (mb.enabledValue) Send(mb, "OnEnable");
					}
					else if (!now && mb.awoken && mb.enabledValue)
					{
						Send(mb, "OnDisable");
						foreach (Routine r in mb.routines) r.stopped = true;
					}
				}
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b is MonoBehaviour mb && mb.awoken && mb.owner.activeInHierarchy) Send(mb, mb.enabledValue ? "OnEnable" : "OnDisable");
		}

		internal static void Destroy(Object o, float t)
		{
			if (ReferenceEquals(o, null)) return;
			destroyQueue.Add(new KeyValuePair<Object, float>(o, Time.time + t));
		}

		internal static void DestroyNow(Object o)
		{
			if (o is GameObject g) Kill(g, true);
			else if (o is Component c && !c.destroyed)
			{
				if (c is MonoBehaviour mb && mb.awoken)
				{
					if (mb.enabledValue && mb.owner.activeInHierarchy) Send(mb, "OnDisable");
					Send(mb, "OnDestroy");
				}
				c.destroyed = true;
				c.owner.components.Remove(c);
			}
			else if (o != null) o.destroyed = true;
		}

		static void Kill(GameObject g, bool messages)
		{
			if (g.destroyed) return;
			foreach (GameObject x in Tree(g).ToList())
			{
				if (messages)
				{
					bool active = x.activeInHierarchy;
					foreach (MonoBehaviour mb in x.components.OfType<MonoBehaviour>().ToList())
					{
						if (!mb.awoken) continue;
						if (active && mb.enabledValue) Send(mb, "OnDisable");
						Send(mb, "OnDestroy");
					}
				}
				foreach (Component c in x.components) c.destroyed = true;
				x.destroyed = true;
				objects.Remove(x);
			}
			if (g.transform.parentValue != null) g.transform.parentValue.children.Remove(g.transform);
		}

		// ---------------- frame step ----------------

		/// <summary>Runs one frame of dt seconds.</summary>
		public static void Step(float dt)
		{
			inFrame = true;
			Time.Advance(dt);
			if (pendingLoad != null) pendingLoad.Tick();

			// Only Start, Update and LateUpdate are sent each Step in this stub; no FixedUpdate
			// message is ever sent, unlike Unity, which calls FixedUpdate on its fixed-time
			// physics steps.
			List<MonoBehaviour> live = Behaviours();
			foreach (MonoBehaviour mb in live)
			{
				if (!mb.started && Runs(mb)) { mb.started = true; Send(mb, "Start"); }
			}
			foreach (MonoBehaviour mb in live)
			{
				if (mb.started && Runs(mb)) Send(mb, "Update");
			}
			foreach (MonoBehaviour mb in live) RunInvokes(mb);
			foreach (MonoBehaviour mb in live) RunRoutines(mb, false);
			onFrame?.Invoke();
			foreach (MonoBehaviour mb in live)
			{
				if (mb.started && Runs(mb)) Send(mb, "LateUpdate");
			}
			foreach (MonoBehaviour mb in live) RunRoutines(mb, true);

			foreach (KeyValuePair<Object, float> d in destroyQueue.ToList())
			{
				if (d.Value <= Time.time) { destroyQueue.Remove(d); DestroyNow(d.Key); }
			}
			Input.Clear();
			inFrame = false;
			if (pendingLoad != null && pendingLoad.readyToSwitch) SwitchScene(pendingLoad);
		}

		static bool Runs(MonoBehaviour mb) { return !mb.destroyed && mb.awoken && mb.enabledValue && mb.owner.activeInHierarchy; }
		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject g in objects)
			{
				if (g.destroyed || g.isPrefab) continue;
				foreach (Component c in g.components) if (c is MonoBehaviour mb) list.Add(mb);
			}
			return list;
		}

		/// <summary>Sends a message to every live script (OnApplicationPause, OnApplicationQuit).</summary>
		public static void Broadcast(string message, params object[] args)
		{
			foreach (MonoBehaviour mb in Behaviours()) if (mb.awoken && !mb.destroyed) Send(mb, message, args);
		}

		static void RunInvokes(MonoBehaviour mb)
		{
			if (mb.destroyed || mb.invocations.Count == 0) return;
			foreach (Invocation inv in mb.invocations.ToList())
			{
				if (inv.due > Time.time || mb.destroyed || !mb.invocations.Contains(inv)) continue;
				if (inv.rate < 0) mb.invocations.Remove(inv);
				else inv.due += Math.Max(inv.rate, 0.0001f);
				if (mb.owner.activeInHierarchy) Send(mb, inv.method);
			}
		}

		internal class Invocation { public string method; public float due; public float rate; }

		internal class Routine
		{
			public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
			public IEnumerator root;
			public string method;
			public bool stopped, done, endOfFrame;
			public float waitUntil;
			public Coroutine waitFor;
			public AsyncOperation waitOp;
			public readonly Coroutine handle = new Coroutine();
			public IEnumerator Top { get { return stack.Count > 0 ? stack.Peek() : null; } }
		}

		internal static Coroutine StartRoutine(MonoBehaviour mb, IEnumerator e)
		{
			Routine r = new Routine { root = e, method = e.GetType().Name };
			int lt = r.method.IndexOf('<'), gt = r.method.IndexOf('>');
			if (lt >= 0 && gt > lt) r.method = r.method.Substring(lt + 1, gt - lt - 1);
			r.handle.routine = r;
			r.stack.Push(e);
			mb.routines.Add(r);
			Advance(mb, r);
			return r.handle;
		}

		static void RunRoutines(MonoBehaviour mb, bool endOfFrame)
		{
			if (mb.routines.Count == 0) return;
			foreach (Routine r in mb.routines.ToList())
			{
				if (r.stopped || r.done || mb.destroyed) { mb.routines.Remove(r); continue; }
				if (r.endOfFrame != endOfFrame) continue;
				if (r.waitUntil > Time.time) continue;
				if (r.waitFor != null && !r.waitFor.routine.done && !r.waitFor.routine.stopped) continue;
				if (r.waitOp != null && !r.waitOp.isDone) continue;
				Advance(mb, r);
			}
		}

		static void Advance(MonoBehaviour mb, Routine r)
		{
			r.endOfFrame = false; r.waitUntil = 0; r.waitFor = null; r.waitOp = null;
			while (r.stack.Count > 0 && !r.stopped)
			{
				IEnumerator top = r.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); r.done = true; return; }
				if (!more) { r.stack.Pop(); continue; }
				object y = top.Current;
				if (y == null) return;
				if (y is WaitForSeconds w) { r.waitUntil = Time.time + w.seconds; return; }
				if (y is WaitForEndOfFrame) { r.endOfFrame = inFrame; return; }
				if (y is Coroutine c) { r.waitFor = c; return; }
				if (y is AsyncOperation op) { r.waitOp = op; return; }
				if (y is IEnumerator nested) { r.stack.Push(nested); continue; }
				return;
			}
			if (r.stack.Count == 0) r.done = true;
		}

		// ---------------- scenes ----------------

		internal static void SwitchScene(AsyncOperation op)
		{
			pendingLoad = null;
			foreach (GameObject g in objects.ToList())
			{
				if (!g.destroyed && g.transform.parentValue == null && g.scene != dontDestroyScene && !g.isPrefab) Kill(g, true);
			}
			Build(op.sceneName);
			op.Finish();
		}

		/// <summary>Loads a scene now: destroys what is not kept and runs the builder registered under that name.</summary>
		public static void LoadNow(string name)
		{
			SwitchScene(new AsyncOperation(name));
		}

		static void Build(string name)
		{
			Action builder;
			if (!builders.TryGetValue(name, out builder)) throw new ArgumentException("No scene builder for " + name);
			Scene scene = new Scene(name);
			activeScene = scene;
			buildingScene = scene;
			SceneBuilder.wired = false;
			try
			{
				builder();
				if (!SceneBuilder.wired) SceneBuilder.Wire();
			}
			finally { buildingScene = null; }
			List<MonoBehaviour> wake = pendingAwake.ToList();
			pendingAwake.Clear();
			foreach (Animator an in Object.FindObjectsOfType<Animator>()) an.Enabled();
			foreach (MonoBehaviour mb in wake)
			{
				if (!mb.destroyed && mb.owner.activeInHierarchy) Wake(mb);
			}
		}

		// ---------------- Instantiate ----------------

		internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
		{
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			// Instantiating an Object that is neither a GameObject nor a Component gives back the
			// original itself in this stub, unlike Unity, which returns a new copy of any Object.
			if (src == null) return original;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			Scene saved = buildingScene;
			buildingScene = null;
			List<MonoBehaviour> created = new List<MonoBehaviour>();
			GameObject copy = CopyTree(src, map, created);
			buildingScene = saved;
			copy.name = src.name + "(Clone)";
			copy.sceneValue = activeScene;
			foreach (KeyValuePair<object, object> kv in map.ToList())
			{
				if (kv.Key is Component c) CopyFields(c, (Component)kv.Value, map);
			}
			if (parent != null) copy.transform.SetParent(parent, false);
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			if (buildingScene != null) { copy.sceneValue = buildingScene; pendingAwake.AddRange(created); }
			else if (copy.activeInHierarchy) foreach (MonoBehaviour mb in created) if (mb.owner.activeInHierarchy) Wake(mb);
			return original is GameObject ? copy : (Object)map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<object, object> map, List<MonoBehaviour> created)
		{
			GameObject g = new GameObject(src.name) { tag = src.tag, layer = src.layer };
			g.activeSelfValue = src.activeSelfValue;
			map[src] = g;
			map[src.transform] = g.transform;
			foreach (Component c in src.components.Skip(1))
			{
				Component n = (Component)Activator.CreateInstance(c.GetType());
				n.owner = g; n.name = g.name;
				g.components.Add(n);
				map[c] = n;
				if (n is MonoBehaviour mb) created.Add(mb);
			}
			foreach (Transform child in src.transform.children)
			{
				GameObject cg = CopyTree(child.gameObject, map, created);
				cg.transform.parentValue = g.transform;
				g.transform.children.Add(cg.transform);
			}
			return g;
		}

		static void CopyFields(Component from, Component to, Dictionary<object, object> map)
		{
			bool engine = from.GetType().Assembly == typeof(Engine).Assembly;
			for (Type t = from.GetType(); t != null && t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly && !engine) continue;
					if (f.FieldType == typeof(List<Transform>) && f.Name == "children") continue;
					if (f.Name == "parentValue" || f.Name == "routines" || f.Name == "invocations" || f.Name == "awoken" || f.Name == "started") continue;
					if (!engine && !SceneBuilder.Serialized(f)) continue;
					f.SetValue(to, Remap(f.GetValue(from), map));
				}
			}
		}

		static object Remap(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			object m;
			if (map.TryGetValue(v, out m)) return m;
			Type t = v.GetType();
			if (v is Object || t.IsPrimitive || t.IsEnum || v is string || v is Delegate) return v;
			if (v is StateClock clock) return clock.Copy();
			if (v is Array a)
			{
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(Remap(a.GetValue(i), map), i);
				return n;
			}
			if (v is IList l && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList n = (IList)Activator.CreateInstance(t);
				foreach (object x in l) n.Add(Remap(x, map));
				return n;
			}
			if (t.IsValueType || !t.IsSerializable) return v;
			object copy = Activator.CreateInstance(t);
			map[v] = copy;
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) f.SetValue(copy, Remap(f.GetValue(v), map));
			return copy;
		}
	}

	/// <summary>What a scene file would hold: the host's builders add scripts, then Wire fills their serialized fields.</summary>
	public static class SceneBuilder
	{
		internal static bool wired;

		public static T Add<T>() where T : Component { return new GameObject(typeof(T).Name).AddComponent<T>(); }

		public static void Prefab(GameObject go)
		{
			go.isPrefab = true;
			go.sceneValue = Engine.dontDestroyScene;
			if (go.transform.parent != null) go.transform.SetParent(null, false);
		}

		internal static bool Serialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsLiteral || f.IsInitOnly || f.IsNotSerialized) return false;
			if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
			Type t = f.FieldType;
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract && !typeof(Object).IsAssignableFrom(t)) return false;
			if (t.IsGenericType && t.GetGenericTypeDefinition() != typeof(List<>)) return false;
			return true;
		}

		/// <summary>Fills every null serialized field (each array or list slot gets an object of its own) of every script in the scene being built.</summary>
		public static void Wire()
		{
			wired = true;
			HashSet<Component> done = new HashSet<Component>();
			bool more = true;
			while (more)
			{
				more = false;
				foreach (GameObject g in Engine.objects.ToList())
				{
					if (g.destroyed || g.isPrefab || g.scene != Engine.buildingScene && Engine.buildingScene != null) continue;
					foreach (Component c in g.components.ToList())
					{
						if (c is MonoBehaviour && done.Add(c)) { Wire(c); more = true; }
					}
				}
			}
		}

		/// <summary>Fills the null serialized fields of one component (e.g. a script added to a prefab).</summary>
		public static void Wire(Component c) { FillObject(c, c.gameObject, 0); }

		static void FillObject(object target, GameObject owner, int depth)
		{
			if (depth > 4) return;
			for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!Serialized(f)) continue;
					object v = f.GetValue(target);
					if (f.FieldType.IsArray)
					{
						Type et = f.FieldType.GetElementType();
						Array a = (Array)v ?? Array.CreateInstance(et, 0);
						for (int i = 0; i < a.Length; i++) if (IsMissing(a.GetValue(i))) a.SetValue(Make(et, f.Name + i, owner, depth, true), i);
						f.SetValue(target, a);
					}
					else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
					{
						IList l = (IList)v ?? (IList)Activator.CreateInstance(f.FieldType);
						Type et = f.FieldType.GetGenericArguments()[0];
						for (int i = 0; i < l.Count; i++) if (IsMissing(l[i])) l[i] = Make(et, f.Name + i, owner, depth, true);
						f.SetValue(target, l);
					}
					else if (IsMissing(v))
					{
						object n = Make(f.FieldType, f.Name, owner, depth);
						if (n != null) f.SetValue(target, n);
					}
					else if (v != null && !(v is Object) && IsPlain(f.FieldType)) FillObject(v, owner, depth + 1);
				}
			}
		}

		static bool IsMissing(object v) { return v == null || (v is Object o && !o); }
		static bool IsPlain(Type t) { return t.IsClass && t != typeof(string) && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && !t.IsArray && t.GetConstructor(Type.EmptyTypes) != null && !typeof(IEnumerable).IsAssignableFrom(t); }

		static object Make(Type t, string name, GameObject owner, int depth, bool slot = false)
		{
			if (t == typeof(string)) return string.Empty;
			if (t == typeof(GameObject)) return Child(owner, name);
			if (typeof(Component).IsAssignableFrom(t))
			{
				if (t.Assembly != typeof(Engine).Assembly && !slot)
				{
					Component[] found = Engine.objects.Where(g => !g.destroyed && !g.isPrefab && g.scene == (Engine.buildingScene ?? Engine.activeScene))
						.SelectMany(g => g.components).Where(t.IsInstanceOfType).ToArray();
					if (found.Length == 1) return found[0];
				}
				GameObject child = Child(owner, name);
				if (t == typeof(Transform) || t == typeof(RectTransform)) return child.transform;
				Component c = child.AddComponent(t.IsAbstract ? ConcreteFor(t) : t);
				if (c is MonoBehaviour) Wire(c);
				return c;
			}
			if (typeof(Object).IsAssignableFrom(t)) { Object o = (Object)Activator.CreateInstance(t); o.name = name; return o; }
			if (t == typeof(AnimationCurve)) return new AnimationCurve();
			if (IsPlain(t))
			{
				object o = Activator.CreateInstance(t);
				FillObject(o, owner, depth + 1);
				return o;
			}
			return null;
		}

		static Type ConcreteFor(Type t) { return t == typeof(Collider2D) ? typeof(BoxCollider2D) : t; }

		static GameObject Child(GameObject owner, string name)
		{
			GameObject g = new GameObject(name);
			g.transform.SetParent(owner.transform, false);
			return g;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	/// <summary>
	/// Scene is a class in this stub, so scenes are compared by reference and a Scene value can be
	/// null, unlike Unity, where Scene is a struct.
	/// </summary>
	public class Scene
	{
		public string name { get; private set; }
		internal Scene(string name) { this.name = name; }
	}

	public static class SceneManager
	{
		public static void LoadScene(string name)
		{
			AsyncOperation op = LoadSceneAsync(name);
			op.immediate = true;
		}
		public static AsyncOperation LoadSceneAsync(string name)
		{
			AsyncOperation op = new AsyncOperation(name);
			Engine.pendingLoad = op;
			return op;
		}
		public static Scene GetActiveScene() { return Engine.activeScene; }
	}
}

namespace UnityEngine
{
	public class AsyncOperation
	{
		internal readonly string sceneName;
		internal bool immediate;
		int frames;
		public bool allowSceneActivation = true;
		public float progress { get; private set; }
		public bool isDone { get; private set; }
		internal AsyncOperation(string sceneName) { this.sceneName = sceneName; }
		internal bool readyToSwitch { get { return immediate || (progress >= 0.9f && allowSceneActivation); } }
		internal void Tick()
		{
			frames++;
			// Progress here grows by a fixed 0.3 per frame and stops at 0.9, so it reaches 0.9 on
			// the third Step whatever the scene, unlike Unity, where progress follows the real
			// loading work.
			progress = Math.Min(0.9f, frames * 0.3f);
		}
		internal void Finish() { progress = 1f; isDone = true; }
	}
}
