using UnityEngine;


public class NcDontActive : NcEffectBehaviour
{
	// Use this for initialization
	void Awake()
	{
		// Any object carrying this component destroys itself as soon as it first becomes active.
		Destroy(gameObject);
	}

	void OnEnable()
	{
	}
}
