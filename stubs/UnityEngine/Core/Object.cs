// Stand-in for Unity's UnityEngine.Object: names, ids, Destroy at end of frame, Instantiate cloning, Find, Unity's == null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

	public class Object
	{
		static int nextId;
		readonly int id = ++nextId;
		internal bool destroyed;
		string objectName = "";

		public virtual string name { get => objectName; set => objectName = value ?? ""; }
		public HideFlags hideFlags { get; set; }
		public int GetInstanceID() => id;

		static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);
		public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
		public override int GetHashCode() => id;
		public override string ToString() => name + " (" + GetType().FullName + ")";

		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			Engine.ScheduleDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);
		/// <summary>
		/// allowDestroyingAssets is ignored and the object is destroyed either way, where Unity
		/// refuses to destroy a project asset unless it is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (IsNull(obj)) return;
			Engine.DestroyNow(obj);
		}
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// The root of the target's hierarchy is marked even when the target is a child, where
			// Unity works only for root objects and warns otherwise; the object's scene is also
			// left as it was, where Unity moves it to its own DontDestroyOnLoad scene.
			if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
		}

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object FindObjectOfType(Type type) => Engine.FindObjects(type).FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindObjects(typeof(T)).Cast<T>().ToArray();
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = Engine.FindObjects(type).ToArray();
			var typed = Array.CreateInstance(type, found.Length);
			Array.Copy(found, typed, found.Length);
			return (Object[])typed;
		}

		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
			=> (T)Instantiate((Object)original, parent, worldPositionStays);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
			=> (T)Instantiate((Object)original, position, rotation);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
			=> (T)Instantiate((Object)original, position, rotation, parent);
		public static Object Instantiate(Object original) => Clone(original, null, false, null, null);
		public static Object Instantiate(Object original, Transform parent) => Clone(original, parent, false, null, null);
		public static Object Instantiate(Object original, Transform parent, bool worldPositionStays) => Clone(original, parent, worldPositionStays, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, null, true, position, rotation);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Clone(original, parent, true, position, rotation);

		static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				// An object that is neither a GameObject nor a component, such as a
				// ScriptableObject, gets all its fields copied, unserialized ones included, where
				// Unity's Instantiate copies only serialized fields.
				var copy = (Object)CopyFields(original, null, true);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>();
			GameObject clone = CloneTree(source, map);
			clone.name = source.name + "(Clone)";
			if (parent != null) clone.transform.SetParent(parent, worldPositionStays);
			if (position.HasValue) clone.transform.position = position.Value;
			if (rotation.HasValue) clone.transform.rotation = rotation.Value;
			foreach (var pair in map.ToList())
				if (pair.Key is Component c && !(c is Transform)) RemapFields(pair.Value, map);
			Engine.Activate(clone);
			return original is Component ? (Object)map[original] : clone;
		}

		static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
		{
			var clone = new GameObject(source.name, true);
			map[source] = clone;
			clone.tag = source.tag;
			clone.layer = source.layer;
			clone.activeSelfValue = source.activeSelf;
			clone.transform.CopyFrom(source.transform);
			map[source.transform] = clone.transform;
			foreach (var c in source.components.ToList())
			{
				if (c is Transform) continue;
				var copy = (Component)CopyFields(c, null, c.GetType().Assembly == typeof(Object).Assembly);
				map[c] = copy;
				clone.Attach(copy);
			}
			foreach (Transform child in source.transform.Children.ToList())
			{
				var childClone = CloneTree(child.gameObject, map);
				childClone.transform.SetParentRaw(clone.transform);
			}
			return clone;
		}

		internal static bool UnitySerialized(FieldInfo f) =>
			!f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized && !f.IsLiteral &&
			(f.IsPublic || f.IsDefined(typeof(SerializeField), true));

		static IEnumerable<FieldInfo> InstanceFields(Type t)
		{
			for (; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					yield return f;
		}

		// Copies a component or asset: engine stand-in types keep all their fields, game types their serialized ones (as Unity).
		static object CopyFields(object source, object target, bool allFields)
		{
			var type = source.GetType();
			target = target ?? Activator.CreateInstance(type, true);
			foreach (var f in InstanceFields(type))
				if (allFields || UnitySerialized(f))
					f.SetValue(target, CopyValue(f.GetValue(source)));
			if (source is Behaviour b) ((Behaviour)target).enabled = b.enabled;
			return target;
		}

		static object CopyValue(object value)
		{
			if (value == null || value is Object || value is string || value.GetType().IsValueType && value.GetType().IsPrimitive) return value;
			var type = value.GetType();
			if (value is Array arr)
			{
				var copy = (Array)arr.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(copy.GetValue(i)), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(type);
				foreach (var item in (IList)value) list.Add(CopyValue(item));
				return list;
			}
			// A nested [Serializable] class is copied with all its fields, private and
			// unserialized ones too, where Unity copies only its serialized fields.
			if (type.IsDefined(typeof(SerializableAttribute), false) && !type.IsValueType && !typeof(Delegate).IsAssignableFrom(type))
			{
				var copy = RuntimeHelpers_GetUninitialized(type);
				for (var t = type; t != null && t != typeof(object); t = t.BaseType)
					foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						f.SetValue(copy, CopyValue(f.GetValue(value)));
				return copy;
			}
			// A value of any other class, such as a dictionary or a class without [Serializable],
			// is shared with the original, where Unity does not serialize such a field, so its
			// clone does not get the original's value.
			return value;
		}

		static object RuntimeHelpers_GetUninitialized(Type t) => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);

		// Points references to the original hierarchy at the clone's objects.
		static void RemapFields(object target, Dictionary<object, object> map)
		{
			// Only references held directly in a field or in a list or array element are pointed
			// at the clone, not those inside nested [Serializable] objects, which Unity's
			// Instantiate remaps as well.
			foreach (var f in InstanceFields(target.GetType()))
			{
				var v = f.GetValue(target);
				if (v is Object o && map.TryGetValue(o, out var mapped)) f.SetValue(target, mapped);
				else if (v is IList list && !(v is Array a && a.IsReadOnly))
					for (int i = 0; i < list.Count; i++)
						if (list[i] is Object lo && map.TryGetValue(lo, out var lm)) list[i] = lm;
			}
		}
	}

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
