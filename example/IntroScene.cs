using UnityEngine;

/// <summary>
/// Scene 0 "Intro": the splash. IntroManager fades the CI logo in (1 s), holds it (1.5 s), fades it out
/// (1 s) with the CI sound, then loads "main".
/// </summary>
public static partial class Scenes
{
	static partial void Intro ()
	{
		Obj ("Main Camera").AddComponent<Camera> ();
		IntroManager intro = Obj ("IntroManager").AddComponent<IntroManager> ();
		intro.fadeInDuration = 1.0f;
		intro.showDuration = 1.5f;
		intro.fadeOutDuration = 1.0f;
		intro.CI = Obj ("CI", null, 640, 360).AddComponent<tk2dSprite> ();
		intro.ShowColor = Color.white;
		intro.hideColor = new Color (1, 1, 1, 0);
		intro.ciSound = Sound ("CI");
	}
}
