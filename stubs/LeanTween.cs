// Stand-in for the LeanTween tween library: the calls the game's scripts make. Each tween really
// moves its value, scale, angle, position or alpha frame by frame (Host.RunFrame drives them) and
// then calls its completion. Not LeanTween's code.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Only three ease types exist here, and setEase knows only these; LeanTween's own LeanTweenType
/// has many more.
/// </summary>
public enum LeanTweenType { linear, easeInOutSine, easeOutElastic }

public class LTDescr
{
    internal GameObject _target;
    internal float _time, _passed;
    internal Action<float> _apply;
    internal LeanTweenType _ease = LeanTweenType.linear;
    // One leg goes from start to end; ping-pong loops add the way back; -1 runs for ever.
    internal int _legs = 1;
    internal Action _onComplete;
    internal Action<object> _onCompleteObject;
    internal object _onCompleteParam;

    public LTDescr setEase(LeanTweenType aEase) { _ease = aEase; return this; }
    public LTDescr setEaseInOutSine() => setEase(LeanTweenType.easeInOutSine);
    public LTDescr setOnComplete(Action aOnComplete) { _onComplete = aOnComplete; return this; }
    public LTDescr setOnComplete(Action<object> aOnComplete) { _onCompleteObject = aOnComplete; return this; }
    public LTDescr setOnCompleteParam(object aParam) { _onCompleteParam = aParam; return this; }
    public LTDescr setLoopPingPong(int aLoops) { _legs = aLoops < 0 ? -1 : 2 * Math.Max(aLoops, 1); return this; }

    internal float Ease(float t)
    {
        switch (_ease)
        {
            case LeanTweenType.easeInOutSine: return -((float)Math.Cos(Math.PI * t) - 1f) / 2f;
            case LeanTweenType.easeOutElastic: return t <= 0f || t >= 1f ? t : (float)(Math.Pow(2, -10 * t) * Math.Sin((10 * t - 0.75) * 2 * Math.PI / 3) + 1);
            default: return t;
        }
    }
}

public static class LeanTween
{
    static readonly List<LTDescr> _tweens = new List<LTDescr>();

    static LTDescr Add(GameObject aTarget, float aTime, Action<float> aApply)
    {
        var lTween = new LTDescr { _target = aTarget, _time = aTime, _apply = aApply };
        _tweens.Add(lTween);
        return lTween;
    }

    public static LTDescr value(GameObject aTarget, Action<float> aOnUpdate, float aFrom, float aTo, float aTime) =>
        Add(aTarget, aTime, t => aOnUpdate(aFrom + (aTo - aFrom) * t));

    public static LTDescr scale(GameObject aTarget, Vector3 aTo, float aTime)
    {
        Vector3 lFrom = aTarget.transform.localScale;
        return Add(aTarget, aTime, t => aTarget.transform.localScale = Vector3.Lerp(lFrom, aTo, t));
    }

    public static LTDescr scale(RectTransform aTarget, Vector3 aTo, float aTime) => scale(aTarget.gameObject, aTo, aTime);

    public static LTDescr rotateAround(GameObject aTarget, Vector3 aAxis, float aDegrees, float aTime)
    {
        Vector3 lFrom = aTarget.transform.localEulerAngles;
        return Add(aTarget, aTime, t => aTarget.transform.localEulerAngles = lFrom + aAxis * (aDegrees * t));
    }

    public static LTDescr move(GameObject aTarget, Vector3 aTo, float aTime)
    {
        Vector3 lFrom = aTarget.transform.position;
        return Add(aTarget, aTime, t => aTarget.transform.position = Vector3.Lerp(lFrom, aTo, t));
    }

    public static LTDescr alpha(RectTransform aTarget, float aTo, float aTime)
    {
        Graphic lGraphic = aTarget.GetComponent<Graphic>();
        float lFrom = lGraphic.color.a;
        return Add(aTarget.gameObject, aTime, t => lGraphic.color = new Color(lGraphic.color.r, lGraphic.color.g, lGraphic.color.b, lFrom + (aTo - lFrom) * t));
    }

    public static void cancel(GameObject aTarget) => _tweens.RemoveAll(lTween => lTween._target == aTarget);

    internal static void Reset() => _tweens.Clear();

    internal static void Update(float aDeltaTime)
    {
        foreach (LTDescr lTween in _tweens.ToArray())
        {
            if (!_tweens.Contains(lTween)) continue;
            if (!lTween._target) { _tweens.Remove(lTween); continue; }
            lTween._passed += aDeltaTime;
            int lLeg = lTween._time > 0f ? (int)(lTween._passed / lTween._time) : int.MaxValue;
            bool lFinished = lTween._legs > 0 && lLeg >= lTween._legs;
            float lRatio = lFinished ? (lTween._legs % 2 == 0 ? 0f : 1f) : lTween._passed / lTween._time - lLeg;
            if (!lFinished && lLeg % 2 == 1) lRatio = 1f - lRatio;
            lTween._apply(lTween.Ease(lRatio));
            if (!lFinished) continue;
            _tweens.Remove(lTween);
            lTween._onComplete?.Invoke();
            lTween._onCompleteObject?.Invoke(lTween._onCompleteParam);
        }
    }
}
