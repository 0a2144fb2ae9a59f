// Stand-in only: the engine's player loop. The host and the tests run frames with RunFrame/RunFrames/RunUntil;
// it calls the scripts' messages (Awake, OnEnable, the start-up OnApplicationPause(false), Start, FixedUpdate,
// Update, LateUpdate, OnDisable, OnDestroy) by reflection as Unity does, resumes coroutines, fires Invoke, destroys
// at end of frame and switches scenes. PauseApp and FocusApp send the app's pause and focus messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>
		/// RunFrame hands this fixed step to Time.Advance on every frame, so game time grows by the
		/// same amount each frame, where Unity's frame time follows the real frame rate.
		/// </summary>
		public const float FrameTime = 1f / 60f;

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Object> assets = new List<Object>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
		static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>Exceptions the scripts threw inside engine callbacks (Unity logs them and goes on).</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();

		class InvokeEntry { public MonoBehaviour target; public string method; public float time; public float repeat; }

		/// <summary>Destroys every object and resets time, scenes, data folder and caches: a fresh start.</summary>
		public static void Reset(string persistentDataPath = null)
		{
			// Destroy callbacks may create objects (a singleton's find-or-create): those are destroyed too.
			for (var roots = Roots(); roots.Count > 0; roots = Roots()) foreach (var go in roots) DestroyNow(go);
			objects.Clear(); assets.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); Exceptions.Clear();
			Time.Reset();
			SceneManagement.SceneManager.Reset();
			Resources.Reset();
			Application.Reset(persistentDataPath);
			Debug.logs.Clear();
			Input.Reset();
			Physics2D.gravity = new Vector2(0f, -9.81f);
		}

		static List<GameObject> Roots() => objects.Where(g => !g.destroyed && g.transform.parent == null).ToList();

		internal static void Register(GameObject go) => objects.Add(go);
		internal static void RegisterAsset(Object asset) => assets.Add(asset);

		internal static IEnumerable<GameObject> SceneObjects() => objects.Where(g => !g.destroyed && !g.isAsset).ToList();

		internal static IEnumerable<Object> FindObjects(Type type)
		{
			foreach (var go in SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsAssignableFrom(typeof(GameObject))) { yield return go; continue; }
				foreach (var c in go.components)
					if (!c.destroyed && type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)) yield return c;
			}
			foreach (var a in assets)
				if (!a.destroyed && type.IsInstanceOfType(a) && a is ScriptableObject) yield return a;
		}

		// ---- frames ----
		public static void RunFrame()
		{
			Time.Advance(FrameTime);
			RunStarts();
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
			{
				Time.fixedTime += Time.fixedDeltaTime;
				Time.inFixedTimeStep = true;
				ForEachBehaviour("FixedUpdate");
				Time.inFixedTimeStep = false;
				ResumeCoroutines(Wait.FixedUpdate);
			}
			ForEachBehaviour("Update");
			RunInvokes();
			ResumeCoroutines(Wait.Frame);
			ForEachBehaviour("LateUpdate");
			ResumeCoroutines(Wait.EndOfFrame);
			Networking.HostMapping.WaitForRequests();
			ProcessDestroyQueue();
			SceneManagement.SceneManager.ProcessPending();
		}
		public static void RunFrames(int count) { for (int i = 0; i < count; i++) RunFrame(); }
		/// <summary>Runs frames until the condition holds (true) or the frame limit passes (false); web requests sent
		/// before it (e.g. by a button the caller pressed) are answered before the condition is first checked.</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames = 10000)
		{
			Networking.HostMapping.WaitForRequests();
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition()) return true;
				RunFrame();
			}
			return condition();
		}
		/// <summary>The app is paused (true) or resumed (false): OnApplicationPause to every active script.</summary>
		public static void PauseApp(bool paused) => SendToAll("OnApplicationPause", paused);
		/// <summary>The app loses (false) or regains (true) focus: OnApplicationFocus to every active script.</summary>
		public static void FocusApp(bool focused) => SendToAll("OnApplicationFocus", focused);

		internal static void SendToAll(string message, object arg = null)
		{
			foreach (var b in LiveBehaviours())
				if (b is MonoBehaviour mb && mb.awoken && !mb.destroyed) InvokeMessage(mb, message, arg);
		}

		/// <summary>Runs frames for the given seconds of game time.</summary>
		public static void RunSeconds(float seconds) => RunFrames(Mathf.CeilToInt(seconds / (FrameTime * Mathf.Max(Time.timeScale, 0.0001f))));

		static IEnumerable<Behaviour> LiveBehaviours() =>
			objects.Where(g => !g.destroyed && !g.isAsset && g.activeInHierarchy).SelectMany(g => g.components.OfType<Behaviour>()).ToList();

		static void RunStarts()
		{
			for (int pass = 0; pass < 10; pass++)
			{
				var pending = LiveBehaviours().Where(b => b is MonoBehaviour && b.awoken && !b.started && b.isActiveAndEnabled).ToList();
				if (pending.Count == 0) return;
				foreach (var b in pending)
				{
					if (b.started || !b.isActiveAndEnabled) continue;
					b.started = true;
					CallMessage((MonoBehaviour)b, "Start");
				}
			}
		}

		static void ForEachBehaviour(string message)
		{
			foreach (var b in LiveBehaviours())
				if (b is MonoBehaviour mb && mb.started && mb.isActiveAndEnabled) CallMessage(mb, message);
		}

		// ---- life cycle ----
		internal static void Activate(GameObject root)
		{
			if (!root.activeInHierarchy || root.isAsset) return;
			foreach (var go in root.SelfAndDescendants().ToList())
			{
				if (!go.activeInHierarchy) continue;
				foreach (var c in go.components.ToList()) AwakeAndEnable(c);
			}
		}

		internal static void AwakeAndEnable(Component c)
		{
			if (!(c is Behaviour b) || c.destroyed || c.gameObject.isAsset || !c.gameObject.activeInHierarchy) return;
			bool starting = !b.awoken;
			if (starting)
			{
				b.awoken = true;
				if (b is MonoBehaviour mb) CallMessage(mb, "Awake");
			}
			if (b.enabled && !b.enabledCalled && !b.destroyed && b.gameObject.activeInHierarchy)
			{
				b.enabledCalled = true;
				if (b is MonoBehaviour mb) CallMessage(mb, "OnEnable");
			}
			if (starting && !b.destroyed && b is MonoBehaviour started) InvokeMessage(started, "OnApplicationPause", false);
		}

		internal static void Deactivate(GameObject root)
		{
			foreach (var go in root.SelfAndDescendants().ToList())
				foreach (var b in go.components.OfType<Behaviour>().ToList())
				{
					if (b is MonoBehaviour mb) StopCoroutines(mb, c => true);
					Disable(b);
				}
		}

		static void Disable(Behaviour b)
		{
			if (!b.enabledCalled) return;
			b.enabledCalled = false;
			if (b is MonoBehaviour mb) CallMessage(mb, "OnDisable");
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b.enabled) AwakeAndEnable(b);
			else Disable(b);
		}

		internal static void ScheduleDestroy(Object obj, float delay) => destroyQueue.Add((obj, Time.time + delay));

		static void ProcessDestroyQueue()
		{
			var due = destroyQueue.Where(d => d.time <= Time.time).ToList();
			foreach (var d in due) { destroyQueue.Remove(d); DestroyNow(d.obj); }
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				foreach (var child in go.transform.Children.ToList()) DestroyNow(child.gameObject);
				foreach (var c in go.components.ToList()) DestroyComponent(c);
				go.destroyed = true;
				go.transform.SetParentRaw(null);
				objects.Remove(go);
			}
			else if (obj is Transform t) DestroyNow(t.gameObject);
			else if (obj is Component c)
			{
				DestroyComponent(c);
				c.gameObject.components.Remove(c);
			}
			else obj.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			if (c is Behaviour b)
			{
				if (b is MonoBehaviour mb) StopCoroutines(mb, co => true);
				Disable(b);
				c.destroyed = true;
				if (b.awoken && b is MonoBehaviour m) CallMessage(m, "OnDestroy");
				invokes.RemoveAll(i => i.target == c);
			}
			c.destroyed = true;
		}

		internal static void UnloadScene()
		{
			foreach (var go in objects.Where(g => !g.destroyed && !g.isAsset && g.transform.parent == null && !g.dontDestroyOnLoad).ToList())
				DestroyNow(go);
		}

		// ---- messages ----
		internal static MethodInfo FindMethod(Type type, string name, object arg = null)
		{
			var key = (type, name + (arg == null ? "" : "/" + arg.GetType().FullName));
			if (methodCache.TryGetValue(key, out var m)) return m;
			for (var t = type; t != null && m == null; t = t.BaseType)
			{
				var candidates = t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1).ToList();
				m = candidates.FirstOrDefault(x => arg != null && x.GetParameters().Length == 1 && x.GetParameters()[0].ParameterType.IsInstanceOfType(arg))
					?? candidates.FirstOrDefault(x => x.GetParameters().Length == 0)
					?? candidates.FirstOrDefault(x => arg == null && x.GetParameters().Length == 1 && !x.GetParameters()[0].ParameterType.IsValueType)
					?? candidates.FirstOrDefault(x => x.GetParameters().Length == 1 && x.GetParameters()[0].IsOptional);
			}
			methodCache[key] = m;
			return m;
		}

		static void CallMessage(MonoBehaviour target, string message) => InvokeMessage(target, message, null);

		internal static void InvokeAssetMessage(Object target, string message)
		{
			var m = FindMethod(target.GetType(), message);
			if (m == null || m.GetParameters().Length > 0) return;
			try { m.Invoke(target, null); }
			catch (TargetInvocationException e) { Report(e.InnerException); }
		}

		/// <summary>Calls a message method by name (any visibility); an IEnumerator result runs as a coroutine.</summary>
		internal static bool InvokeMessage(MonoBehaviour target, string message, object arg)
		{
			var m = FindMethod(target.GetType(), message, arg);
			if (m == null) return false;
			try
			{
				var ps = m.GetParameters();
				object result = m.Invoke(target, ps.Length == 0 ? null : new[] { arg ?? (ps[0].IsOptional ? ps[0].DefaultValue : null) });
				if (result is IEnumerator routine) StartCoroutine(target, routine, message);
			}
			catch (TargetInvocationException e) { Report(e.InnerException); }
			return true;
		}

		internal static void Report(Exception e)
		{
			Exceptions.Add(e);
			Debug.LogException(e);
		}

		// ---- coroutines ----
		internal enum Wait { Frame, FixedUpdate, EndOfFrame }

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) throw new ArgumentNullException(nameof(routine));
			var co = new Coroutine { Owner = owner, Routine = routine, MethodName = methodName };
			co.Stack.Push(routine);
			// For a script on an inactive object this logs the same error as Unity but returns a
			// Coroutine already marked done, where Unity returns null, so callers that test the
			// result for null see a difference.
			if (!owner.isActiveAndEnabled && !(owner.gameObject != null && owner.gameObject.activeInHierarchy))
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				co.Done = true;
				return co;
			}
			coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (var co in coroutines.Where(c => c.Owner == owner && which(c)).ToList())
			{
				co.Done = true;
				coroutines.Remove(co);
			}
		}

		static void ResumeCoroutines(Wait phase)
		{
			foreach (var co in coroutines.ToList())
			{
				if (co.Done || !Ready(co, phase)) continue;
				Step(co);
			}
			coroutines.RemoveAll(c => c.Done);
		}

		static bool Ready(Coroutine co, Wait phase)
		{
			var w = co.Waiting;
			switch (w)
			{
				case WaitForEndOfFrame _: return phase == Wait.EndOfFrame;
				case WaitForFixedUpdate _: return phase == Wait.FixedUpdate;
				case WaitForSeconds s: return phase == Wait.Frame && Time.time >= co.WaitStart + s.seconds;
				case Coroutine other: return phase == Wait.Frame && other.Done;
				case AsyncOperation op: return phase == Wait.Frame && op.isDone;
				default: return phase == Wait.Frame && co.WaitFrame < Time.frameCount;
			}
		}

		static void Step(Coroutine co)
		{
			while (true)
			{
				if (co.Done) return;
				if (co.Owner == null || co.Owner.destroyed) { co.Done = true; return; }
				var top = co.Stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { co.Done = true; Report(e); return; }
				if (!moved)
				{
					co.Stack.Pop();
					if (co.Stack.Count == 0) { co.Done = true; return; }
					continue;
				}
				var current = top.Current;
				if (current is IEnumerator nested && !(current is AsyncOperation))
				{
					co.Stack.Push(nested);
					continue;
				}
				co.Waiting = current;
				co.WaitStart = Time.time;
				co.WaitFrame = Time.frameCount;
				return;
			}
		}

		// ---- Invoke ----
		internal static void ScheduleInvoke(MonoBehaviour target, string method, float time, float repeat) =>
			invokes.Add(new InvokeEntry { target = target, method = method, time = Time.time + time, repeat = repeat });
		internal static void CancelInvoke(MonoBehaviour target, string method) =>
			invokes.RemoveAll(i => i.target == target && (method == null || i.method == method));
		internal static bool IsInvoking(MonoBehaviour target, string method) =>
			invokes.Any(i => i.target == target && (method == null || i.method == method));

		static void RunInvokes()
		{
			foreach (var i in invokes.Where(i => i.time <= Time.time).ToList())
			{
				if (i.repeat > 0f) i.time += i.repeat; else invokes.Remove(i);
				if (i.target == null) { invokes.Remove(i); continue; }
				if (i.target.isActiveAndEnabled || i.repeat <= 0f) CallMessage(i.target, i.method);
			}
		}
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour Owner;
		internal IEnumerator Routine;
		internal string MethodName;
		internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
		internal object Waiting;
		internal float WaitStart;
		internal int WaitFrame;
		internal bool Done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}
	public sealed class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float until;
		public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
		public override bool keepWaiting => Time.realtimeSinceStartup < until;
	}
	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting => !predicate();
	}
	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting => predicate();
	}

	public class AsyncOperation : YieldInstruction
	{
		internal Func<bool> doneCheck = () => true;
		internal float progressValue;
		internal Action loaded;
		public virtual bool isDone => doneCheck();
		public float progress => isDone ? 1f : progressValue;
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
		public event Action<AsyncOperation> completed;
		internal void RaiseCompleted() => completed?.Invoke(this);
	}
}
