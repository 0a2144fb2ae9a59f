// Stand-in for Unity's SceneManagement: LoadScene switches the active scene at the end of the frame, destroys what
// is not DontDestroyOnLoad and raises sceneLoaded. Scenes are editor assets and are not written: a loaded scene holds
// no objects unless the host or a test builds them (e.g. in a sceneLoaded handler). Stand-in only: `history` lists
// the scenes loaded, in order.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene
	{
		internal string sceneName;
		internal int index;
		public string name => sceneName;
		public int buildIndex => index;
		public bool isLoaded => sceneName != null;
		public bool IsValid() => sceneName != null;
		public string path => "Assets/Scenes/" + sceneName + ".unity";
		public int rootCount => GetRootGameObjects().Length;
		public GameObject[] GetRootGameObjects()
		{
			var n = sceneName;
			return Engine.SceneObjects().Where(g => g.transform.parent == null && g.scene.name == n).ToArray();
		}
		public override bool Equals(object obj) => obj is Scene s && s.sceneName == sceneName;
		public override int GetHashCode() => (sceneName ?? "").GetHashCode();
		public static bool operator ==(Scene a, Scene b) => a.Equals(b);
		public static bool operator !=(Scene a, Scene b) => !a.Equals(b);
	}

	public static class SceneManager
	{
		static Scene active;
		static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> pending = new List<(string, LoadSceneMode, AsyncOperation)>();

		/// <summary>Stand-in only: the build's scene list (names by index) and the scenes loaded so far.</summary>
		public static readonly List<string> buildScenes = new List<string>();
		public static readonly List<string> history = new List<string>();

		public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityEngine.Events.UnityAction<Scene> sceneUnloaded;
		public static event UnityEngine.Events.UnityAction<Scene, Scene> activeSceneChanged;

		public static int sceneCount => 1;
		public static int sceneCountInBuildSettings => buildScenes.Count;

		internal static void Reset()
		{
			pending.Clear();
			history.Clear();
			sceneLoaded = null;
			sceneUnloaded = null;
			activeSceneChanged = null;
			SetActive("Start");
		}

		/// <summary>Stand-in only: makes the named scene the active one at once, as the engine does for the first scene.</summary>
		public static void SetActive(string name) => active = new Scene { sceneName = name, index = buildScenes.IndexOf(name) };

		public static Scene GetActiveScene() => active;
		public static Scene GetSceneByName(string name) => name == active.name ? active : default(Scene);
		public static bool SetActiveScene(Scene scene) { active = scene; return true; }

		public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
		public static void LoadScene(int sceneBuildIndex) => LoadScene(NameOf(sceneBuildIndex), LoadSceneMode.Single);
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => LoadScene(NameOf(sceneBuildIndex), mode);
		public static void LoadScene(string sceneName, LoadSceneMode mode) => pending.Add((sceneName, mode, null));

		public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(NameOf(sceneBuildIndex), LoadSceneMode.Single);
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			bool done = false;
			var op = new AsyncOperation { progressValue = 0.9f };
			op.doneCheck = () => done;
			pending.Add((sceneName, mode, op));
			op.loaded = () => done = true;
			return op;
		}

		static string NameOf(int index) => index >= 0 && index < buildScenes.Count ? buildScenes[index] : "Scene" + index;

		internal static void ProcessPending()
		{
			foreach (var p in pending.ToList())
			{
				if (p.op != null && !p.op.allowSceneActivation) continue;
				pending.Remove(p);
				Load(p.name, p.mode);
				if (p.op != null) { p.op.loaded(); p.op.RaiseCompleted(); }
			}
		}

		static void Load(string name, LoadSceneMode mode)
		{
			history.Add(name);
			var scene = new Scene { sceneName = name, index = buildScenes.IndexOf(name) };
			if (mode == LoadSceneMode.Single)
			{
				var old = active;
				Engine.UnloadScene();
				sceneUnloaded?.Invoke(old);
				active = scene;
				Time.LevelLoaded();
				activeSceneChanged?.Invoke(old, scene);
			}
			sceneLoaded?.Invoke(scene, mode);
		}
	}
}
