/*
 * Decides whether a character may train a perk, records perks as obtained, and applies finished
 * timed perk trainings. All state lives in the shared Defines.MyProfile: user.charData,
 * user.assignedPerk, perkInfo and nMoney. CheckFinish is meant to be polled; it moves each due
 * TrainingPerk into its trainer's obtainPerkList.
 */
using UnityEngine;

public class PerkManager : MonoBehaviour {
	public PerkManager()
	{

	}
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}


	/// <summary>
	/// Returns true only if charID indexes charData, that character is STAT_WAITING, nPerkID exists
	/// in perkInfo and nMoney covers its trainingCost.
	/// </summary>
	public bool CanTraining(int charID, int nPerkID)
	{
		if(charID < 0 || charID >= Defines.MyProfile.user.charData.Count)
			return false;

		if(Defines.MyProfile.user.charData[charID].status != DataModels.CHAR_STATUS.STAT_WAITING)
			return false;
	   
		if(!Defines.MyProfile.perkInfo.ContainsKey(nPerkID))
		   return false;
		
		DataModels.PerkData data = new DataModels.PerkData();
		Defines.MyProfile.perkInfo.TryGetValue(nPerkID, out data);
		
		if(Defines.MyProfile.user.nMoney < data.trainingCost)
			return false;


		return true;
	}

	public bool StartTraining(int charID, int perkID)
	{
		if(!CanTraining(charID, perkID))
			return false;

		Defines.MyProfile.user.charData[charID].obtainPerkList.Add(perkID);
		
		return true;
	}

	public void CheckFinish()
	{
		if(null == Defines.MyProfile.user )
			return;


		System.Collections.Generic.List<DataModels.TrainingPerk> tempData = new System.Collections.Generic.List<DataModels.TrainingPerk>();
		// A TrainingPerk is due once DateTime.Now is at or past its time.
		foreach(DataModels.TrainingPerk data in Defines.MyProfile.user.assignedPerk )
		{
			if( System.DateTime.Compare(System.DateTime.Now, data.time) >= 0)
			{
				tempData.Add(data);
				ProcessComplete(data);

			}
			
		}
		
		// Due entries are removed after the loop because removing from assignedPerk inside its own
		// foreach would throw.
		if(tempData.Count > 0)
		{
			foreach(DataModels.TrainingPerk data in tempData)
			{
				Defines.MyProfile.user.assignedPerk.Remove(data);
			}
			
			tempData.Clear();
		}
		
	}

	public void ProcessComplete(DataModels.TrainingPerk completed)
	{
		Defines.MyProfile.user.charData[completed.trainerID].obtainPerkList.Add(completed.nID);
	}


}
