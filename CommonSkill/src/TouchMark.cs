using UnityEngine;

/// <summary>
/// Marker at a touch point. Play flashes it outward and then hides it; InitBomb keeps it shown and
/// pulsing.
/// </summary>
public class TouchMark : MonoBehaviour {

	public UISprite sprite;
	Vector3 OriginalScale;
	/// <summary>
	/// Huge target scale: in 0.3 seconds the mark grows far past the screen while fading out.
	/// </summary>
	Vector3 offScale = new Vector3(20000,20000);

	bool bomb = false;

	// Use this for initialization
	void Awake () {
		OriginalScale = gameObject.transform.localScale;
	}

	void Update()
	{
		if(bomb)
		{
			// Alpha pings between 0.5 and 1.0 on a one-second cycle.
			if(gameObject.activeInHierarchy)
			sprite.alpha = 0.5f + Mathf.PingPong( Time.time , 0.5f );
		}
	}

	public void InitBomb(Vector3 pos)
	{
		bomb = true;
		// Cancels a pending End from an earlier Play so the bomb mark is not hidden, and stops its
		// flash tweens so the mark keeps its size and pulse.
		CancelInvoke();
		transform.position = pos;
		gameObject.SetActive(true);
		gameObject.transform.localScale = OriginalScale;
		sprite.alpha = 1f;
		TweenScale.Begin(gameObject, 0f, OriginalScale);
		TweenAlpha.Begin(gameObject, 0f, 1f);
	}

	
	public void Keep(Vector3 pos)
	{
		transform.position = pos;
	}


	public void Play(Vector3 pos)
	{
		// Cancels an earlier End and restarts from the original scale, so quick repeated touches
		// restart the animation instead of hiding the mark mid-tween. The bomb pulse stops, so the
		// flash fades out.
		bomb = false;
		CancelInvoke();
		transform.position = pos;
		gameObject.SetActive(true);
		gameObject.transform.localScale = OriginalScale;
		sprite.alpha = 1f;
		TweenScale.Begin(gameObject, 0.3f, offScale);
		TweenAlpha.Begin(gameObject, 0.3f, 0f);
		Invoke("End",0.3f);
	}

	public void End()
	{
		gameObject.SetActive(false);
	}
}
