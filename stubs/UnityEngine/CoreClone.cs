// Stand-in for the Unity engine: Instantiate's copy of an object tree and of its components' fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

#pragma warning disable SYSLIB0050 // the Serializable/NonSerialized marks are read only to choose what to copy

namespace UnityEngine
{
	public partial class Object
	{
		internal Object ShallowCopy() { return (Object)MemberwiseClone(); }
	}

	internal static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		public static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject;
			if (srcGo == null && original is Component) srcGo = ((Component)original).gameObject;
			if (srcGo == null)
			{
				// An object that belongs to no GameObject gets a shallow field-by-field copy here,
				// so its lists, arrays and other reference fields are shared with the original;
				// Unity copies its serialized fields instead.
				Object copy = original.ShallowCopy();
				copy.name = original.name + "(Clone)";
				return copy;
			}

			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			List<GameObject> made = new List<GameObject>();
			GameObject root = CopyTree(srcGo, null, map, pairs, made);
			root.name = srcGo.name + "(Clone)";
			foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map);

			if (place) root.transform.Place(position, rotation);
			else if (srcGo.transform.parent != null) root.transform.PlaceAs(srcGo.transform);

			foreach (GameObject go in made) Engine.Register(go);
			if (root.IsLive) Engine.Activated(root);
			return original is GameObject ? root : (Object)map[original];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map,
			List<KeyValuePair<Component, Component>> pairs, List<GameObject> made)
		{
			GameObject go = new GameObject(src.name, false);
			go.tag = src.tag;
			go.layer = src.layer;
			go.selfActive = src.selfActive;
			made.Add(go);
			map[src] = go;
			if (parent != null) parent.AddChildRaw(go.transform);
			foreach (Component c in src.comps)
			{
				if (c.destroyed) continue;
				Component copy;
				if (c is Transform) copy = go.transform;
				else
				{
					copy = (Component)Activator.CreateInstance(c.GetType(), true);
					copy.owner = go;
					go.comps.Add(copy);
				}
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in src.transform.children)
				CopyTree(child.gameObject, go.transform, map, pairs, made);
			return go;
		}

		// Copies the instance fields of the component's own classes and Behaviour's enabled flag
		// (not the engine's bookkeeping).
		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(object) && t != typeof(Object)
				&& t != typeof(Component); t = t.BaseType)
			{
				if (t == typeof(MonoBehaviour)) continue;
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					// Private fields are copied here unless marked NonSerialized; Unity copies
					// only serialized fields and leaves other private fields at their defaults.
					if ((f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
					object v = f.GetValue(src);
					if (KeepsOwn(v)) continue;
					f.SetValue(dst, CopyValue(v, map));
				}
			}
		}

		// Collections other than lists and arrays are not carried over: the copy keeps its own.
		static bool KeepsOwn(object v)
		{
			if (v == null) return false;
			Type t = v.GetType();
			return t.IsGenericType && t.Namespace == "System.Collections.Generic" && t.GetGenericTypeDefinition() != typeof(List<>);
		}

		static object CopyValue(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			object mapped;
			if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
			Type t = v.GetType();
			if (t.IsValueType || v is string || v is Delegate) return v;
			// A list, array or serializable object held by two fields ends up as one shared copy
			// here; Unity gives each field its own copy.
			if (map.TryGetValue(v, out mapped)) return mapped;
			if (t.IsArray)
			{
				Array src = (Array)v;
				Array copy = (Array)src.Clone();
				map[v] = copy;
				Type et = t.GetElementType();
				if (!et.IsPrimitive && !et.IsEnum && et != typeof(string) && src.Rank == 1)
					for (int i = 0; i < src.Length; i++) copy.SetValue(CopyValue(src.GetValue(i), map), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList src = (IList)v;
				IList copy = (IList)Activator.CreateInstance(t);
				map[v] = copy;
				foreach (object item in src) copy.Add(CopyValue(item, map));
				return copy;
			}
			// The project's own serializable classes are copied as values too.
			if ((t.Attributes & TypeAttributes.Serializable) != 0 && t.Assembly != typeof(object).Assembly && t.IsClass)
			{
				object copy = RuntimeHelpers.GetUninitializedObject(t);
				map[v] = copy;
				for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
					foreach (FieldInfo f in b.GetFields(Fields))
						f.SetValue(copy, CopyValue(f.GetValue(v), map));
				return copy;
			}
			return v;
		}
	}
}
