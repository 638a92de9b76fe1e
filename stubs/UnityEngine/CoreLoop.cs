// Stand-in for the Unity engine: MonoBehaviour, the frame loop, lifecycle calls, coroutines, messages, Time and scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken;
		[NonSerialized] internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Engine.FindMethod(GetType(), methodName, value, value != null);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started: no such method on " + GetType().Name);
				return null;
			}
			object result = Engine.Invoke(this, m, Engine.Args(m, value));
			IEnumerator routine = result as IEnumerator;
			return routine != null ? Engine.StartCoroutine(this, routine, methodName) : null;
		}
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in Engine.coroutines)
				if (c.owner == (object)this && c.methodName == methodName) c.done = true;
		}
		public void StopAllCoroutines() { Engine.StopCoroutines(this); }
	}

	// Game time from a simulated clock of 1/60 s frames (never the wall clock).
	public static class Time
	{
		internal const double FrameStep = 1.0 / 60.0;
		internal static double now, fixedNow, real;
		internal static float frameDelta;
		internal static bool inFixedStep;
		static float scale = 1f;

		public static float time { get { return (float)(inFixedStep ? fixedNow : now); } }
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDelta; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get { return scale; } set { scale = Math.Max(0f, value); } }
		public static float realtimeSinceStartup { get { return (float)real; } }
		public static int frameCount { get; internal set; }

		internal static void Reset()
		{
			now = fixedNow = real = 0;
			frameDelta = 0f;
			inFixedStep = false;
			scale = 1f;
			fixedDeltaTime = 0.02f;
			frameCount = 0;
		}
	}

	// The stand-in's own loop API, used by the example and the tests.
	public static class Engine
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, double>> pendingDestroy = new List<KeyValuePair<Object, double>>();
		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		internal static readonly List<string> sceneNames = new List<string>();
		static string pendingLevel;
		static int pendingIndex;
		static bool inEndOfFrame;
		static bool running;
		static double fixedAccumulator;

		// ---- loop API ----

		public static void RegisterScene(string name, Action build)
		{
			builders[name] = build;
			SceneIndex(name);
		}

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n; i++) Frame();
		}

		public static void RunSeconds(float seconds)
		{
			RunFrames((int)Math.Ceiling(seconds / Time.FrameStep - 1e-6));
		}

		public static bool RunUntil(Func<bool> condition, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition()) return true;
				Frame();
			}
			return condition();
		}

		// Destroys every object at once and forgets scenes, clock, input and the loaded level.
		public static void Reset()
		{
			foreach (GameObject go in objects)
			{
				foreach (Component c in go.comps) c.destroyed = true;
				go.destroyed = true;
			}
			objects.Clear();
			coroutines.Clear();
			pendingDestroy.Clear();
			builders.Clear();
			sceneNames.Clear();
			pendingLevel = null;
			fixedAccumulator = 0;
			inEndOfFrame = false;
			Time.Reset();
			Input.Reset();
			Application.ResetState();
			Physics.ResetState();
			Random.seed = 12345;
		}

		public static void Pause(bool paused) { SendToAll("OnApplicationPause", paused); }

		public static void Quit()
		{
			// Objects stay alive here and get no OnDisable or OnDestroy; Unity tears the scene
			// down after OnApplicationQuit.
			SendToAll("OnApplicationQuit", null);
			PlayerPrefs.Save();
		}

		// ---- one frame ----

		static void Frame()
		{
			if (running) throw new InvalidOperationException("Engine frames cannot nest");
			running = true;
			try
			{
				Time.frameCount++;
				Time.real += Time.FrameStep;
				Time.frameDelta = (float)(Time.FrameStep * Time.timeScale);
				Time.now += Time.frameDelta;
				Input.BeginFrame();

				RunStarts();
				fixedAccumulator += Time.frameDelta;
				while (fixedAccumulator >= Time.fixedDeltaTime - 1e-7 && Time.fixedDeltaTime > 0f)
				{
					fixedAccumulator -= Time.fixedDeltaTime;
					Time.fixedNow += Time.fixedDeltaTime;
					Time.inFixedStep = true;
					try
					{
						CallAll("FixedUpdate");
						Simulate(Time.fixedDeltaTime);
					}
					finally { Time.inFixedStep = false; }
				}
				RunStarts();
				CallAll("Update");
				StepCoroutines(false);
				CallAll("LateUpdate");
				// OnGUI runs once per frame here; Unity calls it once for each GUI event, which is
				// at least layout and repaint every frame.
				CallAll("OnGUI");
				EndOfFrame();
			}
			finally { running = false; inEndOfFrame = false; Time.inFixedStep = false; }
		}

		static void Simulate(float step)
		{
			try { Physics.Simulate(step); }
			catch (Exception e) { Debug.LogException(e); }
		}

		static void EndOfFrame()
		{
			inEndOfFrame = true;
			StepCoroutines(true);
			for (int i = 0; i < pendingDestroy.Count; i++)
			{
				if (pendingDestroy[i].Value > Time.now) continue;
				Object o = pendingDestroy[i].Key;
				pendingDestroy.RemoveAt(i--);
				DestroyNow(o);
			}
			if (pendingLevel != null) LoadPendingLevel();
			coroutines.RemoveAll(c => c.done);
			objects.RemoveAll(g => g.destroyed);
			inEndOfFrame = false;
		}

		// ---- objects ----

		internal static void Register(GameObject go) { objects.Add(go); }

		internal static List<GameObject> SceneObjects()
		{
			if (objects.Count > 64 && !running) objects.RemoveAll(g => g.destroyed);
			List<GameObject> list = new List<GameObject>(objects.Count);
			foreach (GameObject go in objects) if (!go.destroyed) list.Add(go);
			return list;
		}

		// An array whose element type is the asked type, so "as T[]" works on the result.
		internal static Object[] TypedArray(List<Object> items, Type type)
		{
			Type et = typeof(Object).IsAssignableFrom(type) ? type : typeof(Component);
			Object[] arr = (Object[])Array.CreateInstance(et, items.Count);
			for (int i = 0; i < items.Count; i++) arr[i] = items[i];
			return arr;
		}

		// The objects of the tree that are live now (active and in the scene), parents first.
		internal static List<GameObject> LiveTree(GameObject root)
		{
			List<GameObject> list = new List<GameObject>();
			if (root.IsLive) AddLive(root, list);
			return list;
		}
		static void AddLive(GameObject go, List<GameObject> list)
		{
			if (go.destroyed || !go.selfActive) return;
			list.Add(go);
			foreach (Transform c in go.transform.children) AddLive(c.gameObject, list);
		}

		static IEnumerable<MonoBehaviour> Behaviours(GameObject go)
		{
			foreach (Component c in go.comps.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.destroyed) yield return mb;
			}
		}

		// A component added to a live object, or an object that became live: Awake, then OnEnable.
		internal static void Awaken(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || mb.awoken) return;
			mb.awoken = true;
			Call(mb, "Awake");
			if (!mb.destroyed && mb.enabled && mb.gameObject.IsLive) Call(mb, "OnEnable");
		}

		internal static void Activated(GameObject root)
		{
			foreach (GameObject go in LiveTree(root))
				foreach (MonoBehaviour mb in Behaviours(go))
				{
					if (!go.IsLive) break;
					if (!mb.awoken) Awaken(mb);
					else if (mb.enabled) Call(mb, "OnEnable");
				}
		}

		internal static void Deactivated(List<GameObject> wereLive)
		{
			foreach (GameObject go in wereLive)
			{
				if (go.IsLive) continue;
				foreach (MonoBehaviour mb in Behaviours(go))
				{
					StopCoroutines(mb);
					if (mb.awoken && mb.enabled) Call(mb, "OnDisable");
				}
			}
		}

		internal static void QueueDestroy(Object obj, float delay)
		{
			pendingDestroy.Add(new KeyValuePair<Object, double>(obj, Time.now + Math.Max(0f, delay)));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			GameObject go = obj as GameObject;
			Component comp = obj as Component;
			if (go != null)
			{
				List<GameObject> tree = new List<GameObject>();
				AddAll(go, tree);
				foreach (GameObject g in tree)
				{
					bool live = g.IsLive;
					foreach (MonoBehaviour mb in Behaviours(g))
					{
						StopCoroutines(mb);
						if (live && mb.awoken && mb.enabled) Call(mb, "OnDisable");
					}
				}
				foreach (GameObject g in tree)
				{
					foreach (MonoBehaviour mb in Behaviours(g))
						if (mb.awoken) Call(mb, "OnDestroy");
					foreach (Component c in g.comps) c.destroyed = true;
					g.destroyed = true;
				}
				Transform p = go.transform.parent;
				if (p != null) p.children.Remove(go.transform);
			}
			else if (comp != null)
			{
				if (comp is Transform) { Debug.LogError("Can't destroy Transform component of '" + comp.gameObject.name + "'."); return; }
				MonoBehaviour mb = comp as MonoBehaviour;
				if (mb != null)
				{
					StopCoroutines(mb);
					if (mb.gameObject.IsLive && mb.awoken && mb.enabled) Call(mb, "OnDisable");
					if (mb.awoken) Call(mb, "OnDestroy");
				}
				comp.destroyed = true;
				comp.gameObject.comps.Remove(comp);
			}
			else obj.destroyed = true;
		}
		static void AddAll(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform c in go.transform.children) AddAll(c.gameObject, list);
		}

		// ---- lifecycle calls ----

		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> lifecycle = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		static MethodInfo Lifecycle(Type type, string name)
		{
			Dictionary<string, MethodInfo> byName;
			if (!lifecycle.TryGetValue(type, out byName)) lifecycle[type] = byName = new Dictionary<string, MethodInfo>();
			MethodInfo m;
			if (!byName.TryGetValue(name, out m))
			{
				m = null;
				// A method with one parameter also counts as a lifecycle method here and is called
				// with that parameter type's default value; Unity reports an error for a parameter
				// on methods such as Update.
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
					foreach (MethodInfo c in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (c.Name == name && c.GetParameters().Length <= 1 && !c.IsGenericMethodDefinition) { m = c; break; }
				byName[name] = m;
			}
			return m;
		}

		internal static object Call(MonoBehaviour mb, string name)
		{
			MethodInfo m = Lifecycle(mb.GetType(), name);
			if (m == null) return null;
			return Invoke(mb, m, m.GetParameters().Length == 0 ? null : new object[] { Default(m.GetParameters()[0].ParameterType) });
		}

		internal static object Invoke(object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}

		static object Default(Type t) { return t.IsValueType ? Activator.CreateInstance(t) : null; }

		static List<MonoBehaviour> LiveBehaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
			{
				if (go.destroyed || !go.IsLive) continue;
				foreach (Component c in go.comps)
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb.destroyed) list.Add(mb);
				}
			}
			return list;
		}

		static bool Runs(MonoBehaviour mb) { return !mb.destroyed && mb.enabled && mb.awoken && mb.gameObject.IsLive; }

		static void RunStarts()
		{
			foreach (MonoBehaviour mb in LiveBehaviours())
			{
				if (mb.started || !Runs(mb)) continue;
				mb.started = true;
				IEnumerator routine = Call(mb, "Start") as IEnumerator;
				if (routine != null && !mb.destroyed) StartCoroutine(mb, routine, "Start");
			}
		}

		static void CallAll(string name)
		{
			foreach (MonoBehaviour mb in LiveBehaviours())
				if (mb.started && Runs(mb) && Lifecycle(mb.GetType(), name) != null) Call(mb, name);
		}

		static void SendToAll(string name, object arg)
		{
			foreach (MonoBehaviour mb in LiveBehaviours())
			{
				if (mb.destroyed) continue;
				MethodInfo m = Lifecycle(mb.GetType(), name);
				if (m == null) continue;
				ParameterInfo[] ps = m.GetParameters();
				Invoke(mb, m, ps.Length == 0 ? null : new object[] { arg ?? Default(ps[0].ParameterType) });
			}
		}

		// ---- messages ----

		static readonly Dictionary<string, MethodInfo> messageMethods = new Dictionary<string, MethodInfo>();

		// The method a message reaches: one taking the value, else one without parameters.
		internal static MethodInfo FindMethod(Type type, string name, object value, bool hasValue)
		{
			string key = type.FullName + "|" + name + "|" + (hasValue ? (value == null ? "null" : value.GetType().FullName) : "-");
			MethodInfo found;
			if (messageMethods.TryGetValue(key, out found)) return found;
			MethodInfo noArg = null, oneArg = null;
			for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 0) { if (noArg == null) noArg = m; }
					else if (ps.Length == 1 && oneArg == null)
					{
						Type pt = ps[0].ParameterType;
						if (!hasValue || (value == null ? !pt.IsValueType : pt.IsInstanceOfType(value))) oneArg = m;
					}
				}
			found = hasValue ? (oneArg ?? noArg) : (noArg ?? oneArg);
			messageMethods[key] = found;
			return found;
		}

		internal static object[] Args(MethodInfo m, object value)
		{
			ParameterInfo[] ps = m.GetParameters();
			if (ps.Length == 0) return null;
			return new object[] { value ?? Default(ps[0].ParameterType) };
		}

		internal static int Deliver(GameObject go, string name, object value, bool hasValue)
		{
			if (go == null || !go.IsLive) return 0;
			int n = 0;
			foreach (MonoBehaviour mb in Behaviours(go))
			{
				if (mb.destroyed) continue;
				MethodInfo m = FindMethod(mb.GetType(), name, value, hasValue);
				if (m == null) continue;
				n++;
				// A message to a method that returns IEnumerator starts it as a coroutine, as in the engine.
				if (Invoke(mb, m, Args(m, value)) is IEnumerator routine) StartCoroutine(mb, routine, name);
			}
			return n;
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null) throw new ArgumentNullException("routine");
			if (owner.destroyed || !owner.gameObject.IsLive)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.gameObject.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine();
			co.owner = owner;
			co.methodName = name;
			co.stack.Push(routine);
			coroutines.Add(co);
			StepCoroutine(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in coroutines)
				if (c.owner == (object)owner) c.done = true;
		}

		const int WaitFrame = 0, WaitSeconds = 1, WaitEndOfFrame = 2, WaitCoroutine = 3;

		static void StepCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (co.owner.destroyed || !co.owner.gameObject.IsLive) { co.done = true; continue; }
				if (endOfFrame != (co.mode == WaitEndOfFrame)) continue;
				if (Ready(co)) StepCoroutine(co);
			}
		}

		static bool Ready(Coroutine co)
		{
			switch (co.mode)
			{
				case WaitSeconds: return Time.frameCount >= co.readyFrame && Time.now >= co.readyTime - 1e-9;
				case WaitCoroutine: return ((Coroutine)co.waitOn).done;
				default: return Time.frameCount >= co.readyFrame;
			}
		}

		static void StepCoroutine(Coroutine co)
		{
			while (!co.done)
			{
				if (co.stack.Count == 0) { co.done = true; return; }
				IEnumerator top = co.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); co.done = true; return; }
				if (co.done) return;
				if (!moved) { co.stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator) { co.stack.Push((IEnumerator)y); continue; }
				co.waitOn = y;
				co.readyFrame = Time.frameCount + 1;
				// A WaitForFixedUpdate gets no special case here, so it resumes after the next
				// frame's Update like any other yielded value; Unity resumes it after the next
				// fixed step.
				if (y is WaitForSeconds) { co.mode = WaitSeconds; co.readyTime = Time.now + ((WaitForSeconds)y).seconds; }
				else if (y is WaitForEndOfFrame) { co.mode = WaitEndOfFrame; co.readyFrame = inEndOfFrame ? Time.frameCount + 1 : Time.frameCount; }
				else if (y is Coroutine) co.mode = WaitCoroutine;
				else co.mode = WaitFrame;
				return;
			}
		}

		// ---- scenes ----

		internal static int SceneIndex(string name)
		{
			int i = sceneNames.IndexOf(name);
			if (i < 0) { sceneNames.Add(name); i = sceneNames.Count - 1; }
			return i;
		}

		internal static AsyncOperation RequestLoad(string name, int index)
		{
			pendingLevel = name;
			pendingIndex = index;
			return new AsyncOperation();
		}

		static void LoadPendingLevel()
		{
			string name = pendingLevel;
			int index = pendingIndex;
			pendingLevel = null;
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad && !go.asset) DestroyNow(go);
			objects.RemoveAll(g => g.destroyed);
			pendingDestroy.RemoveAll(p => p.Key == null);
			Application.SetLoaded(name, index);
			Action build;
			// A name with no registered builder still unloads the current scene and leaves an
			// empty one here; Unity logs an error and keeps the current scene.
			if (builders.TryGetValue(name, out build))
			{
				Debug.Log("Loaded scene '" + name + "'");
				try { build(); }
				catch (Exception e) { Debug.LogException(e); }
			}
			else Debug.Log("Scene '" + name + "' is not registered: loaded an empty scene");
		}

		// ---- prefabs (stand-in API) ----

		// Makes the object tree a prefab asset: kept out of the scene (no updates, not found), survives loads.
		public static GameObject MakePrefab(GameObject go)
		{
			List<GameObject> before = Engine.LiveTree(go);
			go.transform.parent = null;
			go.asset = true;
			Deactivated(before);
			return go;
		}
	}

	internal static class Messages
	{
		static void Report(int receivers, string name, SendMessageOptions options)
		{
			if (receivers == 0 && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		public static void Send(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
		{
			Report(Engine.Deliver(go, name, value, hasValue), name, options);
		}

		public static void Upwards(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
		{
			int n = 0;
			for (Transform t = go.transform; t != null; t = t.parent) n += Engine.Deliver(t.gameObject, name, value, hasValue);
			Report(n, name, options);
		}

		public static void Broadcast(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
		{
			int n = 0;
			foreach (GameObject g in Engine.LiveTree(go)) n += Engine.Deliver(g, name, value, hasValue);
			Report(n, name, options);
		}
	}
}
