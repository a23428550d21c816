// Stand-in for SmoothMoves' bone animation for this project: a plain replacement, not the library.
// Nothing is drawn; it plays the clips the host gives it over game time.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SmoothMoves
{
	public class BoneAnimation : MonoBehaviour
	{
		/// <summary>A clip: its name, its length in seconds and whether it loops.</summary>
		[Serializable]
		public class Clip
		{
			public string name;
			public float length = 1f;
			public bool loop;
		}

		/// <summary>Host: the clips this animation has; Play() plays the first.</summary>
		public List<Clip> clips = new List<Clip>();
		Clip mClip;
		float mTime;

		public bool isPlaying { get { return mClip != null; } }

		public bool IsPlaying (string name) { return mClip != null && mClip.name == name; }

		public void Play () { Play(0); }

		public void Play (int index) { Begin(index < clips.Count ? clips[index] : null); }

		public void Play (string name) { Begin(clips.Find(c => c.name == name)); }

		public void Stop () { mClip = null; }

		/// <summary>The bone is the child object of that name anywhere below this one (null if none).</summary>
		public Transform GetBoneTransform (string boneName)
		{
			foreach (Transform t in GetComponentsInChildren<Transform>(true))
				if (t.name == boneName && t != transform) return t;
			return null;
		}

		void Begin (Clip clip) { mClip = clip; mTime = 0f; }

		void Update ()
		{
			if (mClip == null) return;
			mTime += Time.deltaTime;
			if (!mClip.loop && mTime >= mClip.length) mClip = null;
		}
	}
}
