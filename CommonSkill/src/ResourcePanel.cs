/*
 * Animates a number label counting from its current value toward an added total over duration
 * seconds.
 */
using UnityEngine;

public class ResourcePanel : MonoBehaviour {

	public UILabel text;
	int curValue;
	int addedValue;
	public float duration;
	private float interpolationTime;

	// Use this for initialization
	void Start () {
	
	}

	void OnDestroy()
	{
		text = null;		
	}
	
	// Update is called once per frame
	void Update () {

		if(interpolationTime <= duration && addedValue != 0)
		{
			interpolationTime += Time.deltaTime;
			if(interpolationTime > duration)
			{
				curValue += addedValue;
				addedValue = 0;
				if(text != null)
				{
					text.text = curValue.ToString();
				}
			}
			else
			{
				
				float a = (interpolationTime/duration);
				// Example: curValue 100, addedValue 50, duration 1 s; 0.4 s in shows 100 + 20 =
				// 120.
				int  c = (int)(addedValue * a);
				if(text != null)
				{
					text.text = (curValue + c ).ToString();
				}
			}
		}
	}

	public void SetValue(int nValue)
	{
		curValue = nValue;
		
		if(text != null)
		{
			text.text = curValue.ToString();
		}
		
	}

	public void Add(int nExtra)
	{
		interpolationTime = 0;
		// A second Add accumulates the pending amount and restarts the timer from curValue.
		addedValue += nExtra;
	}
}
