using UnityEngine;

/// <summary>
/// Inspector-filled data for one shop entry; no behaviour of its own.
/// </summary>
public class ShopItem : MonoBehaviour {

	public int nItemID;
	public string productID;
	public string strItemName;
	public float  fRealCost;
	public Defines.ITEM_TYPE Type;
	public int nValueID;
	public string strIconName;
	public string strSkill1Name;
	public string strSkill1Desc;
	public string strSkill2Name;
	public string strSkill2Desc;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
