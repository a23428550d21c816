/*
 * Shows a notice that pops up from a tiny scale with a sound: Pop announces a new character or
 * pixie by ID, PopLevelGuide the first perk point, and ClearAll the final victory. Each show
 * method first sets which of the sprite and the two content labels are visible, since all three
 * share one panel. OnOk shrinks it back and deactivates it once that tween ends.
 */
using UnityEngine;

public class NoticePopup : MonoBehaviour {

	public UILabel ContentText;
	public UILabel ContentText2;
	public UILabel TitleText;
	public UISprite sprite;
	/// <summary>
	/// Near-zero scale used as the start of the pop-in tween and the end of the close tween; z
	/// stays 1.
	/// </summary>
	Vector3 offScale = new Vector3(0.1f,0.1f,1f);

	public AudioClip sound;

	// Use this for initialization
	void Awake () {
		// The panel starts opaque but hidden, so nothing shows until a show method activates it.
		gameObject.GetComponent<UIPanel>().alpha = 1f;
		gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void Pop(bool isCharacter, int nID)
	{
		gameObject.SetActive(true);

		gameObject.transform.localScale = offScale;
		NGUITools.PlaySound(sound);
		TweenScale.Begin(gameObject,0.2f,Vector3.one);
		sprite.gameObject.SetActive(true);
		ContentText2.gameObject.SetActive(false);
		ContentText.gameObject.SetActive(true);
		
		// Character IDs 2–7 and pixie IDs 1–5 have text; any other ID keeps the title, sprite and
		// text from the previous showing.
		if(isCharacter)
		{
			switch(nID)
			{
			case 2:
				TitleText.text = "Grumbo Joined!";
				sprite.spriteName = "button_friend_002";
				ContentText.text = " A strong melee fighter. His skill slowing nearby enemies. check him on info menu!";
				break;
				
			case 3:
				TitleText.text = "Blufi Joined!";
				sprite.spriteName = "button_friend_003";
				ContentText.text = "He is a long-ranged marksman. Check him on info menu!";
				break;
				
			case 4:
				TitleText.text = "Pawl Joined!";
				sprite.spriteName = "button_friend_004";
				ContentText.text = "Unskilled wizard..yet. He can detect stealth units. Check him on info menu!";
				break;
				
			case 5:
				TitleText.text = "Bella Joined!";
				sprite.spriteName = "button_friend_005";
				ContentText.text = "Deadly assassin, She can deals critical hits! Check her on info menu!";
				break;

			case 6:
				TitleText.text = "Popo Joined!";
				sprite.spriteName = "button_friend_006";
				ContentText.text = "A cuty-lazy panda, but his skill stuns enemies! Check him on info menu!";
				break;
				
			case 7:
				TitleText.text = "Farkas Joined!";
				sprite.spriteName = "button_friend_007";
				ContentText.text = "A sword master of white-fang clan.. Check him on info menu!";
				break;
			}
			
		}
		else
		{
			switch(nID)
			{
			case 1:
				TitleText.text = "New pixie join you!";
				sprite.spriteName = "button_pixie_003";
				ContentText.text = "You have new pixie now. Pixie can help you or..bothering you in battle.";
				break;
				
			case 2:
				TitleText.text = "New pixie join you!";
				sprite.spriteName = "button_pixie_004";
				ContentText.text = "Fori makes you more offensive.. Take fori into a battle!";
				break;
				
			case 3:
				TitleText.text = "New pixie join you!";
				sprite.spriteName = "button_pixie_002";
				ContentText.text = "Wari can makes slow down enemies..but also slow down your arrows, too.";
				break;
				
			case 4:
				TitleText.text = "New pixie join you!";
				sprite.spriteName = "button_pixie_005";
				ContentText.text = "More faster arrows, and more bombs..Good!!";
				break;
				
			case 5:
				TitleText.text = "New pixie join you!";
				sprite.spriteName = "button_pixie_001";
				ContentText.text = "Makes you more money, and can shoot more arrows!";
				break;
			}

			// Owning exactly one pixie replaces the ID's text with a first-pixie message,
			// whichever ID was passed.
			if(Defines.MyProfile.user.havingPixieID.Count == 1)
			{
				ContentText.text = "This is your first pixie. Pixie can help you or..bothering you in battle. Check pixies on info menu. ";
			}
		}
	}

	public void PopLevelGuide()
	{
		gameObject.SetActive(true);
		
		gameObject.transform.localScale = offScale;
		NGUITools.PlaySound(sound);
		TweenScale.Begin(gameObject,0.2f,Vector3.one);
		// The guide has no picture and uses the second label instead of the first.
		sprite.gameObject.SetActive(false);
		ContentText2.gameObject.SetActive(true);
		ContentText.gameObject.SetActive(false);
		TitleText.text = "Perk point gained!";
		ContentText2.text = "You have gained first perk point. You can get a perk by this point to strengthen your character. Go to info menu to do this.";

	}
		
	public void ClearAll()
	{
		gameObject.SetActive(true);
		
		gameObject.transform.localScale = offScale;
		NGUITools.PlaySound(sound);
		TweenScale.Begin(gameObject,0.2f,Vector3.one);
		sprite.gameObject.SetActive(true);
		ContentText2.gameObject.SetActive(false);
		ContentText.gameObject.SetActive(true);

		TitleText.text = "Evil warlock defeated!";
		// The ending uses the same picture-and-first-label layout as Pop.
		sprite.spriteName = "Ending";
		ContentText.text = "You have saved the forest of life! congraturations! ";
		
	}

	public void OnOk()
	{
		TweenScale.Begin(gameObject,0.2f,offScale);
		// The delay matches the 0.2 s close tween; Invoke finds the method by name, so renaming
		// Disable stops the popup from hiding.
		Invoke("Disable",0.2f);
	}
	public void Disable()
	{
		gameObject.SetActive(false);
	}
}
