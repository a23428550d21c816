/*
 * Adds a component to a parent object that forwards runtime speed changes and recursive activation
 * to a separately linked object through NsEffectManager, so the linked object follows its parent's
 * effect.
 */
using UnityEngine;

public class NcDetachObject : NcEffectBehaviour
{
	public GameObject m_LinkGameObject = null;

	public static NcDetachObject Create(GameObject parentObj, GameObject linkObject)
	{
		NcDetachObject detachObj = parentObj.AddComponent<NcDetachObject>();
		detachObj.m_LinkGameObject = linkObject;
		return detachObj;
	}

	public override void OnUpdateEffectSpeed(float fSpeedRate, bool bRuntime)
	{
		// Speed changes are forwarded only at runtime. Non-runtime calls leave the linked object
		// alone.
		if (bRuntime)
			NsEffectManager.AdjustSpeedRuntime(m_LinkGameObject, fSpeedRate);
	}

	public override void OnSetActiveRecursively(bool bActive)
	{
		if (m_LinkGameObject != null)
			NsEffectManager.SetActiveRecursively(m_LinkGameObject, bActive);
	}
}
