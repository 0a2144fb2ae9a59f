// Stand-in for iTween: a component on the target that runs ValueTo/MoveTo/MoveFrom over frames and calls back by method name (SendMessage).
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		linear,
		easeOutExpo,
		easeOutCirc,
		easeOutBack,
		easeInBack,
		easeOutQuart,
		easeInCubic,
		easeOutCubic,
		easeInOutCubic,
		easeInOutQuad,
		easeInOutSine
	}

	public enum LoopType
	{
		none,
		loop,
		pingPong
	}

	private Hashtable args;
	private bool move;
	private float time;
	private float delay;
	private EaseType easeType;
	private LoopType loopType;
	private object from;
	private object to;
	private float clock;
	private bool begun;
	private bool stopped;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable();
		// An odd argument count silently drops the last item here, while iTween logs an error and
		// returns null.
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			table[args[i]] = args[i + 1];
		}
		return table;
	}

	public static void ValueTo(GameObject target, Hashtable args)
	{
		Launch(target, args, false);
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, args, true);
	}

	public static void MoveTo(GameObject target, Vector3 position, float time)
	{
		MoveTo(target, Hash("position", position, "time", time));
	}

	public static void MoveFrom(GameObject target, Vector3 position, float time)
	{
		Vector3 end = target.transform.position;
		target.transform.position = position;
		MoveTo(target, Hash("position", end, "time", time));
	}

	public static void Stop(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			tween.stopped = true;
			Destroy(tween);
		}
	}

	private static void Launch(GameObject target, Hashtable args, bool move)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.args = args;
		tween.move = move;
		tween.time = args.Contains("time") ? Convert.ToSingle(args["time"]) : 1f;
		tween.delay = args.Contains("delay") ? Convert.ToSingle(args["delay"]) : 0f;
		tween.easeType = args.Contains("easetype") ? (EaseType)args["easetype"] : EaseType.easeOutExpo;
		tween.loopType = args.Contains("looptype") ? (LoopType)args["looptype"] : LoopType.none;
	}

	private void Update()
	{
		if (stopped)
		{
			return;
		}
		clock += Time.deltaTime;
		if (!begun)
		{
			if (clock < delay)
			{
				return;
			}
			clock -= delay;
			begun = true;
			Begin();
			// The callback gets no argument, while iTween sends the onstartparams value;
			// oncomplete below likewise gets null instead of oncompleteparams.
			Call("onstart", null);
			if (stopped)
			{
				return;
			}
		}
		float t = time > 0f ? Mathf.Clamp01(clock / time) : 1f;
		object value = t >= 1f ? to : Lerp(from, to, Ease(t));
		if (move)
		{
			transform.position = (Vector3)value;
		}
		else
		{
			Call("onupdate", value);
		}
		if (stopped || t < 1f)
		{
			return;
		}
		if (loopType == LoopType.none)
		{
			stopped = true;
			Call("oncomplete", null);
			Destroy(this);
			return;
		}
		clock = time > 0f ? clock - time : 0f;
		if (loopType == LoopType.pingPong)
		{
			object swap = from;
			from = to;
			to = swap;
		}
	}

	private void Begin()
	{
		if (move)
		{
			Vector3 start = transform.position;
			// Only position and x are read; iTween's y, z, islocal, path and similar keys are
			// ignored here.
			Vector3 end = args.Contains("position") ? (Vector3)args["position"] : start;
			if (args.Contains("x"))
			{
				end.x = Convert.ToSingle(args["x"]);
			}
			from = start;
			to = end;
		}
		else if (args["from"] is Color)
		{
			from = args["from"];
			to = args["to"];
		}
		else
		{
			// Anything but a colour must convert to float here, so a Vector2, Vector3 or Rect,
			// which iTween's ValueTo accepts, throws instead.
			from = Convert.ToSingle(args["from"]);
			to = Convert.ToSingle(args["to"]);
		}
	}

	private static object Lerp(object a, object b, float t)
	{
		if (a is Color colorA)
		{
			return colorA + ((Color)b - colorA) * t;
		}
		if (a is Vector3 vectorA)
		{
			return vectorA + ((Vector3)b - vectorA) * t;
		}
		return (float)a + ((float)b - (float)a) * t;
	}

	private float Ease(float t)
	{
		const float s = 1.70158f;
		switch (easeType)
		{
			case EaseType.easeOutExpo: return 1f - Mathf.Pow(2f, -10f * t);
			case EaseType.easeOutCirc: return Mathf.Sqrt(1f - (t - 1f) * (t - 1f));
			case EaseType.easeOutBack: return 1f + (s + 1f) * Mathf.Pow(t - 1f, 3f) + s * Mathf.Pow(t - 1f, 2f);
			case EaseType.easeInBack: return (s + 1f) * t * t * t - s * t * t;
			case EaseType.easeOutQuart: return 1f - Mathf.Pow(1f - t, 4f);
			case EaseType.easeInCubic: return t * t * t;
			case EaseType.easeOutCubic: return 1f - Mathf.Pow(1f - t, 3f);
			case EaseType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - Mathf.Pow(2f - 2f * t, 3f) / 2f;
			case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - Mathf.Pow(2f - 2f * t, 2f) / 2f;
			case EaseType.easeInOutSine: return (1f - Mathf.Cos(Mathf.PI * t)) / 2f;
			default: return t;
		}
	}

	private void Call(string key, object arg)
	{
		if (!args.Contains(key))
		{
			return;
		}
		GameObject target = args.Contains(key + "target") ? (GameObject)args[key + "target"] : gameObject;
		if (target != null)
		{
			target.SendMessage((string)args[key], arg, SendMessageOptions.DontRequireReceiver);
		}
	}
}
