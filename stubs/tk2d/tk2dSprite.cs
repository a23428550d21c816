// Stand-in for 2D Toolkit's sprite and sprite animator for this project: a plain replacement, not the library.
// Nothing is drawn; the animator plays the clips the host gives it over game time.
using System;
using System.Collections.Generic;
using UnityEngine;

public class tk2dSprite : MonoBehaviour
{
	public Color color = Color.white;
	/// <summary>Host: the size of the sprite's art (local bounds around the object's origin).</summary>
	public Vector3 boundsSize = Vector3.one;

	public Bounds GetBounds () { return new Bounds(Vector3.zero, boundsSize); }
}

/// <summary>A clip: its name, its length in seconds and whether it loops or plays once.</summary>
[Serializable]
public class tk2dSpriteAnimationClip
{
	public enum WrapMode { Loop, Once }
	public string name;
	public float length = 1f;
	public WrapMode wrapMode = WrapMode.Loop;
}

public class tk2dSpriteAnimator : MonoBehaviour
{
	/// <summary>Host: the clips this animator has; Play() restarts the current clip, at first clips[0].</summary>
	public List<tk2dSpriteAnimationClip> clips = new List<tk2dSpriteAnimationClip>();
	public bool playAutomatically;
	/// <summary>Called when a clip that plays once reaches its end.</summary>
	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;

	tk2dSpriteAnimationClip mClip;
	bool mPlaying;
	float mTime;

	void Start () { if (playAutomatically) Play(); }

	public tk2dSpriteAnimationClip GetClipByName (string name) { return clips.Find(c => c.name == name); }

	public void Play () { Play(mClip ?? (clips.Count > 0 ? clips[0] : null)); }

	public void Play (string name) { Play(GetClipByName(name)); }

	void Play (tk2dSpriteAnimationClip clip)
	{
		mClip = clip;
		mPlaying = clip != null;
		mTime = 0f;
	}

	void Update ()
	{
		if (!mPlaying) return;
		mTime += Time.deltaTime;
		if (mClip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once && mTime >= mClip.length)
		{
			mPlaying = false;
			if (AnimationCompleted != null) AnimationCompleted(this, mClip);
		}
	}
}
