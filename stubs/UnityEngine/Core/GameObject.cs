// Stand-in for Unity's UnityEngine.GameObject: active state, tag, layer, components, Find.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		internal bool dontDestroyOnLoad;
		internal bool isAsset;
		internal SceneManagement.Scene sceneValue;
		Transform transformValue;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (var t in components)
				if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
		}

		internal GameObject(string name, bool rect)
		{
			this.name = name;
			sceneValue = SceneManagement.SceneManager.GetActiveScene();
			// Every public constructor and the cloning in Object pass rect as true, so each object
			// here starts with a RectTransform, where a new Unity GameObject gets a plain
			// Transform until a RectTransform is added.
			transformValue = rect ? new RectTransform() : new Transform();
			Attach(transformValue);
			Engine.Register(this);
		}

		public Transform transform => transformValue;
		public GameObject gameObject => this;
		/// <summary>
		/// Any string is accepted as a tag, where Unity throws when the tag is not defined in its
		/// tag list.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public bool isStatic { get; set; }
		public SceneManagement.Scene scene => sceneValue;
		public bool activeSelf => activeSelfValue;
		public bool activeInHierarchy => !destroyed && activeSelfValue && (transformValue.parent == null || transformValue.parent.gameObject.activeInHierarchy);

		internal void Attach(Component c)
		{
			c.gameObjectValue = this;
			components.Add(c);
			if (c is Transform t && t != transformValue)
			{
				components.Remove(transformValue);
				components.Remove(t);
				components.Insert(0, t);
				t.CopyFrom(transformValue);
				transformValue = t;
			}
		}

		internal void ReplaceTransform<T>() where T : Transform, new()
		{
			if (transformValue is T) return;
			var old = transformValue;
			var t = new T();
			t.gameObjectValue = this;
			t.CopyFrom(old);
			t.AdoptHierarchy(old);
			components[components.IndexOf(old)] = t;
			transformValue = t;
		}

		public void SetActive(bool value)
		{
			if (activeSelfValue == value) return;
			bool wasActive = activeInHierarchy;
			activeSelfValue = value;
			if (!wasActive && activeInHierarchy) Engine.Activate(this);
			else if (wasActive && !activeInHierarchy) Engine.Deactivate(this);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			if (typeof(RectTransform) == type) { ReplaceTransform<RectTransform>(); return transformValue; }
			if (typeof(Transform) == type) return transformValue;
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (rt != null && GetComponent(rt) == null && !rt.IsAbstract) AddComponent(rt);
			var c = NewComponent(type);
			Attach(c);
			if (activeInHierarchy) Engine.AwakeAndEnable(c);
			return c;
		}

		/// <summary>A class without a parameterless constructor (e.g. one with only a parameterised one) is made as Unity makes it: its own constructor does not run, its bases' do.</summary>
		static Component NewComponent(Type type)
		{
			const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
			if (type.GetConstructor(flags, null, Type.EmptyTypes, null) != null) return (Component)Activator.CreateInstance(type, true);
			var c = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
			var baseType = type.BaseType;
			while (baseType.GetConstructor(flags, null, Type.EmptyTypes, null) == null) baseType = baseType.BaseType;
			baseType.GetConstructor(flags, null, Type.EmptyTypes, null).Invoke(c, null);
			return (Component)c;
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
		public Component GetComponent(string type) => components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type);
		public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
		public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
		public Component[] GetComponents(Type type) => components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
		public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

		internal IEnumerable<GameObject> SelfAndDescendants()
		{
			yield return this;
			foreach (var child in transformValue.Children.ToList())
				foreach (var go in child.gameObject.SelfAndDescendants())
					yield return go;
		}

		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
		public Component GetComponentInChildren(Type type, bool includeInactive) =>
			SelfAndDescendants().Where(g => includeInactive || g.activeInHierarchy).Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null);
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) =>
			SelfAndDescendants().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
		public T GetComponentInParent<T>()
		{
			for (var t = transformValue; t != null; t = t.parent)
			{
				var c = t.gameObject.GetComponent<T>();
				if (c != null && t.gameObject.activeInHierarchy) return c;
			}
			return default(T);
		}
		public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);
		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			var list = new List<T>();
			for (var t = transformValue; t != null; t = t.parent)
				if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
			return list.ToArray();
		}

		public bool CompareTag(string tag) => this.tag == tag;

		public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (var c in components.ToList())
				if (c is MonoBehaviour mb) received |= Engine.InvokeMessage(mb, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void BroadcastMessage(string methodName, object parameter) => BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
		public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			foreach (var go in SelfAndDescendants().Where(g => g.activeInHierarchy).ToList())
				go.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				var parts = name.Trim('/').Split('/');
				// A path is matched only from a root object named by its first part, even without
				// a leading slash, where Unity lets a path without a leading slash start at an
				// object that has a parent.
				foreach (var root in Engine.SceneObjects().Where(g => g.transform.parent == null && g.activeInHierarchy && g.name == parts[0]))
				{
					var t = root.transform.Find(string.Join("/", parts.Skip(1)));
					if (parts.Length == 1) return root;
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			return Engine.SceneObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
		}
		public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
		public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
		/// <summary>
		/// An undefined tag gives an empty array here, and null from FindGameObjectWithTag, unlike
		/// Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) =>
			Engine.SceneObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
	}
}
