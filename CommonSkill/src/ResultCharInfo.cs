/*
 * Fills one result-screen character card with a portrait, level text and exp bar fill.
 */
using UnityEngine;

public class ResultCharInfo : MonoBehaviour {

	public CHealthBar expBar;
	public UILabel lvText;
	public UISprite portrait;

	// Use this for initialization
	void Start () {
	
	}

	void OnDestroy()
	{
		expBar = null;
		lvText = null;
		portrait = null;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// IDs 0–7 map to portrait sprites; any other ID logs an error and returns an empty name.
	/// </summary>
	string GetSpriteName(int nId)
	{
		switch(nId)
		{
			case 0:
				return "tify";

			case 1:
				return "friend_001";
				
			case 2:
				return "friend_002";
				
			case 3:
				return "friend_003";
							
			case 4:
				return "friend_004";
					
			case 5:
				return "friend_005";
					
			case 6:
				return "friend_006";
			
			case 7:
				return "friend_007";

			default:
				Debug.LogError("Not Exist ID");
				return string.Empty;
		}
	}

	public void SetData(int nID, int nLv, float fExpRate, bool isLvUp)
	{
		portrait.spriteName = GetSpriteName(nID);
		lvText.text = "Lv." + nLv.ToString();
		// fExpRate is passed unchanged to the bar's UpdateDisplay.
		expBar.UpdateDisplay(fExpRate);
	}

}
