using UnityEngine;

public class CTreasure : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	/// <summary>
	/// Nothing happens on a trigger yet, so touching a treasure has no effect.
	/// </summary>
	void OnTriggerEnter (Collider other)
	{
	}
}
