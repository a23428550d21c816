/*
 * Plays the opening logo: it applies the saved volume settings, plays the intro sound, fades the
 * CI sprite from hideColor to ShowColor, holds it, fades it back, then loads the main scene. Two
 * Invoke timers switch the phases while Update interpolates the colour each frame.
 */
using UnityEngine;
using DataModels;

public class IntroManager : MonoBehaviour
{
	public float fadeInDuration = 0.0f;
	public float showDuration = 0.0f;
	public float fadeOutDuration = 0.0f;
	public tk2dSprite CI = null;
	public Color ShowColor;
	public Color hideColor;
	private Color fromColor;
	private Color toColor;
	private float startTime;
	private float divideValue;
	
	public Defines.SoundObj ciSound = null;
	// Use this for initialization
	void Awake ()
	{
		Defines.MyProfile.BgmMgr.Init();
		Defines.MyProfile.BgmMgr.soundVolume = 1.0f;
		
		if(PlayerPrefs.HasKey("SfxVolume") == true)
		{
			float temp = PlayerPrefs.GetFloat("SfxVolume");
			Defines.MyProfile.BgmMgr.ChangeSFXVolume(temp);
		}
		
		if(PlayerPrefs.HasKey("BgmVolume") == true)
		{
			float temp = PlayerPrefs.GetFloat("BgmVolume");
			Defines.MyProfile.BgmMgr.ChangeBGMVolume(temp);
		}
		
		if(Defines.MyProfile.user == null)
		{
			Debug.LogError("Can't load Userdata!");
		}
	
		ciSound.Play ();	
		fromColor = hideColor;
		toColor = ShowColor;

		startTime = Time.time;
		divideValue = fadeInDuration;
		
		// With a fade-in of 1, a show time of 2 and a fade-out of 1 second, FadeOut runs at 3 s
		// and the scene loads at 4 s; Invoke finds both methods by name.
		Invoke ("FadeOut", fadeInDuration+showDuration);
		Invoke ("GoMain", fadeInDuration+showDuration+fadeOutDuration);
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Color.Lerp clamps its factor to 0..1, so after each fade the sprite stays at the target
		// colour.
		CI.color = Color.Lerp(fromColor, toColor, (Time.time - startTime) / divideValue);
	}
	
	public void FadeOut()
	{
		fromColor = ShowColor;
		toColor = hideColor;
	
		startTime = Time.time;
		divideValue = fadeOutDuration;
	}
	public void GoMain()
	{
		Application.LoadLevel("main");
	}
}
