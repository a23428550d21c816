using UnityEngine;

/// <summary>
/// Holds the balloon sprite and talk label for the elder; no behaviour of its own.
/// </summary>
public class ElderObj : MonoBehaviour {
	public UISprite balloon;
	public UILabel talkText;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
