/*
 * Holds the friend character prefabs, looked up by zero-based ID, and the per-character perk
 * tables that MainManager hands to the profile's LoadPerk.
 */
using UnityEngine;
using DataModels;
using System.Collections.Generic;

public class FriendManager : MonoBehaviour {
	
	public GameObject[] friends;
	
	public List<PerkSet> PerkDatas = new List<PerkSet>();
	// Use this for initialization
	void Start () {
	}
	
	void OnDestroy()
	{
		friends = null;
			
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Returns the prefab itself, not a new instance; MainManager instantiates it.
	/// </summary>
	public GameObject Spawn(int nID)
	{
		if(nID < friends.GetLength(0))
		{
			return friends[nID];
		}
		else
		{
			Debug.LogError("dont have friend data!");
		}
		
		return null;
	}
	
	public PerkData getPerk(int nCharID, int nPerkIndex)
	{
		return PerkDatas[nCharID].perkDatas[nPerkIndex];
	}
}
