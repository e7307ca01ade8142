// Plug-in stand-in (replaces iTween): a small working tween. Each call adds an iTween component to its target that moves the value over game time (Time.deltaTime) with the ease, and calls back by message name or delegate.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	// Values as in iTween's own list, so a serialized number means the same ease.
	public enum EaseType
	{
		easeInQuad = 0,
		easeOutQuad = 1,
		easeInOutQuad = 2,
		easeInCubic = 3,
		easeOutCubic = 4,
		easeInOutCubic = 5,
		easeInQuart = 6,
		easeOutQuart = 7,
		easeInOutQuart = 8,
		easeInSine = 12,
		easeOutSine = 13,
		easeInOutSine = 14,
		easeInExpo = 15,
		easeOutExpo = 16,
		easeInOutExpo = 17,
		linear = 21
	}

	public enum LoopType
	{
		none,
		loop,
		pingPong
	}

	private enum Kind
	{
		Move,
		Scale,
		Shake,
		Value
	}

	// iTween's documented defaults.
	private const float DefaultTime = 1f;
	private const EaseType DefaultEase = EaseType.easeOutExpo;
	private const float LookAhead = 0.05f;

	private static readonly System.Random ShakeRandom = new System.Random();

	private Kind _kind;
	private Hashtable _args;
	private string _name;
	private float _time;
	private float _delay;
	private EaseType _ease;
	private LoopType _loop;
	private bool _isLocal;
	private bool _orientToPath;

	private bool _started;
	private bool _stopped;
	private bool _reverse;
	private float _runningTime;

	private Vector3[] _path;
	private Vector3 _from;
	private Vector3 _to;
	private float _fromValue;
	private float _toValue;
	private int _interval;
	private int _shakeFrame;

	#region Static calls

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Move);
	}

	public static void ScaleBy(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Scale);
	}

	public static void ShakePosition(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Shake);
	}

	public static void ValueTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Value);
	}

	/// <summary>
	/// Stops every tween on the target (not on its children).
	/// </summary>
	public static void Stop(GameObject target)
	{
		if (target == null)
		{
			return;
		}

		foreach (iTween tween in target.GetComponents<iTween>())
		{
			tween.Dispose();
		}
	}

	/// <summary>
	/// Stops the tweens on the target that were given this "name".
	/// </summary>
	public static void StopByName(GameObject target, string name)
	{
		if (target == null)
		{
			return;
		}

		foreach (iTween tween in target.GetComponents<iTween>())
		{
			if (tween._name == name)
			{
				tween.Dispose();
			}
		}
	}

	private static void Launch(GameObject target, Hashtable args, Kind kind)
	{
		if (target == null)
		{
			return;
		}

		iTween tween = target.AddComponent<iTween>();
		tween.Setup(kind, args ?? new Hashtable());
	}

	#endregion

	#region Arguments

	private void Setup(Kind kind, Hashtable args)
	{
		_kind = kind;
		_args = args;
		_name = args["name"] as string;
		_time = ReadFloat("time", DefaultTime);
		_delay = ReadFloat("delay", 0f);
		_ease = args.Contains("easetype") ? ReadEnum<EaseType>(args["easetype"]) : DefaultEase;
		_loop = args.Contains("looptype") ? ReadEnum<LoopType>(args["looptype"]) : LoopType.none;
		_isLocal = ReadBool("islocal", false);
		_orientToPath = ReadBool("orienttopath", false);
		_interval = (int)ReadFloat("interval", 1f);
	}

	private float ReadFloat(string key, float defaultValue)
	{
		object value = _args[key];
		return value == null ? defaultValue : Convert.ToSingle(value);
	}

	private bool ReadBool(string key, bool defaultValue)
	{
		object value = _args[key];
		return value == null ? defaultValue : Convert.ToBoolean(value);
	}

	private static T ReadEnum<T>(object value)
	{
		string text = value as string;
		if (text != null)
		{
			return (T)Enum.Parse(typeof(T), text, true);
		}
		return (T)Enum.ToObject(typeof(T), value);
	}

	#endregion

	#region Running

	private void Update()
	{
		if (_stopped)
		{
			return;
		}

		// A copy made by Instantiate carries no arguments: the tween belongs to the original.
		if (_args == null)
		{
			Dispose();
			return;
		}

		if (!_started)
		{
			if (_delay > 0f)
			{
				_delay -= Time.deltaTime;
				if (_delay > 0f)
				{
					return;
				}
			}

			// No "onstart" callback is made here, unlike iTween, which calls it when the tween
			// begins.
			if (!Begin())
			{
				Dispose();
				return;
			}
			_started = true;
		}

		// Time.deltaTime is always used here, and an "ignoretimescale" argument, which iTween
		// honours, has no effect.
		_runningTime += Time.deltaTime;
		if (_runningTime >= _time)
		{
			Apply(1f);
			Complete();
		}
		else
		{
			Apply(_runningTime / _time);
		}
	}

	/// <summary>
	/// Reads the start state when the delay is over, as iTween does.
	/// </summary>
	private bool Begin()
	{
		switch (_kind)
		{
			case Kind.Move:
				Vector3 current = CurrentPosition();
				if (_args.Contains("path"))
				{
					Vector3[] points = _args["path"] as Vector3[];
					if (points == null || points.Length == 0)
					{
						Debug.LogError("iTween: MoveTo was given no path points.");
						return false;
					}
					_path = BuildSpline(points, current, ReadBool("movetopath", true));
					if (_args.Contains("speed"))
					{
						_time = SplineLength(_path) / ReadFloat("speed", 1f);
					}
				}
				else
				{
					_from = current;
					// Only a Vector3 "position" is taken here, and a Transform there throws on the
					// cast. Separate "x", "y" or "z" values, which iTween's MoveTo also accepts,
					// are ignored in this stub.
					_to = _args.Contains("position") ? (Vector3)_args["position"] : current;
					if (_args.Contains("speed"))
					{
						_time = Vector3.Distance(_from, _to) / ReadFloat("speed", 1f);
					}
				}
				break;
			case Kind.Scale:
				_from = transform.localScale;
				// Only the "x", "y" and "z" factors are read here; an "amount" vector, which
				// iTween's ScaleBy also takes, is ignored.
				_to = new Vector3(_from.x * ReadFloat("x", 1f), _from.y * ReadFloat("y", 1f), _from.z * ReadFloat("z", 1f));
				break;
			case Kind.Shake:
				_from = CurrentPosition();
				// Only "x", "y" and "z" are read here; an "amount" vector, which iTween's
				// ShakePosition also takes, is ignored.
				_to = new Vector3(ReadFloat("x", 0f), ReadFloat("y", 0f), ReadFloat("z", 0f));
				break;
			// ValueTo here tweens only numbers: a Vector3, Color or Rect "from" or "to" throws in
			// Convert.ToSingle, whereas iTween also tweens those types.
			case Kind.Value:
				_fromValue = ReadFloat("from", 0f);
				_toValue = ReadFloat("to", 0f);
				break;
		}
		return true;
	}

	private void Apply(float percentage)
	{
		float eased = Ease(_ease, _reverse ? 1f - percentage : percentage);
		object updateValue = _args["onupdateparams"];

		switch (_kind)
		{
			case Kind.Move:
				if (_path != null)
				{
					SetPosition(PointOnSpline(_path, eased));
					if (_orientToPath)
					{
						transform.LookAt(PointOnSpline(_path, Mathf.Min(eased + LookAhead, 1f)));
					}
				}
				else
				{
					SetPosition(_from + (_to - _from) * eased);
				}
				break;
			case Kind.Scale:
				transform.localScale = _from + (_to - _from) * eased;
				break;
			case Kind.Shake:
				if (percentage >= 1f)
				{
					SetPosition(_from);
				}
				else if (_interval <= 1 || _shakeFrame % _interval == 0)
				{
					// The shake dies away over the tween's time.
					float left = 1f - percentage;
					SetPosition(_from + new Vector3(Spread(_to.x * left), Spread(_to.y * left), Spread(_to.z * left)));
				}
				_shakeFrame++;
				break;
			case Kind.Value:
				updateValue = _fromValue + (_toValue - _fromValue) * eased;
				break;
		}

		CallBack("onupdate", updateValue);
	}

	private void Complete()
	{
		switch (_loop)
		{
			case LoopType.none:
				Dispose();
				break;
			case LoopType.loop:
				_runningTime = 0f;
				_shakeFrame = 0;
				break;
			case LoopType.pingPong:
				_runningTime = 0f;
				_reverse = !_reverse;
				break;
		}

		// Like iTween, a looping tween calls back at the end of every cycle.
		CallBack("oncomplete", _args["oncompleteparams"]);
	}

	private void Dispose()
	{
		_stopped = true;
		Destroy(this);
	}

	/// <summary>
	/// A callback is a method name sent as a message to its target (this object unless
	/// "...target" names one), or a delegate called with the parameter.
	/// </summary>
	private void CallBack(string key, object parameter)
	{
		object callback = _args[key];
		if (callback == null)
		{
			return;
		}

		string methodName = callback as string;
		if (methodName != null)
		{
			GameObject target = _args[key + "target"] as GameObject;
			if (target == null)
			{
				target = gameObject;
			}

			if (parameter == null)
			{
				target.SendMessage(methodName, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				target.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
			}
			return;
		}

		Action<object> withParameter = callback as Action<object>;
		if (withParameter != null)
		{
			withParameter(parameter);
			return;
		}

		Action withoutParameter = callback as Action;
		if (withoutParameter != null)
		{
			withoutParameter();
			return;
		}

		Delegate other = callback as Delegate;
		if (other != null)
		{
			other.DynamicInvoke(parameter);
		}
	}

	private Vector3 CurrentPosition()
	{
		return _isLocal ? transform.localPosition : transform.position;
	}

	private void SetPosition(Vector3 position)
	{
		if (_isLocal)
		{
			transform.localPosition = position;
		}
		else
		{
			transform.position = position;
		}
	}

	private static float Spread(float amount)
	{
		return (float)(ShakeRandom.NextDouble() * 2.0 - 1.0) * amount;
	}

	#endregion

	#region Paths

	/// <summary>
	/// Control points of a Catmull-Rom spline through the path: an extra point mirrored at each
	/// end, and the current position first when the path does not start there.
	/// </summary>
	private static Vector3[] BuildSpline(Vector3[] points, Vector3 current, bool moveToPath)
	{
		List<Vector3> nodes = new List<Vector3>(points);
		if (moveToPath && nodes[0] != current)
		{
			nodes.Insert(0, current);
		}
		if (nodes.Count == 1)
		{
			nodes.Add(nodes[0]);
		}

		Vector3[] spline = new Vector3[nodes.Count + 2];
		for (int i = 0; i < nodes.Count; i++)
		{
			spline[i + 1] = nodes[i];
		}
		spline[0] = nodes[0] + (nodes[0] - nodes[1]);
		int last = nodes.Count - 1;
		spline[spline.Length - 1] = nodes[last] + (nodes[last] - nodes[last - 1]);
		return spline;
	}

	private static Vector3 PointOnSpline(Vector3[] spline, float t)
	{
		int sections = spline.Length - 3;
		int section = Mathf.Min(Mathf.FloorToInt(t * sections), sections - 1);
		if (section < 0)
		{
			section = 0;
		}
		float u = t * sections - section;

		Vector3 a = spline[section];
		Vector3 b = spline[section + 1];
		Vector3 c = spline[section + 2];
		Vector3 d = spline[section + 3];

		return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u)
			+ (2f * a - 5f * b + 4f * c - d) * (u * u)
			+ (-a + c) * u
			+ 2f * b);
	}

	private static float SplineLength(Vector3[] spline)
	{
		int steps = (spline.Length - 3) * 20;
		float length = 0f;
		Vector3 previous = PointOnSpline(spline, 0f);
		for (int i = 1; i <= steps; i++)
		{
			Vector3 point = PointOnSpline(spline, (float)i / steps);
			length += Vector3.Distance(previous, point);
			previous = point;
		}
		return length;
	}

	#endregion

	#region Easing

	private static float Ease(EaseType ease, float t)
	{
		switch (ease)
		{
			case EaseType.easeInQuad: return PowerIn(t, 2);
			case EaseType.easeOutQuad: return PowerOut(t, 2);
			case EaseType.easeInOutQuad: return PowerInOut(t, 2);
			case EaseType.easeInCubic: return PowerIn(t, 3);
			case EaseType.easeOutCubic: return PowerOut(t, 3);
			case EaseType.easeInOutCubic: return PowerInOut(t, 3);
			case EaseType.easeInQuart: return PowerIn(t, 4);
			case EaseType.easeOutQuart: return PowerOut(t, 4);
			case EaseType.easeInOutQuart: return PowerInOut(t, 4);
			case EaseType.easeInSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
			case EaseType.easeOutSine: return (float)Math.Sin(t * Math.PI / 2);
			case EaseType.easeInOutSine: return (float)(-(Math.Cos(Math.PI * t) - 1) / 2);
			case EaseType.easeInExpo: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * t - 10);
			case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
			case EaseType.easeInOutExpo:
				if (t <= 0f || t >= 1f)
				{
					return t <= 0f ? 0f : 1f;
				}
				return t < 0.5f ? (float)Math.Pow(2, 20 * t - 10) / 2 : (2f - (float)Math.Pow(2, -20 * t + 10)) / 2;
			// An ease type that is missing from this stub's list, such as a serialized bounce or
			// elastic value, runs linear here, while iTween has its own curve for each of those.
			default: return t;
		}
	}

	private static float PowerIn(float t, int power)
	{
		return (float)Math.Pow(t, power);
	}

	private static float PowerOut(float t, int power)
	{
		return 1f - (float)Math.Pow(1 - t, power);
	}

	private static float PowerInOut(float t, int power)
	{
		return t < 0.5f
			? (float)(Math.Pow(2, power - 1) * Math.Pow(t, power))
			: 1f - (float)Math.Pow(-2 * t + 2, power) / 2;
	}

	#endregion
}
