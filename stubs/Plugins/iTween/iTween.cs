// Stand-in for the iTween SDK: tweens of position (along a point, or a path) and rotation, run on the engine's clock.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// iTween: each call adds an iTween component to the object, which tweens it over time in Update (Time.deltaTime)
/// and removes itself at the end. Arguments come in a Hashtable: "time" (or "speed"), "delay", "easetype",
/// "islocal", "position"/"x"/"y"/"z" or "path" for moves, "rotation"/"x"/"y"/"z" for rotations, and "oncomplete"
/// (with "oncompletetarget", "oncompleteparams"), sent as a message when the tween ends. A tween starts after its
/// delay, from where the object is then, and ends the running tween of the same kind on that object.
/// </summary>
public class iTween : MonoBehaviour
{
    /// <summary>Default length of a tween in seconds, as in iTween.</summary>
    private const float DefaultTime = 1f;

    /// <summary>Curves a tween follows from start to end.</summary>
    public enum EaseType
    {
        easeOutQuad,
        easeOutExpo,
        linear
    }

    private enum TweenKind
    {
        Move,
        Rotate
    }

    private TweenKind _kind;
    private Hashtable _args;
    private float _time;
    private float _delay;
    private EaseType _easeType;
    private bool _isLocal;
    private float _elapsed;
    private bool _started;
    private bool _done;

    private Vector3 _start;
    private Vector3 _end;
    private Vector3[] _path;

    #region Static calls

    /// <summary>Moves the object to a position ("position", or "x"/"y"/"z") or along a "path" of points.</summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, args, TweenKind.Move);
    }

    /// <summary>Rotates the object to Euler angles ("rotation", or "x"/"y"/"z").</summary>
    public static void RotateTo(GameObject target, Hashtable args)
    {
        Launch(target, args, TweenKind.Rotate);
    }

    private static void Launch(GameObject target, Hashtable args, TweenKind kind)
    {
        if (target == null)
        {
            return;
        }

        // The caller may clear and reuse its table, so the tween keeps its own copy.
        var tween = target.AddComponent<iTween>();
        tween.Setup(kind, args == null ? new Hashtable() : new Hashtable(args));
    }

    #endregion

    #region Tween

    private void Setup(TweenKind kind, Hashtable args)
    {
        _kind = kind;
        _args = args;
        _time = args.Contains("time") ? ToFloat(args["time"]) : DefaultTime;
        _delay = args.Contains("delay") ? ToFloat(args["delay"]) : 0f;
        _easeType = args.Contains("easetype") ? ToEaseType(args["easetype"]) : EaseType.easeOutExpo;
        _isLocal = args.Contains("islocal") && (bool)args["islocal"];
    }

    private void Update()
    {
        if (_done || _args == null)
        {
            return;
        }

        _elapsed += Time.deltaTime;
        if (_elapsed < _delay)
        {
            return;
        }

        if (!_started)
        {
            StartTween();
        }

        float percentage = _time > 0f ? Mathf.Clamp01((_elapsed - _delay) / _time) : 1f;
        Apply(percentage);

        if (percentage >= 1f)
        {
            _done = true;
            SendComplete();
            Destroy(this);
        }
    }

    /// <summary>Takes the start values from the object as it is now, and ends the running tween of the same kind.</summary>
    private void StartTween()
    {
        _started = true;

        foreach (iTween other in GetComponents<iTween>())
        {
            if (other != this && other._started && !other._done && other._kind == _kind)
            {
                other._done = true;
                Destroy(other);
            }
        }

        if (_kind == TweenKind.Move)
        {
            _start = _isLocal ? transform.localPosition : transform.position;
            if (_args.Contains("path"))
            {
                BuildPath((Vector3[])_args["path"]);
            }
            else
            {
                _end = ReadTarget("position", _start, false);
            }
        }
        else
        {
            _start = _isLocal ? transform.localEulerAngles : transform.eulerAngles;
            Vector3 end = ReadTarget("rotation", _start, true);
            // Each angle turns the short way round.
            _end = new Vector3(
                _start.x + Mathf.DeltaAngle(_start.x, end.x),
                _start.y + Mathf.DeltaAngle(_start.y, end.y),
                _start.z + Mathf.DeltaAngle(_start.z, end.z));
        }

        if (_args.Contains("speed") && !_args.Contains("time"))
        {
            float speed = ToFloat(_args["speed"]);
            _time = speed > 0f ? PathLength() / speed : 0f;
        }
    }

    /// <summary>The end value from a Vector3 or Transform under the key, else from "x"/"y"/"z", else the start.</summary>
    private Vector3 ReadTarget(string key, Vector3 start, bool isRotation)
    {
        Vector3 end = start;
        if (_args.Contains(key))
        {
            object value = _args[key];
            if (value is Transform)
            {
                Transform t = (Transform)value;
                if (isRotation)
                {
                    end = _isLocal ? t.localEulerAngles : t.eulerAngles;
                }
                else
                {
                    end = _isLocal ? t.localPosition : t.position;
                }
            }
            else
            {
                end = (Vector3)value;
            }
        }
        else
        {
            if (_args.Contains("x"))
            {
                end.x = ToFloat(_args["x"]);
            }
            if (_args.Contains("y"))
            {
                end.y = ToFloat(_args["y"]);
            }
            if (_args.Contains("z"))
            {
                end.z = ToFloat(_args["z"]);
            }
        }
        return end;
    }

    /// <summary>
    /// The path runs from where the object is (when that is not the first point) through every point, with a
    /// control point added beyond each end, as iTween builds its spline.
    /// </summary>
    private void BuildPath(Vector3[] points)
    {
        var list = new List<Vector3>();
        if (points.Length == 0 || points[0] != _start)
        {
            list.Add(_start);
        }
        list.AddRange(points);
        if (list.Count == 1)
        {
            list.Add(list[0]);
        }

        _path = new Vector3[list.Count + 2];
        for (int i = 0; i < list.Count; i++)
        {
            _path[i + 1] = list[i];
        }
        _path[0] = list[0] + (list[0] - list[1]);
        int last = list.Count - 1;
        _path[_path.Length - 1] = list[last] + (list[last] - list[last - 1]);
        _end = list[last];
    }

    /// <summary>Length of the move (straight, or along the path's points), or of the turn in degrees.</summary>
    private float PathLength()
    {
        if (_path == null)
        {
            return Vector3.Distance(_start, _end);
        }
        float length = 0f;
        for (int i = 1; i < _path.Length - 2; i++)
        {
            length += Vector3.Distance(_path[i], _path[i + 1]);
        }
        return length;
    }

    private void Apply(float percentage)
    {
        float eased = Ease(0f, 1f, percentage);
        Vector3 value;
        if (_kind == TweenKind.Move && _path != null)
        {
            value = percentage >= 1f ? _end : PointOnPath(eased);
        }
        else
        {
            value = new Vector3(
                Ease(_start.x, _end.x, percentage),
                Ease(_start.y, _end.y, percentage),
                Ease(_start.z, _end.z, percentage));
            if (percentage >= 1f)
            {
                value = _end;
            }
        }

        if (_kind == TweenKind.Move)
        {
            if (_isLocal)
            {
                transform.localPosition = value;
            }
            else
            {
                transform.position = value;
            }
        }
        else
        {
            if (_isLocal)
            {
                transform.localEulerAngles = value;
            }
            else
            {
                transform.eulerAngles = value;
            }
        }
    }

    /// <summary>The Catmull-Rom point at t (0 to 1) of the path.</summary>
    private Vector3 PointOnPath(float t)
    {
        int sections = _path.Length - 3;
        int current = Mathf.Min(Mathf.FloorToInt(t * sections), sections - 1);
        if (current < 0)
        {
            current = 0;
        }
        float u = t * sections - current;

        Vector3 a = _path[current];
        Vector3 b = _path[current + 1];
        Vector3 c = _path[current + 2];
        Vector3 d = _path[current + 3];

        return 0.5f * (
            (-a + 3f * b - 3f * c + d) * (u * u * u) +
            (2f * a - 5f * b + 4f * c - d) * (u * u) +
            (-a + c) * u +
            2f * b);
    }

    private float Ease(float start, float end, float value)
    {
        float change = end - start;
        switch (_easeType)
        {
            case EaseType.easeOutQuad:
                return -change * value * (value - 2f) + start;
            case EaseType.easeOutExpo:
                return change * (-Mathf.Pow(2f, -10f * value) + 1f) + start;
            default:
                return start + change * value;
        }
    }

    private void SendComplete()
    {
        if (!_args.Contains("oncomplete"))
        {
            return;
        }

        string method = (string)_args["oncomplete"];
        GameObject target = _args.Contains("oncompletetarget") ? (GameObject)_args["oncompletetarget"] : gameObject;
        if (target == null)
        {
            return;
        }

        if (_args.Contains("oncompleteparams"))
        {
            target.SendMessage(method, _args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            target.SendMessage(method, SendMessageOptions.DontRequireReceiver);
        }
    }

    private static float ToFloat(object value)
    {
        return System.Convert.ToSingle(value, System.Globalization.CultureInfo.InvariantCulture);
    }

    private static EaseType ToEaseType(object value)
    {
        if (value is EaseType)
        {
            return (EaseType)value;
        }
        return (EaseType)System.Enum.Parse(typeof(EaseType), value.ToString(), true);
    }

    #endregion
}
