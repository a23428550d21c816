using UnityEngine;

/// <summary>
/// Empty component; it exists only so it can be attached.
/// </summary>
public class ExpBar : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
