// Stand-in for NGUI's tweens for this project: a small working replacement, not the library.
// A tween moves its value from "from" to "to" over "duration" game seconds in Update and disables itself at the end.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseInOut, BounceIn }

	public Method method = Method.Linear;
	public float duration = 1f;
	float mFactor;
	bool mForward = true;

	void Update ()
	{
		float step = duration > 0f ? Time.deltaTime / duration : 1f;
		mFactor = Mathf.Clamp01(mFactor + (mForward ? step : -step));
		Sample(mFactor);
		if (mFactor == (mForward ? 1f : 0f)) enabled = false;
	}

	void Sample (float f)
	{
		if (method == Method.EaseInOut) f = f * f * (3f - 2f * f);
		else if (method == Method.BounceIn) f = f * f * Mathf.Abs(Mathf.Sin(Mathf.PI * (3f * f + 0.5f)));
		OnUpdate(f);
	}

	/// <summary>Applies the value at the eased factor (0 = from, 1 = to).</summary>
	protected abstract void OnUpdate (float factor);

	/// <summary>Runs the tween towards "to" (forward) or back towards "from".</summary>
	public void Play (bool forward) { mForward = forward; enabled = true; }

	/// <summary>Puts the tween back at its start for the current direction and applies that value.</summary>
	public void Reset () { mFactor = mForward ? 0f : 1f; Sample(mFactor); }

	protected static T Begin<T> (GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.mForward = true;
		comp.mFactor = 0f;
		comp.duration = duration;
		comp.enabled = true;
		return comp;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;
	public Vector3 position { get { return transform.localPosition; } set { transform.localPosition = value; } }
	protected override void OnUpdate (float f) { position = from * (1f - f) + to * f; }
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one, to = Vector3.one;
	public Vector3 scale { get { return transform.localScale; } set { transform.localScale = value; } }
	protected override void OnUpdate (float f) { scale = from * (1f - f) + to * f; }

	public static TweenScale Begin (GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = Begin<TweenScale>(go, duration);
		comp.from = comp.scale;
		comp.to = scale;
		return comp;
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f, to = 1f;
	UIPanel mPanel;
	UIWidget mWidget;

	/// <summary>The alpha of the UIPanel on this object, else of the first widget on it or below it.</summary>
	public float alpha
	{
		get { Find(); return mPanel != null ? mPanel.alpha : mWidget != null ? mWidget.alpha : 1f; }
		set { Find(); if (mPanel != null) mPanel.alpha = value; else if (mWidget != null) mWidget.alpha = value; }
	}

	void Find ()
	{
		if (mPanel != null || mWidget != null) return;
		mPanel = GetComponent<UIPanel>();
		if (mPanel == null) mWidget = GetComponentInChildren<UIWidget>();
	}

	protected override void OnUpdate (float f) { alpha = from * (1f - f) + to * f; }

	public static TweenAlpha Begin (GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		comp.from = comp.alpha;
		comp.to = alpha;
		return comp;
	}
}

public class TweenTransform : UITweener
{
	public Transform from, to;
	protected override void OnUpdate (float f)
	{
		if (from != null && to != null) transform.position = from.position * (1f - f) + to.position * f;
	}
}
