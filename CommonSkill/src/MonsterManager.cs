/*
 * Keeps the monster prefabs and hands them out by 1-based ID: ID 1 maps to mon[0], and the highest
 * valid ID equals mon's length.
 */
using UnityEngine;
using DataModels;

public class MonsterManager : MonoBehaviour 
{
	public GameObject[] mon;
	// Use this for initialization
	void Start ()
	{
	
	}
	
	void OnDestroy()
	{
		mon = null;
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public GameObject SpawnMonster(int nID)
	{
		if(nID  <= mon.GetLength(0))
		{
			return mon[nID - 1];
		}
		else
		{
			Debug.LogError("dont have monster data!");
		}
		return null;
	}
	
	/// <summary>
	/// Returns the m_animation object of the prefab's CMonster component, using the same ID scheme.
	/// </summary>
	public GameObject GetSprite(int nID)
	{
		if(nID  <= mon.GetLength(0))
		{
			return mon[nID - 1].GetComponent<CMonster>().m_animation;
		}
		else
		{
			Debug.LogError("dont have monster data!");
		}
		return null;
	}
}
