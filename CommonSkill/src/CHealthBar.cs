using UnityEngine;

/// <summary>
/// A bar whose foreground sprite fills by a rate (monster health, exp). It can follow an object.
/// </summary>
public class CHealthBar : MonoBehaviour {

	public UISprite foreground;
	public Vector3 offset;

	GameObject m_parent;

	public void Init()
	{
		UpdateDisplay(1.0f);
	}

	public void SetParentObj(GameObject parent)
	{
		m_parent = parent;
		Update();
	}

	void OnDestroy()
	{
		m_parent = null;
		foreground = null;
	}

	void Update () {
		if (m_parent)
			transform.position = m_parent.transform.position + offset;
	}

	public void UpdateDisplay(float fRate)
	{
		foreground.fillAmount = fRate;
	}
}
