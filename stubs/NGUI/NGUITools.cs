// Stand-in for NGUI's NGUITools helpers for this project: a small working replacement, not the library.
using UnityEngine;

public static class NGUITools
{
	/// <summary>Instantiates the prefab under parent, at the parent's origin, on the parent's layer.</summary>
	public static GameObject AddChild (GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	public static AudioSource PlaySound (AudioClip clip) { return PlaySound(clip, 1f, 1f); }

	/// <summary>Plays the clip once on one shared AudioSource (left holding the clip) and returns it; a volume of 0.01 or less plays nothing (null).</summary>
	public static AudioSource PlaySound (AudioClip clip, float volume, float pitch)
	{
		if (clip == null || volume <= 0.01f) return null;
		GameObject go = GameObject.Find("NGUI Sound");
		if (go == null) go = new GameObject("NGUI Sound");
		AudioSource source = go.GetComponent<AudioSource>();
		if (source == null) source = go.AddComponent<AudioSource>();
		source.clip = clip;
		source.pitch = pitch;
		source.loop = false;
		source.PlayOneShot(clip, volume);
		return source;
	}
}
