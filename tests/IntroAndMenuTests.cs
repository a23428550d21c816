/*
 * Drives the host through the splash, the main menu and the options screen, and checks the screen
 * text, the live components and the saved profile after timed waits, clicks, slides and key
 * presses. Each test starts on a fresh data folder through Game.Start. Some then restart the host
 * on that same folder with Host.Start, so a value written by one run must be read back by the
 * next.
 */
using System.IO;
using System.Linq;
using DataModels;
using UnityEngine;
using Xunit;

/// <summary>The splash, the main menu, the options and volume.</summary>
public class IntroAndMenuTests
{
	[Fact]
	public void SplashFadesInHoldsFadesOutThenLoadsMain ()
	{
		Game.Start ();
		tk2dSprite ci = Host.Active<tk2dSprite> ().Single ();
		Host.Wait (0.5f);
		// Half a second into the fade-in the alpha is part way up, so the check uses a loose band
		// of 0.3 to 0.7 rather than an exact value.
		Assert.InRange (ci.color.a, 0.3f, 0.7f);
		string screen = Game.Steps ("wait:1.5");
		Assert.Contains ("tk2d sprite CI: alpha 1", screen);
		Assert.Contains ("log: play: CI", screen);
		Host.Wait (1.2f);
		Assert.InRange (ci.color.a, 0.1f, 0.4f);
		Assert.Contains ("== scene: Intro", Game.Steps ("wait:0.2"));
		Assert.Contains ("== scene: main", Game.Steps ("wait:0.2"));
	}

	[Fact]
	public void MainMenuMakesANewProfileAndPlacesTheHadCharactersThenLoadsTheSavedOne ()
	{
		string dir = Game.Start ();
		// An empty save loads as none: a new profile.
		File.WriteAllBytes (Path.Combine (dir, "user.dat"), new byte[0]);
		string screen = Game.Steps ("wait:4");
		Assert.Contains ("log: play: BGM_Main", screen);
		Assert.Contains ("label Gold: 0", screen);
		UserData user = Defines.MyProfile.user;
		Assert.Equal (8, user.charData.Count);
		// Of the eight characters in the new profile, only ids 0 and 1 start out waiting, and the
		// menu places exactly those two.
		Assert.Equal (new[] { 0, 1 }, user.charData.Where (c => c.status == CHAR_STATUS.STAT_WAITING).Select (c => c.nID));
		CFriend[] placed = Host.Active<CFriend> ().ToArray ();
		Assert.Equal (new[] { 0, 1 }, placed.Select (f => f.m_nID));
		// The second placed character, id 1, stands on the CharPlace2 marker.
		Assert.Equal (GameObject.Find ("CharPlace2").transform.position, placed [1].transform.position);
		Assert.Contains ("character Bardo(Clone) at 290,200", screen);

		// The gold changed in memory is saved and the host is restarted on the same folder, so the
		// menu must show 750 after the fresh start.
		user.nMoney = 750;
		Defines.MyProfile.Save ();
		Host.Start (dir);
		Assert.Contains ("label Gold: 750", Game.Steps ("wait:4"));
	}

	[Fact]
	public void OptionsToggleAndAMovedSliderIsSavedAndReadBack ()
	{
		string dir = Game.Start ();
		Game.Steps ("wait:4", "click:OnOption");
		Assert.True (GameObject.Find ("BgmSlider") != null);
		Game.Steps ("slide:OnSoundSliderChange=0.6");
		Assert.Equal (0.6f, Defines.MyProfile.BgmMgr.soundVolume, 3);
		// The first Escape closes the options panel and the second brings the slider back.
		Assert.DoesNotContain ("slider BgmSlider", Game.Steps ("key:Escape"));
		Assert.Contains ("slider BgmSlider", Game.Steps ("key:Escape"));

		// A new run reads the sound back; the music, never saved, stays at 1.
		Host.Start (dir);
		string screen = Game.Steps ("wait:4", "click:OnOption");
		Assert.Contains ("slider SfxSlider: 0.6", screen);
		Assert.Contains ("slider BgmSlider: 1", screen);
		Assert.Contains ("log: play: BGM_Main volume 1", screen);
		// Moving the music slider changes the volume of the playing track at once, and the change
		// is logged.
		Assert.Contains ("log: volume: BGM_Main 0.3", Game.Steps ("slide:OnBgmSliderChange=0.3"));

		Host.Start (dir);
		Assert.Contains ("slider BgmSlider: 0.3", Game.Steps ("wait:4", "click:OnOption"));
		Assert.Equal (0.3f, Defines.MyProfile.BgmMgr.bgmVolume, 3);
	}
}
