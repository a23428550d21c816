using UnityEngine;

/// <summary>
/// Shows one guide text with a pointer at the place it talks about; CGameManager pauses the battle
/// meanwhile and ends the guide on a tap once it has been up for fReadTime seconds.
/// </summary>
public class TutorialManager : MonoBehaviour {

	public UILabel guideText;
	public GameObject pointer;
	public GameObject target;
	public float fReadTime = 0.5f;

	float m_fStartTime;

	void Show(string text, GameObject mark, Vector3 pos)
	{
		guideText.text = text;
		guideText.gameObject.SetActive(true);
		pointer.SetActive(false);
		target.SetActive(false);
		if (mark)
		{
			mark.transform.position = pos;
			mark.SetActive(true);
		}
		m_fStartTime = Time.timeSinceLevelLoad;
	}

	public void StartTutorial1(Vector3 vTreasure)
	{
		Show("Protect the treasure! Monsters will try to carry it away.", pointer, vTreasure);
	}

	public void StartTutorial2(Vector3 vMonster)
	{
		Show("Tap near a monster to shoot it!", pointer, vMonster);
	}

	public void StartTutorial3(Vector3 vPlayer, Vector3 vMonster)
	{
		Show("Drag from your hero to the monsters to throw a bomb!", pointer, vPlayer);
		target.transform.position = vMonster;
		target.SetActive(true);
	}

	public void StartTutorial4_1(Vector3 vButton)
	{
		Show("Tap here to call a friend!", pointer, vButton);
	}

	public void StartTutorial4_2(Vector3 vChar)
	{
		Show("Choose a friend to deploy.", pointer, vChar);
	}

	public void StartTutorial4_3()
	{
		Show("Drag your friend off the road, then confirm.", null, Vector3.zero);
	}

	public void StartTutorial4_4(Vector3 vFriend)
	{
		Show("Tap a friend to use its special skill!", pointer, vFriend);
	}

	public bool CanEnd()
	{
		return Time.timeSinceLevelLoad - m_fStartTime >= fReadTime;
	}

	public void EndTutorial()
	{
		guideText.gameObject.SetActive(false);
		pointer.SetActive(false);
		target.SetActive(false);
	}
}
