using UnityEngine;

public class CooldownObj : MonoBehaviour {

	UISprite sprite;
	// Use this for initialization
	void Start () {
		// Caches the slider foreground sprite; the fill amount, not the slider value, draws the
		// bar.
		sprite = GetComponent<UISlider>().foreground.gameObject.GetComponent<UISprite>();

	}

	void OnDestroy()
	{
		sprite = null;
	}

	public void Init()
	{
		sprite = GetComponent<UISlider>().foreground.gameObject.GetComponent<UISprite>();
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// fRate is written straight to fillAmount, which NGUI clamps to the 0..1 range.
	/// </summary>
	public void UpdateDisplay(float fRate)
	{
		sprite.fillAmount = fRate;
	}
}
