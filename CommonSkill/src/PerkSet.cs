/*
 * Holds a list of perk data on a component, starting empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class PerkSet : MonoBehaviour {

	public List<DataModels.PerkData> perkDatas = new List<DataModels.PerkData>(); 

	// Use this for initialization
	public PerkSet () {
	
	}
}
