// Stand-in for the Unity engine: Object, GameObject, Component, Behaviour and the transform tree.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public partial class Object
	{
		[NonSerialized] internal bool destroyed;
		string objectName = "";

		public virtual string name { get { return objectName; } set { objectName = value; } }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public override bool Equals(object other)
		{
			if (other == null) return IsNull(this);
			Object o = other as Object;
			return !ReferenceEquals(o, null) && this == o;
		}
		public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			Engine.QueueDestroy(obj, t);
		}
		public static void DontDestroyOnLoad(Object target)
		{
			if (IsNull(target)) return;
			GameObject go = target as GameObject;
			if (go == null && target is Component) go = ((Component)target).gameObject;
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}

		public static Object Instantiate(Object original) { return Cloner.Clone(original, false, default(Vector3), default(Quaternion)); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, true, position, rotation); }

		// Components on active scene objects (or scene objects themselves) of the given type.
		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.IsLive) continue;
				if (type.IsInstanceOfType(go)) { found.Add(go); continue; }
				foreach (Component c in go.comps)
					if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
			}
			return Engine.TypedArray(found, type);
		}
		public static Object[] FindSceneObjectsOfType(Type type) { return FindObjectsOfType(type); }
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject owner;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner != null ? owner.transform : null; } }
		public override string name { get { return owner.name; } set { owner.name = value; } }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }
		public bool CompareTag(string tag) { return owner.CompareTag(tag); }

		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string methodName) { owner.SendMessage(methodName); }
		public void SendMessageUpwards(string methodName) { owner.SendMessageUpwards(methodName); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { owner.SendMessageUpwards(methodName, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { owner.SendMessageUpwards(methodName, value, options); }
		public void BroadcastMessage(string methodName) { owner.BroadcastMessage(methodName); }

		// Old shortcut properties.
		public Renderer renderer { get { return owner.renderer; } }
		public Collider collider { get { return owner.collider; } }
		public Rigidbody rigidbody { get { return owner.rigidbody; } }
		public Camera camera { get { return owner.camera; } }
		public AudioSource audio { get { return owner.audio; } }
	}

	public class Behaviour : Component
	{
		[SerializeField] bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null && !destroyed && owner != null && owner.IsLive && mb.awoken)
					Engine.Call(mb, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal List<Component> comps = new List<Component>();
		[NonSerialized] Transform tr;
		[NonSerialized] internal bool keepOnLoad;
		[NonSerialized] internal bool asset;
		[NonSerialized] internal bool selfActive = true;
		string tagName = "Untagged";
		int layerIndex;

		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool register)
		{
			this.name = name;
			tr = new Transform();
			tr.owner = this;
			comps.Add(tr);
			if (register) Engine.Register(this);
		}

		public Transform transform { get { return tr; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is accepted as a tag here, and CompareTag and the tag searches just compare
		/// strings; Unity throws when a tag not defined in the project is assigned.
		/// </summary>
		public string tag { get { return tagName; } set { tagName = value ?? "Untagged"; } }
		/// <summary>
		/// Any int is stored here; Unity accepts only layers 0 to 31 and reports an error for
		/// others.
		/// </summary>
		public int layer { get { return layerIndex; } set { layerIndex = value; } }
		public bool CompareTag(string tag) { return tagName == tag; }

		public bool activeSelf { get { return selfActive; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = tr; t != null; t = t.parent)
					if (!t.gameObject.selfActive) return false;
				return true;
			}
		}
		// Active in hierarchy and part of the scene (not a prefab asset).
		internal bool IsLive { get { return !destroyed && activeInHierarchy && !tr.root.gameObject.asset; } }

		public void SetActive(bool value)
		{
			if (selfActive == value) return;
			bool wasLive = IsLive;
			List<GameObject> before = wasLive ? Engine.LiveTree(this) : null;
			selfActive = value;
			if (!wasLive && IsLive) Engine.Activated(this);
			else if (wasLive && !IsLive) Engine.Deactivated(before);
		}

		public Component AddComponent(Type type)
		{
			foreach (object a in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				Type need = ((RequireComponent)a).required;
				if (need != null && GetComponent(need) == null) AddComponent(need);
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.owner = this;
			comps.Add(c);
			if (IsLive) Engine.Awaken(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in comps)
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component[] GetComponents(Type type)
		{
			List<Object> list = new List<Object>();
			foreach (Component c in comps)
				if (!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
			return (Component[])Engine.TypedArray(list, type);
		}
		public T[] GetComponents<T>() { return (T[])(object)GetComponents(typeof(T)); }

		public Component GetComponentInChildren(Type type)
		{
			Component[] all = GetComponentsInChildren(type, false);
			return all.Length > 0 ? all[0] : null;
		}
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			List<Object> list = new List<Object>();
			CollectInChildren(this, type, includeInactive, list);
			return (Component[])Engine.TypedArray(list, type);
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return (T[])(object)GetComponentsInChildren(typeof(T), includeInactive); }

		static void CollectInChildren(GameObject go, Type type, bool includeInactive, List<Object> list)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			foreach (Component c in go.comps)
				if (!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
			foreach (Transform child in go.tr.children)
				CollectInChildren(child.gameObject, type, includeInactive, list);
		}

		public void SendMessage(string methodName) { Messages.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { Messages.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { Messages.Send(this, methodName, null, false, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Messages.Send(this, methodName, value, true, options); }
		public void SendMessageUpwards(string methodName) { Messages.Upwards(this, methodName, null, false, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { Messages.Upwards(this, methodName, null, false, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { Messages.Upwards(this, methodName, value, true, options); }
		public void BroadcastMessage(string methodName) { Messages.Broadcast(this, methodName, null, false, SendMessageOptions.RequireReceiver); }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		// Finds an active scene object by name, or by a path "a/b/c" below an object named "a".
		public static GameObject Find(string name)
		{
			if (name == null) return null;
			// A leading slash is simply trimmed here, so "/a/b" is searched like "a/b"; in Unity a
			// leading slash limits the search to root objects.
			string[] parts = name.Trim('/').Split(new[] { '/' }, 2);
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (go.name != parts[0] || !go.IsLive) continue;
				if (parts.Length == 1) return go;
				Transform t = go.tr.Find(parts[1]);
				if (t != null && t.gameObject.IsLive) return t.gameObject;
			}
			return null;
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in Engine.SceneObjects())
				if (go.tagName == tag && go.IsLive) return go;
			return null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in Engine.SceneObjects())
				if (go.tagName == tag && go.IsLive) list.Add(go);
			return list.ToArray();
		}
	}

	public partial class Transform : Component, IEnumerable
	{
		[NonSerialized] Transform parentTransform;
		[NonSerialized] internal List<Transform> children = new List<Transform>();

		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent(value, true); }
		}
		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (ReferenceEquals(newParent, null) || newParent.destroyed) newParent = null;
			if (newParent == parentTransform) return;
			for (Transform t = newParent; t != null; t = t.parentTransform)
				if (t == this) throw new InvalidOperationException("Cannot make a transform a child of itself");
			GameObject go = gameObject;
			bool wasLive = go.IsLive;
			List<GameObject> before = wasLive ? Engine.LiveTree(go) : null;
			if (worldPositionStays) CaptureWorld();
			if (parentTransform != null) parentTransform.children.Remove(this);
			parentTransform = newParent;
			if (newParent != null) newParent.children.Add(this);
			if (worldPositionStays) RestoreWorld();
			bool isLive = go.IsLive;
			if (!wasLive && isLive) Engine.Activated(go);
			else if (wasLive && !isLive) Engine.Deactivated(before);
		}
		// Keeping the world placement across a parent change (CoreTransformWorld.cs, on the spatial part).
		partial void CaptureWorld();
		partial void RestoreWorld();
		partial void PlaceWorld(Vector3 position, Quaternion rotation);
		partial void PlaceAsWorld(Transform other);
		internal void Place(Vector3 position, Quaternion rotation) { PlaceWorld(position, rotation); }
		internal void PlaceAs(Transform other) { PlaceAsWorld(other); }
		internal void AddChildRaw(Transform child) { child.parentTransform = this; children.Add(child); }

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.parentTransform != null) t = t.parentTransform;
				return t;
			}
		}

		// A direct child by name, or a path "a/b" of child names (inactive children too).
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.children)
					if (c.gameObject.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}
		public Transform FindChild(string name) { return Find(name); }

		public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }
	}
}
