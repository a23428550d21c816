/*
 * Maps 1-based pixie IDs to prefabs in the inspector-assigned Pixies array.
 */
using UnityEngine;

public class PixieManager : MonoBehaviour {

	public GameObject[] Pixies;
	void Start () {
	
	}
	
	void OnDestroy()
	{
		Pixies = null;	
	}
	void Update () {
	
	}
	public GameObject Spawn(int nID)
	{
		// ID 3 reads Pixies[2]; IDs past the array length log an error and return null.
		if(nID <= Pixies.GetLength(0))
			return Pixies[nID - 1];
		
		Debug.LogError("dont have pixie data!");
		return null;
		
	}

	public CPixie GetData(int nID)
	{
		if(nID <= Pixies.GetLength(0))
			return Pixies[nID-1].GetComponent<CPixie>();

		Debug.LogError("dont have pixie data!");
		return null;
	}
}
