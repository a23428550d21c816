/*
 * Shows the available-count label, refreshed on each enable, and in Init turns on a button for
 * each waiting character and greys out the others.
 */
using UnityEngine;

public class DeployMenu : MonoBehaviour {

	public GameObject[] charB;

	public UILabel AvCount;
	
	// Use this for initialization
	void Awake () {
		
	}
	
	void OnDestroy()
	{
		charB = null;
	}
	// Update is called once per frame
	void Update () {
	
	}


	public void UpdateText()
	{
		AvCount.text = "Available: " + Defines.MyProfile.nAvailableCount.ToString();
	}

	void OnEnable()
	{
		UpdateText();
	}


	public void Init()
	{
		// Character 0 is skipped and character i maps to charB[i-1], so charB needs Count-1
		// entries.
		for(int i=1; i<Defines.MyProfile.user.charData.Count; i++)
		{
			if(Defines.MyProfile.user.charData[i].status == DataModels.CHAR_STATUS.STAT_WAITING)
			{
				charB[i-1].SetActive(true);
			}
			else
			{
				charB[i-1].GetComponentInChildren<UISprite>().spriteName = "button_friend_Unknown";
				charB[i-1].GetComponent<UIButton>().enabled = false;
			}
		}
	}
}
