/*
 * Runs the task board: on a timer it fills the profile's available-task list with randomly
 * generated jobs, lets the player assign one to a waiting character, and adds supplies when a
 * finished job's reward is claimed. Update polls CheckCreateTask each frame and passes its count
 * to CreateTask, which stamps the profile with the batch time so Init can resume the schedule
 * after a restart. The UI handlers share curTask, curWorkingTask and nSelectedCharID: OnTaskInfo
 * picks a task, OnAssignChar1 or OnAssignChar2 picks the worker, OnConfirmTask assigns, and
 * OnGetReward claims. bTaskStatusChanged tells OnTaskMenu to rebuild the board's buttons from the
 * profile.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using DataModels;

public class CTaskManager : MonoBehaviour
{
	/// <summary>
	/// Cap on the available-task list; CreateTask trims the oldest entries to stay within it, and
	/// CheckCreateTask stops counting once its count reaches this value.
	/// </summary>
	public int nMaxTask = 3;
	/// <summary>
	/// Limit on simultaneously assigned tasks, checked in AssignTask; WorkingTaskPos needs at least
	/// this many slots.
	/// </summary>
	public int nMaxAssignableTask = 2;
	public GameObject GlobalPopup;
	public UILabel messageText;
	public UILabel SupplyText;
	public UILabel ExpText;
	public GameObject[] TaskPos;
	public GameObject[] WorkingTaskPos;
	public GameObject SelectPanel;
	public GameObject PopupPanel;
	public GameObject NotePanel;
	public GameObject NoteObj;
	public GameObject ElderObj;
	public UILabel taskName;
	public UILabel taskContent;
	public UILabel taskTime;
	public UILabel taskReward;
	public GameObject[] charButton;
	/// <summary>
	/// Minutes between task batches, used as the minutes field of each TimeSpan built from it.
	/// </summary>
	public int fCreationDuration;
	/// <summary>
	/// Moment the next batch is due; Init sets it, and CreateTask resets it whenever the call gets
	/// past its early returns.
	/// </summary>
	private DateTime nextCreationTime;
	private TaskInfo curTask = null;
	private WorkingTask curWorkingTask = null;
	private int nSelectedCharID;
	public MainManager mainManager;
	/// <summary>
	/// Buttons instantiated by OnTaskMenu, kept so the next rebuild can destroy them first.
	/// </summary>
	private List<GameObject> TaskButtons = new List<GameObject>();
	
	private GameObject TaskPrefab = null;
	private GameObject WorkingTaskPrefab = null;
	
	/// <summary>
	/// Starts true so the first OnTaskMenu builds the buttons; every change to the task lists sets
	/// it again.
	/// </summary>
	private bool bTaskStatusChanged = true;
	// Use this for initialization
	void Start ()
	{
		// The panels are made fully opaque here; whether they show is then decided only by
		// SetActive.
		SelectPanel.GetComponent<UIPanel>().alpha = 1.0f;
		PopupPanel.GetComponent<UIPanel>().alpha = 1.0f;
		NotePanel.GetComponent<UIPanel>().alpha = 1.0f;
		
		//load base prefab files
		TaskPrefab = (GameObject)Resources.Load("Prefab/UI/AbleTaskObj", typeof(GameObject));
		// Resources.Load returns null when an asset is missing, and OnTaskMenu then creates no
		// buttons of that kind.
		WorkingTaskPrefab = (GameObject)Resources.Load("Prefab/UI/WorkingTaskObj", typeof(GameObject));
		Init();
	}
	
	void OnDestroy()
	{
		// Saves the profile as this object is destroyed, so task changes made in the scene
		// persist.
		Defines.MyProfile.Save();
		GlobalPopup = null;
		messageText = null;
		SupplyText = null;
		ExpText = null;
		TaskPos = null;
		WorkingTaskPos = null;
		SelectPanel = null;
		PopupPanel = null;
		NotePanel = null;
		NoteObj = null;
		ElderObj = null;
		taskName = null;
		taskContent = null;
		taskTime = null;
		taskReward = null;
		curTask = null;
		curWorkingTask = null;
		mainManager = null;
		charButton = null;
		if(TaskPrefab != null)
		{
			TaskPrefab = null;
		}
		
		if(WorkingTaskPrefab != null)
		{
			WorkingTaskPrefab = null;
		}
		
		TaskButtons.Clear();
		Resources.UnloadUnusedAssets();
	}
	
	public void Init()
	{	
		if(Defines.MyProfile.user.taskCreationTime == null)
		{
			CreateTask(nMaxTask);
			nextCreationTime = DateTime.Now.Add (new TimeSpan(0, fCreationDuration, 0));
		}
		else
		{
			// Restores the schedule from the saved profile; a missing value means a fresh profile,
			// which gets a full board at once. The saved time is the last batch's, so the next is one
			// interval later.
			nextCreationTime = DateTime.Parse(Defines.MyProfile.user.taskCreationTime).Add(new TimeSpan(0, fCreationDuration, 0));
		}
	}
	
	void Update()
	{
		// CheckCreateTask returns 0 until the due time passes, and CreateTask returns at once on a
		// zero count.
		CreateTask(CheckCreateTask());
		ProcessAssignedTask();
	}
	
	string getNames(TASK task)
	{
		// The int overload excludes 6, so one of the first five names is returned; the task
		// argument does not affect the choice.
		int iRandom = UnityEngine.Random.Range (1,  6);
		switch(iRandom)
		{
			case 1 :  //town elder orfi
				return "town elder orfi";
			case 2 :  //Mrs.hoho
				return "Mrs.hoho";
			case 3 : //dorin
				return "dorin";
			case 4 : //daisy
				return "daisy";
			case 5 : //old waldo
				return "old waldo";
			case 6 : //fool lorin
				return "fool lorin";
		}
		return null;
	}
	
	string getPlace(TASK task)
	{
		// Returns the tail of a task title. With getTaskString, HouseCleaning can give "House
		// cleaning at " + "daisy" + "'s" = "House cleaning at daisy's". Values with no case return
		// null, which string concatenation treats as empty.
		switch(task)
		{
			case TASK.HouseCleaning :
				return getNames(task) + "'s";
		
			case TASK.ChoppingWood :
				return getNames(task);
			
			case TASK.BabySitting :
				return "dorin";
			
			case TASK.LunchDelivery :
				return getNames(task);
			
			case TASK.CookingForLunch :
				return getNames(task);
			
			case TASK.SowingSeeds :
				return getNames(task) + "'s farm";
			
			case TASK.CollectingBerries :
				return getNames(task);
			
			case TASK.MakingPotion :
				return "daisy's shop";
			
			case TASK.CollectingHerbs :
				return "daisy";
			
			case TASK.EscortMerchant :
				return "next town";
		}
		return null;
	}
	
	/// <summary>
	/// Returns the title prefix, ending in a space so getPlace's text can be appended directly.
	/// </summary>
	string getTaskString(TASK task)
	{
		switch(task)
		{
			case TASK.HouseCleaning :
				return "House cleaning at ";
		
			case TASK.ChoppingWood :
				return "Chopping wood for ";
			
			case TASK.BabySitting :
				return "Baby sitting for ";
			
			case TASK.LunchDelivery :
				return "Lunch delivery for ";
			
			case TASK.CookingForLunch :
				return "Cooking for ";
			
			case TASK.SowingSeeds :
				return "Sowing seeds at ";
			
			case TASK.CollectingBerries :
				return "Collecting berries for ";
			
			case TASK.MakingPotion :
				return "Making potion at ";
			
			case TASK.CollectingHerbs :
				return "Collecting herbs for ";
			
			case TASK.EscortMerchant :
				return "Escort a merchant to ";
			
			case TASK.SellingSupplies :
				return "Baby sitting for ";
			
		}
		return null;
	}
	
	void CreateTask(int nCount)
	{
		// A zero count does nothing and leaves the saved creation time and nextCreationTime
		// unchanged.
		if(nCount == 0)
			return;
		
		if(Defines.MyProfile.user == null)
			return;
			
		bTaskStatusChanged = true;
		
		// Makes room before adding. With nMaxTask 3, two tasks on the board and nCount 3,
		// redundancy is 2, so the two front (oldest) entries are removed and the list ends at 3.
		int redundancy = nCount + Defines.MyProfile.user.availableTask.Count - nMaxTask;
		if(redundancy <= 0)
		{
			redundancy = 0;
		}
		else
		{
			Defines.MyProfile.user.availableTask.RemoveRange(0, redundancy);
		}
		for(int i=0; i<nCount; i++)
		{
			TaskInfo info = new TaskInfo();
			// Random.Range with ints excludes the upper bound, so this picks types 1 to 5 and the
			// Sales case is never drawn.
			info.taskType = (TASK_TYPE)UnityEngine.Random.Range(1,6);
			// Every value below scales with the first character's level: level 4 gives reward 25,
			// exp 30 and an estimated time of 4, which AssignTask reads as minutes.
			info.nLv = Defines.MyProfile.user.charData[0].nLv;  //user level
			
			switch(info.taskType)
			{
			case TASK_TYPE.Housework :
				// Int ranges exclude the top value: this yields TASK 0 or 1, and each single-width
				// range below yields only its lower bound.
				TASK t1 = (TASK)UnityEngine.Random.Range(0,2);
				info.nReward = info.nLv * 5 + 5;
				info.nExp = info.nLv * 5 + 10;
				info.nEstTime = info.nLv * 1;
				info.taskName = getTaskString(t1) + getPlace(t1);
				break;
			case TASK_TYPE.Cook :
				TASK t2 = (TASK)UnityEngine.Random.Range(3,4);
				info.nReward = info.nLv * 5 + 5;
				info.nExp = info.nLv * 5 + 10;
				info.nEstTime = info.nLv * 1;
				info.taskName = getTaskString(t2) + getPlace(t2);
				break;
			case TASK_TYPE.Cultivation :
				TASK t3 = (TASK)UnityEngine.Random.Range(5,6);
				info.nReward = info.nLv * 5 + 5;
				info.nExp = info.nLv * 5 + 10;
				info.nEstTime = info.nLv * 1;
				info.taskName = getTaskString(t3) + getPlace(t3);
				break;
			case TASK_TYPE.Alchemy :
				TASK t4 = (TASK)UnityEngine.Random.Range(7,8);
				info.nReward = info.nLv * 5 + 5;
				info.nExp = info.nLv * 5 + 10;
				info.nEstTime = info.nLv * 1;
				info.taskName = getTaskString(t4) + getPlace(t4);
				break;
			case TASK_TYPE.Protection :
				TASK t5 = TASK.EscortMerchant;
				info.nReward = info.nLv * 5 + 5;
				info.nExp = info.nLv * 5 + 10;
				info.nEstTime = info.nLv * 1;
				info.taskName = getTaskString(t5) + getPlace(t5);
				break;
			case TASK_TYPE.Sales :
				info.nReward = info.nLv * 5 + 5;
				info.nExp = info.nLv * 5 + 10;
				info.nEstTime = info.nLv * 1;
				info.taskName = "Selling supplies";
				break;
			}
			
			// New tasks go on the end, so the front of the list holds the oldest, which is what
			// the redundancy step removes first.
			Defines.MyProfile.user.availableTask.Add (info);
		}
		
		// Stored as text so Init can rebuild the schedule with DateTime.Parse on the next run;
		// both calls use the current culture's format.
		Defines.MyProfile.user.taskCreationTime = DateTime.Now.ToString();
		// Counting restarts from now, so intervals missed beyond the nMaxTask cap are dropped
		// rather than carried over.
		nextCreationTime = DateTime.Now + new TimeSpan(0, fCreationDuration, 0);
		Defines.MyProfile.Save();
	}
	
	public bool AssignTask(TaskInfo info, int nCharID)
	{
		// nCharID is used directly as a charData index.
		CharInfo worker = Defines.MyProfile.user.charData[nCharID];
		// Returns false without changing anything when the assigned list is full or the worker is
		// not waiting.
		if(Defines.MyProfile.user.assignedTask.Count >= nMaxAssignableTask || worker.status != CHAR_STATUS.STAT_WAITING)
			return false;
		WorkingTask task = new WorkingTask();
		task.Init();
		task.task = info;
		task.workerID = nCharID;
		// Completion time is now plus nEstTime minutes, stored as a string; nEstTime 4 at 10:00
		// gives 10:04.
		task.strCompleteDate = DateTime.Now.AddMinutes(info.nEstTime).ToString();
		Defines.MyProfile.user.assignedTask.Add(task);
		// The task moves from the available list to the assigned list and the worker goes on duty
		// before a single Save.
		Defines.MyProfile.user.availableTask.Remove(info);
		worker.status = CHAR_STATUS.STAT_ON_DUTY;
		bTaskStatusChanged = true;
		Defines.MyProfile.Save();
		return true;
	}
	
	
	void ProcessAssignedTask()
	{
	}
	
	
	/// <summary>
	/// Requires curWorkingTask, which only SetupWorkingNote sets; the reward is paid before the
	/// task leaves the assigned list and the note closes.
	/// </summary>
	public void OnGetReward()
	{
		ProcessTaskResult(curWorkingTask);
		Defines.MyProfile.user.assignedTask.Remove(curWorkingTask);
		curWorkingTask = null;
		OnCloseTaskInfo();
	}
	
	/// <summary>
	/// Frees the worker by setting it back to STAT_WAITING before the reward is added and the profile
	/// saved.
	/// </summary>
	void ProcessTaskResult(WorkingTask completed)
	{
		// Finds the worker by comparing each character's nID with workerID and stops at the first
		// match.
		foreach (CharInfo each in Defines.MyProfile.user.charData)
		{
			if(completed.workerID == each.nID)
			{
				each.status = CHAR_STATUS.STAT_WAITING;
				break;
			}
		}
		bTaskStatusChanged = true;
		Debug.Log("supplies added:"+completed.task.nReward.ToString());
		// The reward goes into nSupplies before the save, and RefreshResource then updates the
		// main screen's label.
		Defines.MyProfile.user.nSupplies += completed.task.nReward;
		Defines.MyProfile.Save();
		mainManager.RefreshResource();
	}
	
	/// <summary>
	/// Counts the batch intervals that have elapsed since nextCreationTime, stopping at nMaxTask,
	/// without changing nextCreationTime. With a duration of 5, due at 10:00 and now 10:07, the
	/// checks at 10:00 and 10:05 pass and the one at 10:10 fails, giving 2; at 10:12 the count
	/// reaches 3 and stops.
	/// </summary>
	int CheckCreateTask()
	{
		int nResult = 0;
		
		DateTime checkTime = nextCreationTime;
		while(DateTime.Compare(DateTime.Now, checkTime) >= 0)
		{
			checkTime = checkTime.Add (new TimeSpan(0, fCreationDuration, 0));
			nResult++;
			if(nResult >= nMaxTask)
				break;
		}
		return nResult;
	}
	
	void OnCloseResult()
	{
		GlobalPopup.SetActive (false);
	}
	
	public void OnTaskMenu()
	{
		NotePanel.SetActive(false);
		SelectPanel.SetActive(false);
		PopupPanel.SetActive(false);
		
						
		
		// Old buttons are destroyed, then one is created per available task at TaskPos[i] and per
		// assigned task at WorkingTaskPos[i], so the slot arrays need at least nMaxTask and
		// nMaxAssignableTask entries.
		if(bTaskStatusChanged == true)
		{
			// Slots are reactivated because OnTaskInfo hides them while a note is open.
			foreach( GameObject each in TaskPos)
			{
				each.SetActive(true);
			}
			foreach( GameObject each in WorkingTaskPos)
			{
				each.SetActive(true);
			}
			foreach(GameObject each in TaskButtons)
			{
				Destroy(each);
			}
			
			TaskButtons.Clear();
			
			for(int i=0; i<Defines.MyProfile.user.availableTask.Count; i++)
			{
				if(TaskPrefab != null)
				{
					GameObject taskObj = NGUITools.AddChild(TaskPos[i], TaskPrefab);
					// Routes the button's NGUI click message to this component.
					taskObj.GetComponent<UIButtonMessage>().target = gameObject;
					
					taskObj.GetComponent<TaskObj>().SetTask(Defines.MyProfile.user.availableTask[i]);
					TaskButtons.Add(taskObj);
				}
			}
	
			for(int i=0; i<Defines.MyProfile.user.assignedTask.Count; i++)
			{
				if(WorkingTaskPrefab != null)
				{
					GameObject taskObj = NGUITools.AddChild(WorkingTaskPos[i], WorkingTaskPrefab);
					taskObj.GetComponent<UIButtonMessage>().target = gameObject;
					taskObj.GetComponent<TaskObj>().SetTask(Defines.MyProfile.user.assignedTask[i]);
					TaskButtons.Add(taskObj);
				}
			}
			
			// Starts at 1 because charData[0] supplies the task level and has no button;
			// charButton[i-1] belongs to charData[i].
			for(int i=1; i<Defines.MyProfile.user.charData.Count; ++i)
			{
				if(Defines.MyProfile.user.charData[i].status != CHAR_STATUS.STAT_WAITING)
				{
					charButton[i-1].GetComponent<UIButton>().isEnabled = false;
				}
				else
				{
					// A worker back from a task can be sent again.
					charButton[i-1].GetComponent<UIButton>().isEnabled = true;
				}
			}
		}
	}
	
	public bool OnCloseTaskInfo()
	{
		// With no note open there is nothing to close, so the flag is set for the next OnTaskMenu
		// and false is returned.
		if(NotePanel.activeInHierarchy == false)
			{
				bTaskStatusChanged = true;
				return false;
			}
		foreach( GameObject each in TaskPos)
			{
				each.SetActive(true);
			}
			foreach( GameObject each in WorkingTaskPos)
			{
				each.SetActive(true);
			}
		OnTaskMenu();
		
		SelectPanel.SetActive(false);
		NotePanel.SetActive(false);
		
		// Clearing the selections means OnConfirmTask or OnGetReward needs a note opened again
		// first.
		curTask = null;
		curWorkingTask = null;
		return true;
	}
	
	/// <summary>
	/// Called with the clicked task button. It hides every slot, then opens the note: an available
	/// task also shows the select panel for assigning, while an assigned task shows only the note,
	/// plus ElderObj once its TaskObj reports it complete.
	/// </summary>
	void OnTaskInfo(GameObject sender)
	{
		foreach( GameObject each in TaskPos)
			{
				each.SetActive(false);
			}
			foreach( GameObject each in WorkingTaskPos)
			{
				each.SetActive(false);
			}
		if(sender.GetComponent<TaskObj>().taskInfo != null)
		{
			SetupNote(sender.GetComponent<TaskObj>().taskInfo);
			SelectPanel.SetActive(true);
			NotePanel.SetActive(true);
			ElderObj.SetActive(false);
		}
		else if(sender.GetComponent<TaskObj>().workingTask != null)
		{
			Debug.Log ("enter");
			SetupWorkingNote(sender.GetComponent<TaskObj>().workingTask);
			SelectPanel.SetActive(false);
			NotePanel.SetActive(true);
			if(sender.GetComponent<TaskObj>().bComplete == true)
			{
				ElderObj.SetActive(true);
			}
			else
			{
				ElderObj.SetActive(false);
			}
		}
	}
	
	void OnAssignChar1()
	{
		// A charData index matching charButton[0]; OnConfirmTask passes it to AssignTask.
		nSelectedCharID = 1;
		PopupPanel.GetComponent<UIPanel>().alpha = 1.0f;
		PopupPanel.SetActive(true);
	}
	
	void OnAssignChar2()
	{
		nSelectedCharID = 2;
		PopupPanel.GetComponent<UIPanel>().alpha = 1.0f;
		PopupPanel.SetActive(true);
	}
	
	void OnConfirmTask()
	{
		PopupPanel.SetActive (false);
		// The note closes whether or not AssignTask succeeds.
		AssignTask(curTask, nSelectedCharID);
		OnCloseTaskInfo();
	}
	void OnCancelTask()
	{
		PopupPanel.SetActive (false);
	}
	
	void SetupNote(TaskInfo task)
	{
		// Only a task still in the available list becomes curTask; otherwise curTask keeps its
		// previous value and an error is logged.
		if(Defines.MyProfile.user.availableTask.Contains(task) == true)
		{
			curTask = task;
			NoteObj.GetComponent<TaskObj>().SetTaskDetail(task);
		}
		else
		{
			Debug.LogError ("Not exist task!");
		}
	}
	
	void SetupWorkingNote(WorkingTask task)
	{
		if(Defines.MyProfile.user.assignedTask.Contains(task) == true)
		{
			curWorkingTask = task;
			NoteObj.GetComponent<TaskObj>().SetTaskDetail(task);
		}
		else
		{
			Debug.LogError ("Not exist task!");
		}
	}
}
