/*
 * Sets up one stage-select button: Init stores the stage number, shows one star object per earned
 * star, and picks a background sprite from the clear type, with three stars always giving the
 * perfect background.
 */
using UnityEngine;
using DataModels;

public class CStageButton : MonoBehaviour {

	public int m_nID;
	public GameObject star1;
	public GameObject star2;
	public GameObject star3;

	public UILabel text;
	public UISprite back;

	// Use this for initialization
	void Start () {
	
	}


	void OnDestroy()
	{
		star1 = null;
		star2 = null;
		star3 = null;

		text = null;
		back = null;
	}
	
	public void Init(int stageNum, int nStarCount, CLEAR_TYPE type)
	{
		m_nID = stageNum;
		this.text.text = stageNum.ToString();

		// Counts outside 0–3 leave the stars as they were.
		switch( nStarCount )
		{
		case 0:
			star1.SetActive(false);
			star2.SetActive(false);
			star3.SetActive(false);
			break;
		case 1:
			star1.SetActive(true);
			star2.SetActive(false);
			star3.SetActive(false);
			break;
		case 2:
			star1.SetActive(true);
			star2.SetActive(true);
			star3.SetActive(false);
			break;
		case 3:
			star1.SetActive(true);
			star2.SetActive(true);
			star3.SetActive(true);

			// Three stars override the passed type, so the button never shows as locked or
			// available.
			type = CLEAR_TYPE.TYPE_PERFECT;

			break;
		}

		switch( type )
		{
		case CLEAR_TYPE.TYPE_AVAILABLE:
			this.back.spriteName = "stage_select";
			break;

		case CLEAR_TYPE.TYPE_PERFECT:
			this.back.spriteName = "stage_done";
			break;

		// Locked buttons hide the number and disable UIButtonMessage; types not listed here keep
		// the current background.
		case CLEAR_TYPE.TYPE_LOCKED:
			this.back.spriteName = "stage_lock";
			this.text.text = string.Empty;
			GetComponent<UIButtonMessage>().enabled = false;
			break;
		}


	}

	// Update is called once per frame
	void Update () {
	
	}



}
