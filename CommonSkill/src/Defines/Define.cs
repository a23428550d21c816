/*
 * Holds shared game data and global state. It has serializable pixie and sound records, a
 * background-music player, a static profile and a small animation state machine. The profile holds
 * the user save, perk table, stage progress and audio manager. SoundObj reads its volume from
 * MyProfile.BgmMgr, and BgmManager.Init must run before Play can find its four clips.
 * MyProfile.Init appends to user.charData, so a user must be loaded or assigned first. Saves and
 * perks are read and written as length-prefixed protobuf messages.
 */
using UnityEngine;
using System.Collections.Generic;
using DataModels;
using SmoothMoves;

namespace Defines
{
	public class PageInfo
	{
		public string PageName;
		public List<StageInfo> stageList = new List<StageInfo> ();
	}

	/// <summary>
	/// Two ability slots with the same layout; CPixie holds one of these as its data.
	/// </summary>
	[System.Serializable]
	public class PixieData
	{
		public int nID;
		public string name;

		public string effectName1;
		public ABILITY_TARGET target1;
		public ABILITY_TYPE effect1;
		public float effectValue1;
		public float effectDuration1;
		public string effectText1;

		public string effectName2;
		public ABILITY_TARGET target2;
		public ABILITY_TYPE effect2;
		public float effectValue2;
		public float effectDuration2;
		public string effectText2;
	}

	[System.Serializable]
	public class SoundObj
	{
		public AudioClip clip;
		public float fPitch = 1.0f;

		/// <summary>
		/// Source returned by the last PlaySound call, kept so that Stop and the looping overload
		/// can use it.
		/// </summary>
		AudioSource curSource;

		public void Play ()
		{
			if (clip != null) {
				curSource = NGUITools.PlaySound (clip, Defines.MyProfile.BgmMgr.soundVolume, fPitch);
			}					
		}

		public void Play (bool bLoop)
		{
			// Plays only after an earlier Play has produced a source, so a fresh SoundObj ignores
			// this call. The new source is always set to loop.
			if (clip != null && curSource != null) {
				curSource = NGUITools.PlaySound (clip, Defines.MyProfile.BgmMgr.soundVolume, fPitch);
				curSource.loop = true;
				curSource.Play ();
			}				
		}

		public void Stop ()
		{
			if (curSource != null) {
				curSource.Stop ();
			}
		}
	}

	public class BgmManager
	{
		List<AudioClip> bgmList = new List<AudioClip> ();
		public int nPlayingID = -1;
		public float bgmVolume;
		public float soundVolume;

		/// <summary>
		/// A plane primitive created along with the manager carries the music AudioSource, and Init
		/// keeps it alive across scene loads.
		/// </summary>
		GameObject SoundObj = GameObject.CreatePrimitive (PrimitiveType.Plane);
		AudioSource BgmPlayer;

		public bool Init ()
		{
			MonoBehaviour.DontDestroyOnLoad (SoundObj);
			// An empty list marks the first Init. Init returns true even if some clips failed to
			// load, and false once clips are present.
			if (bgmList.Count == 0) {
				BgmPlayer = SoundObj.AddComponent ("AudioSource") as AudioSource;

				AudioClip clip = Resources.Load ("Bgm/BGM_Main", typeof(AudioClip)) as AudioClip;
				if (clip) {
					bgmList.Add (clip);
				}
				clip = Resources.Load ("Bgm/BGM_BasicBattle", typeof(AudioClip)) as AudioClip;
				if (clip) {
					bgmList.Add (clip);
				}
				clip = Resources.Load ("Bgm/BGM_DarkBattle", typeof(AudioClip)) as AudioClip;
				if (clip) {
					bgmList.Add (clip);
				}
				clip = Resources.Load ("Bgm/BGM_BossBattle", typeof(AudioClip)) as AudioClip;
				if (clip) {
					bgmList.Add (clip);
				}
				return true;
			}

			return false;
		}

		public void Play (int nID)
		{
			// Needs all four clips. nID indexes them in load order: main, basic battle, dark
			// battle, boss battle. Asking for the clip already playing does nothing.
			if (bgmList.Count == 4) {
				if (nPlayingID != nID) {
					BgmPlayer.clip = bgmList [nID];
					BgmPlayer.volume = bgmVolume;
					BgmPlayer.loop = true;
					BgmPlayer.playOnAwake = false;

					BgmPlayer.Play ();
					nPlayingID = nID;
				}

			} else {
				Debug.LogError ("BGM Data not loaded!");
			}
		}

		public void ChangeBGMVolume (float fVolume)
		{
			// Stored for the next Play and applied at once if the player exists.
			bgmVolume = fVolume;

			if (BgmPlayer) {
				BgmPlayer.volume = fVolume;
			}
		}

		public void ChangeSFXVolume (float fVolume)
		{
			// Every SoundObj.Play call reads this, so it affects only sounds started afterwards.
			soundVolume = fVolume;
		}

		public void Stop ()
		{
			if (BgmPlayer != null) {
				BgmPlayer.Stop ();
			}
		}
	}

	public static class MyProfile
	{
		public static UserData user;
		public static StageInfo stageInfo;
		public static int nAvailableCount;
		public static int nCurStage = 39;
		public static BgmManager BgmMgr = new BgmManager ();

		public static Dictionary<int, PerkData> perkInfo = new Dictionary<int, PerkData> ();

		public static int nLastClearedStage = 0;

		public static bool bFirstLevelup = false;
		public static bool[] IsTutorialPlayed = new bool[7];

		public static int GetXpLevel (int nHp, int nHpInc)
		{
			// Sums two tiers of 1 to 5, so results run from 2 to 10. HP 250 with an increment of 6
			// gives 3 + 3 = 6, and an increment of exactly 9 lands in the fourth tier because the
			// 7..9 check comes first.
			int nXp = 0;
			if (nHp <= 100)
				nXp = 1;
			else if (nHp > 100 && nHp <= 200)
				nXp = 2;
			else if (nHp > 200 && nHp <= 300)
				nXp = 3;
			else if (nHp > 300 && nHp <= 400)
				nXp = 4;
			else if (nHp > 400)
				nXp = 5;

			if (nHpInc <= 3)
				nXp += 1;
			else if (nHpInc > 3 && nHpInc <= 5)
				nXp += 2;
			else if (nHpInc > 5 && nHpInc <= 7)
				nXp += 3;
			else if (nHpInc > 7 && nHpInc <= 9)
				nXp += 4;
			else if (nHpInc >= 9)
				nXp += 5;

			return nXp;
		}

		public static int GetMapID ()
		{
			// Stages up to 5 share map 0, and after that each block of four stages is one map.
			// Stages 6 to 9 give 1, stage 10 gives 2, and stage 39 gives 33 / 4 + 1 = 9.
			int nMapID = 0;
			if (nCurStage <= 5) {
				nMapID = 0;
			} else {
				nMapID = (nCurStage - 6)/4 + 1;
			}

			return nMapID;
		}

		public static void Init ()
		{
			// Appends eight characters, with IDs 0 and 1 waiting and 2 to 7 unknown, so a second
			// call adds them again. The loop clears only the first five of the seven tutorial
			// flags.
			CharInfo charInfo = new CharInfo ();
			charInfo.nID = 0;
			charInfo.status = CHAR_STATUS.STAT_WAITING;
			user.charData.Add (charInfo);
			charInfo = new CharInfo ();
			charInfo.nID = 1;
			charInfo.status = CHAR_STATUS.STAT_WAITING;
			user.charData.Add (charInfo);
			charInfo = new CharInfo ();
			charInfo.nID = 2;
			charInfo.status = CHAR_STATUS.STAT_UNKNOWN;
			user.charData.Add (charInfo);
			charInfo = new CharInfo ();
			charInfo.nID = 3;
			charInfo.status = CHAR_STATUS.STAT_UNKNOWN;
			user.charData.Add (charInfo);
			charInfo = new CharInfo ();
			charInfo.nID = 4;
			charInfo.status = CHAR_STATUS.STAT_UNKNOWN;
			user.charData.Add (charInfo);
			charInfo = new CharInfo ();
			charInfo.nID = 5;
			charInfo.status = CHAR_STATUS.STAT_UNKNOWN;
			user.charData.Add (charInfo);
			charInfo = new CharInfo ();
			charInfo.nID = 6;
			charInfo.status = CHAR_STATUS.STAT_UNKNOWN;
			user.charData.Add (charInfo);
			charInfo = new CharInfo ();
			charInfo.nID = 7;
			charInfo.status = CHAR_STATUS.STAT_UNKNOWN;
			user.charData.Add (charInfo);
		
			for (int i = 0; i < 5; i++) {
				IsTutorialPlayed [i] = false;
			}
		}

		public static void LoadPerk (List<PerkSet> perkSet)
		{
			// if already loaded, just pass.
			if (perkInfo.Count > 0)
				return;

			foreach (var set in perkSet) {
				foreach (var perk in set.perkDatas) {
					// Entries with ID 0 are skipped, and a repeated non-zero ID throws from
					// Dictionary.Add.
					if (perk.nID == 0)
						continue;

					perkInfo.Add (perk.nID, perk);
				}
			}
		}

		public static void LoadPerk ()
		{
			// Reads a header of perk IDs, then one PerkData file per ID from the same folder. It
			// adds to perkInfo without clearing it, so a repeated ID throws. A missing header
			// leaves the table unchanged.
			string szPath = Application.dataPath + "/Resources/Perk/header.bytes";
			if (System.IO.File.Exists (szPath)) {
				List<int> perkIDs = new List<int> ();
				System.IO.FileStream file = System.IO.File.Open (szPath, System.IO.FileMode.Open);
				ProtoBuf.Meta.TypeModel model = new MySerializer ();
				using (file)
					model.DeserializeWithLengthPrefix (file, perkIDs, typeof(List<int>), ProtoBuf.PrefixStyle.Base128, 0);

				foreach (var nID in perkIDs) {
					szPath = Application.dataPath + "/Resources/Perk/" + nID.ToString () + ".bytes";
					if (System.IO.File.Exists (szPath)) {
						PerkData info = new PerkData ();
						file = System.IO.File.Open (szPath, System.IO.FileMode.Open);
						using (file) {
							model.DeserializeWithLengthPrefix (file, info, typeof(PerkData), ProtoBuf.PrefixStyle.Base128, 0);
							perkInfo.Add (info.nID, info);
						}
					} else {
						Debug.LogError ("Perk file not exist!");
					}
				}
			}
		}

		public static bool Load ()
		{
			// Returns true only when the save deserializes to a non-null user. Each assigned
			// perk's time is rebuilt from its stored string, and DateTime.Parse throws on a
			// malformed one.
			string szPath = Application.persistentDataPath + "/user.dat";
			if (System.IO.File.Exists (szPath)) {
				System.IO.FileStream file = System.IO.File.Open (szPath, System.IO.FileMode.Open);
				ProtoBuf.Meta.TypeModel model = new MySerializer ();
				using (file)
					user = (UserData)model.DeserializeWithLengthPrefix (file, user, typeof(UserData), ProtoBuf.PrefixStyle.Base128, 0);

				if (user != null) {
					foreach (var data in user.assignedPerk) {
						data.time = System.DateTime.Parse (data.strCompleteDate);
					}
					return true;
				}
			}

			return false;
		}

		public static void Save ()
		{
			// Deletes any old file and writes the whole user record again. With no user, nothing
			// is written.
			if (user != null) {
				string szPath = Application.persistentDataPath + "/user.dat";
				if (System.IO.File.Exists (szPath))
					System.IO.File.Delete (szPath);

				System.IO.FileStream file = System.IO.File.Create (szPath);
				ProtoBuf.Meta.TypeModel model = new MySerializer ();
				using (file)
					model.SerializeWithLengthPrefix (file, user, typeof(UserData), ProtoBuf.PrefixStyle.Base128, 0);
			}
		}
	}

	public class CState
	{
		STATE m_state;
		/// <summary>
		/// Set on each state change, so the first IsEnd call afterwards returns false even if the
		/// clip is not yet reported as playing.
		/// </summary>
		bool m_bFirstFrame = true;
		public STATE m_lastState;

		BoneAnimation m_anim;

		public void Init (BoneAnimation anim)
		{
			m_anim = anim;
		}

		public bool SetState (STATE newState)
		{
			// A repeat of the current state is ignored, except Attaking and Hitting, which restart
			// their clip on every call.
			if (m_state == newState && m_state != STATE.Attaking && m_state != STATE.Hitting)
				return false;

			m_lastState = m_state;
			m_state = newState;
			m_bFirstFrame = true;

			switch (m_state) {
			case STATE.Standing:
				m_anim.Play ("Stand");
				break;
			case STATE.Attaking:
				m_anim.Play ("Attack");
				break;
			case STATE.SAttaking:
				m_anim.Play ("S_attack");
				break;
			case STATE.Winning:
				break;
			case STATE.Losing:
				break;
			case STATE.Moving:
				m_anim.Play ("Move");
				break;
			case STATE.Hitting:
				m_anim.Play ("Hit");
				break;
			case STATE.Dying:
				m_anim.Play ("Die");
				break;
			case STATE.Dead:
				break;
			}

			return true;
		}

		public STATE GetState ()
		{
			return m_state;
		}

		/// <summary>
		/// Once the clip stops after that grace call, IsEnd switches to Standing itself and returns
		/// true. The caller's own SetState(Standing) then hits the repeat check and does nothing.
		/// </summary>
		bool IsEnd (string name)
		{
			if (!m_anim.IsPlaying (name)) {
				if (m_bFirstFrame) {
					m_bFirstFrame = false;
					return false;
				}
			
				SetState (STATE.Standing);
				return true;
			}

			return false;
		}

		public void Update ()
		{
			switch (m_state) {
			case STATE.Standing:
				break;
			case STATE.Attaking:
				if (IsEnd ("Attack")) {
					SetState (STATE.Standing);
				}
				break;
			case STATE.SAttaking:
				if (IsEnd ("S_attack")) {
					SetState (STATE.Standing);
				}
				break;
			case STATE.Winning:
				break;
			case STATE.Losing:
				break;
			// Moving has no end check, so it lasts until something else calls SetState.
			case STATE.Moving:
				break;
			case STATE.Hitting:
				if (IsEnd ("Hit")) {
					SetState (STATE.Standing);
				}
				break;
			case STATE.Dying:
				// Dying waits for the Die clip to end. IsEnd switches to Standing before this
				// switches to Dead.
				if (IsEnd ("Die")) {
					SetState (STATE.Dead);
				}
				break;
			case STATE.Dead:
				break;
			}		
		}
	}
}
