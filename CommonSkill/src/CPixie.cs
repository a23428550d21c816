/*
 * Drives a pixie's bone animation. Start plays the default clip and schedules ChangeIdle every
 * fIdleChangeTime seconds, which swaps between two idle clips unless the skill clip is running.
 * UseSkill plays the skill clip, and Update restarts clip 0 whenever nothing is playing.
 */
using UnityEngine;
using SmoothMoves;
using Defines;

public class CPixie : MonoBehaviour
{
	public PixieData data;

	BoneAnimation m_boneAnimation;
	public float fIdleChangeTime = 3.0f;
	public float fIdleChangeRate = 0.3f;

	// Use this for initialization
	void Start ()
	{
		m_boneAnimation = GetComponent<BoneAnimation> ();
		m_boneAnimation.Play ();

		InvokeRepeating ("ChangeIdle", fIdleChangeTime, fIdleChangeTime);
	}


	public void ChangeIdle ()
	{
		if (m_boneAnimation.IsPlaying ("Skill")) {
			return;
		}

		// With the default 0.3 rate, about three checks in ten pick Stand_002, and a Stand_002
		// already running is left alone rather than restarted.
		if (fIdleChangeRate > Random.Range (0.0f, 1.0f)) {
			if (!m_boneAnimation.IsPlaying ("Stand_002")) {
				m_boneAnimation.Play ("Stand_002");
			}
		} else {
			m_boneAnimation.Play ("Stand_001");
		}
	}

	public void UseSkill ()
	{
		m_boneAnimation.Play ("Skill");
	}

	// Update is called once per frame
	void Update ()
	{
		if (!m_boneAnimation.isPlaying) {
			m_boneAnimation.Play (0);
		}
	}
}
