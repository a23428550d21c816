/*
 * Covers the profile's perk tables and perk training, and two effect helpers, by calling the
 * profile, PerkManager and the effect classes directly instead of clicking through screens. Write
 * stores one length-prefixed protobuf message, the form LoadPerk reads from Resources/Perk. Set
 * builds a PerkSet whose costs are ten times the ids. Perks gives a fresh profile with 100 gold,
 * character 3 on duty, and perks 11 and 12 costing 100 and 101. SpeedProbe sits on the linked
 * object and records the speed rate handed on to it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataModels;
using UnityEngine;
using Xunit;

public class ProfileAndHelperTests
{
	/// <summary>
	/// Base128 with field number 0 writes only a varint length before the message.
	/// </summary>
	static void Write (string path, object value, Type type)
	{
		using (FileStream file = File.Create (path))
			new MySerializer ().SerializeWithLengthPrefix (file, value, type, ProtoBuf.PrefixStyle.Base128, 0);
	}

	static PerkSet Set (params int[] ids)
	{
		PerkSet set = new GameObject ("set").AddComponent<PerkSet> ();
		foreach (int id in ids)
			set.perkDatas.Add (new PerkData { nID = id, trainingCost = id * 10 });
		return set;
	}

	[Fact]
	public void PerkTablesLoadFromFilesAndOnceFromTheSets ()
	{
		Game.Start ();
		string perkDir = Path.Combine (Application.dataPath, "Resources", "Perk");
		Directory.CreateDirectory (perkDir);
		// The header lists 21, 22 and 23, but no file is written for 23, so only 21 and 22 load
		// and the missing file is logged.
		Write (Path.Combine (perkDir, "header.bytes"), new List<int> { 21, 22, 23 }, typeof(List<int>));
		Write (Path.Combine (perkDir, "21.bytes"), new PerkData { nID = 21, name = "Swift" }, typeof(PerkData));
		Write (Path.Combine (perkDir, "22.bytes"), new PerkData { nID = 22, trainingCost = 70 }, typeof(PerkData));
		Defines.MyProfile.LoadPerk ();
		Assert.Equal (new[] { 21, 22 }, Defines.MyProfile.perkInfo.Keys.OrderBy (k => k));
		Assert.Equal ("Swift", Defines.MyProfile.perkInfo [21].name);
		Assert.Equal (70, Defines.MyProfile.perkInfo [22].trainingCost);
		Assert.Contains ("Perk file not exist!", string.Join ("\n", EngineHost.Log));

		Defines.MyProfile.perkInfo.Clear ();
		// Id 0 is left out while 3 and 4 load. The second call, given only 5, adds nothing, so the
		// sets load only once.
		Defines.MyProfile.LoadPerk (new List<PerkSet> { Set (0, 3), Set (4) });
		Defines.MyProfile.LoadPerk (new List<PerkSet> { Set (5) });
		Assert.Equal (new[] { 3, 4 }, Defines.MyProfile.perkInfo.Keys.OrderBy (k => k));
	}

	static PerkManager Perks ()
	{
		Game.Start ();
		Defines.MyProfile.user = new UserData { nMoney = 100 };
		Defines.MyProfile.Init ();
		// This sets up the refused cases below: character 3 on duty, id 8 past the eight
		// characters (indexes 0 to 7), unknown perk 99, and perk 12 at 101 gold against the 100
		// held.
		Defines.MyProfile.user.charData [3].status = CHAR_STATUS.STAT_ON_DUTY;
		Defines.MyProfile.perkInfo [11] = new PerkData { nID = 11, trainingCost = 100 };
		Defines.MyProfile.perkInfo [12] = new PerkData { nID = 12, trainingCost = 101 };
		return new GameObject ("perks").AddComponent<PerkManager> ();
	}

	[Theory]
	[InlineData (8, 11)]
	[InlineData (3, 11)]
	[InlineData (1, 99)]
	[InlineData (1, 12)]
	public void TrainingIsRefused (int charID, int perkID)
	{
		PerkManager perks = Perks ();
		// Each refusal returns false and gives no perk to any character.
		Assert.False (perks.StartTraining (charID, perkID));
		Assert.Empty (Defines.MyProfile.user.charData.SelectMany (c => c.obtainPerkList));
	}

	[Fact]
	public void TrainingAddsThePerkAndFinishedTrainingsJoinTheCharacter ()
	{
		PerkManager perks = Perks ();
		// Perk 11 costs exactly the 100 gold held, so charData[1] gets it at once.
		Assert.True (perks.StartTraining (1, 11));
		Assert.Equal (new[] { 11 }, Defines.MyProfile.user.charData [1].obtainPerkList);

		List<TrainingPerk> training = Defines.MyProfile.user.assignedPerk;
		training.Add (new TrainingPerk { nID = 12, trainerID = 0, time = DateTime.Now.AddMinutes (-1) });
		training.Add (new TrainingPerk { nID = 13, trainerID = 1, time = DateTime.Now.AddHours (1) });
		// CheckFinish grants only the training whose time has passed (12, to trainer 0) and
		// removes it. It keeps 13, still due in an hour, and leaves charData[1] unchanged.
		perks.CheckFinish ();
		Assert.Equal (new[] { 12 }, Defines.MyProfile.user.charData [0].obtainPerkList);
		Assert.Equal (new[] { 13 }, training.Select (t => t.nID));
		Assert.Equal (new[] { 11 }, Defines.MyProfile.user.charData [1].obtainPerkList);
	}

	[Fact]
	public void DetachedLinkFollowsSpeedAndActivationAndNcDontActiveRemovesItself ()
	{
		Game.Start ();
		GameObject effect = new GameObject ("effect");
		GameObject link = new GameObject ("link");
		SpeedProbe linked = link.AddComponent<SpeedProbe> ();
		// Speed and activation set on the effect reach the linked object through this detach link.
		NcDetachObject.Create (effect, link);
		NsEffectManager.AdjustSpeedRuntime (effect, 0.5f);
		Assert.Equal (0.5f, linked.rate);
		NsEffectManager.SetActiveRecursively (effect, false);
		Assert.False (link.activeSelf);
		NsEffectManager.SetActiveRecursively (effect, true);
		Assert.True (link.activeSelf);

		GameObject gone = new GameObject ("gone");
		gone.SetActive (false);
		gone.AddComponent<NcDontActive> ();
		// NcDontActive leaves the object in the scene while it is inactive; once it is active, the
		// next frame removes it.
		EngineHost.Frame ();
		Assert.Contains (gone, EngineHost.SceneObjects ());
		gone.SetActive (true);
		EngineHost.Frame ();
		Assert.DoesNotContain (gone, EngineHost.SceneObjects ());
	}
}

/// <summary>An effect on the linked object that records the speed rate handed on to it.</summary>
public class SpeedProbe : NcEffectBehaviour
{
	public float rate = 1;

	public override void OnUpdateEffectSpeed (float fSpeedRate, bool bRuntime)
	{
		rate = fSpeedRate;
	}
}
