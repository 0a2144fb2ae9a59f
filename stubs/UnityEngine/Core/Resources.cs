// Stand-in for Unity's Resources, TextAsset and ScriptableObject. A path with a data file under the output's
// Resources/ folder (copied from src/Resources) loads as a TextAsset (a .json file as a ScriptableObject asked by
// type); any other path asked as art or a prefab returns a blank placeholder named after the path.
// Stand-in only: Resources.Add(path, asset) lets a test give the prefab a scene would hold.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] data;
		public TextAsset() : this("") { }
		public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text); }
		internal TextAsset(byte[] bytes) { data = bytes; }
		public string text => Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
		public byte[] bytes => data;
		public override string ToString() => text;
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			Engine.RegisterAsset(so);
			Engine.InvokeAssetMessage(so, "Awake");
			Engine.InvokeAssetMessage(so, "OnEnable");
			return so;
		}
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		/// <summary>The folder of data files; by default Resources/ beside the game's assembly.</summary>
		public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

		internal static void Reset() => cache.Clear();

		/// <summary>Stand-in only: the asset (e.g. a prefab a test built) that Load returns for the path.</summary>
		public static void Add(string path, Object asset)
		{
			foreach (var key in cache.Keys.Where(k => k.EndsWith(":" + path)).ToList()) cache.Remove(key);
			if (asset is GameObject go) MakeAsset(go);
			else if (asset is Component c) MakeAsset(c.gameObject);
			cache[Key(path, asset is Component ? asset.GetType() : typeof(Object))] = asset;
		}

		static void MakeAsset(GameObject go)
		{
			foreach (var g in go.SelfAndDescendants()) g.isAsset = true;
		}

		static string Key(string path, Type type) => type.FullName + ":" + path;

		static string FindFile(string path)
		{
			var dir = Path.Combine(root, Path.GetDirectoryName(path) ?? "");
			if (!Directory.Exists(dir)) return null;
			var name = Path.GetFileName(path);
			return Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name);
		}

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path, Type type)
		{
			if (cache.TryGetValue(Key(path, type), out var hit) && hit) return hit;
			if (typeof(Component).IsAssignableFrom(type) || type == typeof(Object) || type == typeof(GameObject))
				if (cache.TryGetValue(Key(path, typeof(Object)), out var given) && given)
					return type == typeof(Object) || type == typeof(GameObject) ? given
						: (given as GameObject ?? ((Component)given).gameObject).GetComponent(type);
			var asset = Create(path, type);
			if (asset != null) cache[Key(path, type)] = asset;
			return asset;
		}

		static Object Create(string path, Type type)
		{
			var file = FindFile(path);
			var name = Path.GetFileName(path);
			if (file != null && (type == typeof(Object) || type == typeof(TextAsset)))
				return new TextAsset(File.ReadAllBytes(file)) { name = name };
			if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				if (file == null) return null;
				var so = ScriptableObject.CreateInstance(type);
				JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so);
				so.name = name;
				return so;
			}
			if (type == typeof(TextAsset)) return null;
			if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				var prefab = new GameObject(name, true) { isAsset = true };
				if (typeof(Component).IsAssignableFrom(type) && type != typeof(Transform) && type != typeof(RectTransform))
					return prefab.AddComponent(type);
				return prefab;
			}
			var placeholder = (Object)Activator.CreateInstance(type, true);
			placeholder.name = name;
			return placeholder;
		}

		public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
		public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
		public static Object[] LoadAll(string path, Type type)
		{
			var dir = Path.Combine(root, path);
			if (!Directory.Exists(dir)) return new Object[0];
			return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
				.Select(f => Load(path.TrimEnd('/') + "/" + Path.GetFileNameWithoutExtension(f), type))
				.Where(o => o != null).ToArray();
		}

		public static void UnloadAsset(Object assetToUnload) { }
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
	}
}
