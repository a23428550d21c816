// Stand-in for FXMaker's effect base class and effect manager for this project: a small replacement, not the library.
// The manager passes a speed rate and activation down an effect's hierarchy to its NcEffectBehaviour components.
using UnityEngine;

public class NcEffectBehaviour : MonoBehaviour
{
	public virtual void OnUpdateEffectSpeed (float fSpeedRate, bool bRuntime) { }

	public virtual void OnSetActiveRecursively (bool bActive) { }
}

public static class NsEffectManager
{
	/// <summary>Gives every effect component on the object and below it the speed rate.</summary>
	public static void AdjustSpeedRuntime (GameObject target, float fSpeedRate)
	{
		foreach (NcEffectBehaviour effect in target.GetComponentsInChildren<NcEffectBehaviour>(true))
			effect.OnUpdateEffectSpeed(fSpeedRate, true);
	}

	/// <summary>Tells every effect component below the object, then sets the object and all its children active or inactive.</summary>
	public static void SetActiveRecursively (GameObject target, bool bActive)
	{
		foreach (NcEffectBehaviour effect in target.GetComponentsInChildren<NcEffectBehaviour>(true))
			effect.OnSetActiveRecursively(bActive);
		foreach (Transform t in target.GetComponentsInChildren<Transform>(true))
			t.gameObject.SetActive(bActive);
	}
}
