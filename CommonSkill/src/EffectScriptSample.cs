using UnityEngine;

/// <summary>
/// Every Unity message handler here has an empty body.
/// </summary>
public class EffectScriptSample : NcEffectBehaviour
{
	void Awake()
	{
	}

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}

	void FixedUpdate()
	{
	}

	// Late update for each frame
	public void LateUpdate()
	{
	}

	void OnDrawGizmos()
	{
	}
}
