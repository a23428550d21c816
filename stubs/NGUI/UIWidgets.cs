// Stand-in for NGUI's widgets, panel and buttons for this project: a small working replacement, not the library.
// Widgets keep the values set on them (nothing is drawn); clicks arrive as the "OnClick" message, as NGUI's UICamera sends it.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int depth;
	public float alpha { get { return color.a; } set { color.a = value; } }
}

public class UILabel : UIWidget
{
	public string text = "";
	public Color effectColor = Color.black;
}

public class UISprite : UIWidget
{
	public string spriteName = "";
	float mFill = 1f;
	public float fillAmount { get { return mFill; } set { mFill = Mathf.Clamp01(value); } }
}

public class UIPanel : MonoBehaviour
{
	public float alpha = 1f;
}

public class UIButton : MonoBehaviour
{
	public Color hover = Color.yellow;
	/// <summary>A button that is not enabled takes no clicks (NGUI turns its collider off); disabling the component does not stop them.</summary>
	public bool isEnabled { get; set; } = true;
}

public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	void OnClick ()
	{
		if (!enabled) return;
		UIButton button = GetComponent<UIButton>();
		if (button != null && !button.isEnabled) return;
		GameObject go = target != null ? target : gameObject;
		go.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

public class UISlider : MonoBehaviour
{
	public Transform foreground;
	public GameObject eventReceiver;
	public string functionName;
	float mValue = 1f;

	/// <summary>Setting it from code sends functionName(value) to eventReceiver when the value changes.</summary>
	public float sliderValue { get { return mValue; } set { Set(value, false); } }

	// The slider reports its value once when it starts, whether or not it changed.
	void Start () { Set(mValue, true); }

	void Set (float value, bool force)
	{
		value = Mathf.Clamp01(value);
		if (!force && value == mValue) return;
		mValue = value;
		if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			eventReceiver.SendMessage(functionName, value, SendMessageOptions.DontRequireReceiver);
	}
}
