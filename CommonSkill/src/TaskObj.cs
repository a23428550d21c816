/*
 * Displays one task entry, either a task on offer or one being worked with a countdown. SetTask
 * and SetTaskDetail fill the list and detail layouts; the WorkingTask versions parse the
 * completion time and set bSet, after which Update refreshes the remaining time each frame. When
 * the current local time reaches CompleteTime, ProcessComplete marks the task done and shows the
 * complete mark and get button, and bComplete then stops further countdown updates.
 */
using UnityEngine;

public class TaskObj : MonoBehaviour {

	public GameObject completeMark;
	public GameObject getButton;
	public UISprite iconSprite;
	public UISprite charSprite;
	public UILabel timeText;
	public UILabel taskText;
	public UILabel contentText;
	public UILabel rewardText;
	System.DateTime CompleteTime;
	/// <summary>
	/// Set once the completion time passes; Update skips ticking while it is true.
	/// </summary>
	public bool bComplete = false;
	/// <summary>
	/// True only while a WorkingTask's CompleteTime is loaded; the TaskInfo detail view clears it
	/// so no countdown runs.
	/// </summary>
	bool bSet = false;

	public DataModels.WorkingTask workingTask;
	public DataModels.TaskInfo taskInfo;


	void Start () {
	
	}



	void OnDestroy()
	{
		completeMark = null;
		getButton = null;
		iconSprite = null;
		charSprite = null;
		timeText = null;
		taskText = null;
		contentText = null;
		rewardText = null;
		workingTask = null;		
		taskInfo = null;		
	}
	
	// Update is called once per frame
	void Update () {
	
		// A card with neither a complete mark nor a get button never counts down here.
		if(completeMark != null || getButton != null)
		{
			if(bComplete == false && bSet)
			{
				if(System.DateTime.Compare(System.DateTime.Now, CompleteTime) >=0)
				{
					//complete!
					ProcessComplete();
				}
				else
				{	
					if(timeText)
					{
						System.TimeSpan remain = CompleteTime - System.DateTime.Now;
						// Shows whole minutes and seconds without padding, so 1 h 5 min 3 s
						// displays as "65:3".
						timeText.text = ((int)remain.TotalMinutes).ToString()+":"+ remain.Seconds.ToString();
					}
				}
			}
		}
	}

	void ProcessComplete()
	{		
		bComplete = true;
		if(completeMark)
		{
			completeMark.SetActive(true);
		}

		if(getButton)
		{
			getButton.SetActive(true);
		}
		timeText.text = string.Empty;
	}

	public void SetTask(DataModels.WorkingTask task)
	{
		switch(task.task.taskType)
		{
		case DataModels.TASK_TYPE.Alchemy:
			iconSprite.spriteName = "alchemy";
			break;
		case DataModels.TASK_TYPE.Cook:
			iconSprite.spriteName = "cook";
			break;
		case DataModels.TASK_TYPE.Cultivation:
			iconSprite.spriteName = "cultivation";
			break;
		case DataModels.TASK_TYPE.Housework:
			iconSprite.spriteName = "house";
			break;
		case DataModels.TASK_TYPE.Protection:
			iconSprite.spriteName = "guard";
			break;
		case DataModels.TASK_TYPE.Sales:
			iconSprite.spriteName = "sell";
			break;		
		default:
			break;
		}
		
		// Only worker IDs 1 and 2 have portraits; others keep the current sprite.
		switch(task.workerID)
		{
		case 1:
			charSprite.spriteName = "friend_001";
			break;
		case 2:
			charSprite.spriteName = "friend_002";
			break;
		default:
			break;
		}
		workingTask = task;
		bSet = true;
		// DateTime.Parse reads the stored date with the current culture and throws on text it
		// cannot parse.
		CompleteTime = System.DateTime.Parse(task.strCompleteDate);
		taskText.text = task.task.taskType.ToString();

		// The immediate check runs only when a complete mark is assigned; otherwise Update handles
		// it on a later frame if a get button exists.
		if(completeMark)
		{
			if(System.DateTime.Compare(System.DateTime.Now, CompleteTime) >=0)
			{
				//complete!
				ProcessComplete();
			}
			else
			{	
				if(timeText)
				{
					System.TimeSpan remain = CompleteTime - System.DateTime.Now;
					// Example: 2 min 7 s remaining shows as 2:7.
					timeText.text = remain.Minutes.ToString()+":"+ remain.Seconds.ToString();
					completeMark.SetActive(false);
				}
			}
		}

	}

	public void SetTask(DataModels.TaskInfo task)
	{
		switch(task.taskType)
		{
		case DataModels.TASK_TYPE.Alchemy:
			iconSprite.spriteName = "alchemy";
			break;
		case DataModels.TASK_TYPE.Cook:
			iconSprite.spriteName = "cook";
			break;
		case DataModels.TASK_TYPE.Cultivation:
			iconSprite.spriteName = "cultivation";
			break;
		case DataModels.TASK_TYPE.Housework:
			iconSprite.spriteName = "house";
			break;
		case DataModels.TASK_TYPE.Protection:
			iconSprite.spriteName = "guard";
			break;
		case DataModels.TASK_TYPE.Sales:
			iconSprite.spriteName = "sell";
			break;		
		default:
			break;
		}
		
		taskInfo = task;
		taskText.text = task.taskType.ToString();
	}


	public void SetTaskDetail(DataModels.TaskInfo task)
	{
		// Clearing bSet stops Update from overwriting the estimate text with a countdown; the
		// worker portrait is hidden by alpha 0.
		bSet = false;
		if(getButton)
		{
			getButton.SetActive(false);
		}

		charSprite.alpha = 0;
		taskText.text = task.taskType.ToString();
		contentText.text = task.taskName;
		timeText.text = "estimated time : " + task.nEstTime.ToString()+ " min";
		rewardText.text = "Rewards : " + task.nReward.ToString()+" supplies";
	}

	public void SetTaskDetail(DataModels.WorkingTask task)
	{
		// Setting bSet lets Update keep ticking while the task is unfinished, replacing this text
		// with the bare countdown format.
		bSet = true;
		charSprite.alpha = 1;
		
		switch(task.workerID)
		{
		case 1:
			charSprite.spriteName = "friend_001";
			break;
		case 2:
			charSprite.spriteName = "friend_002";
			break;
		default:
			break;
		}
		taskText.text = task.task.taskType.ToString();
		contentText.text = task.task.taskName;

		CompleteTime = System.DateTime.Parse(task.strCompleteDate);

		if(System.DateTime.Compare(System.DateTime.Now, CompleteTime) >=0)
		{
			bComplete = true;
			timeText.text = "estimated time : done";
			if(getButton)
			{
				getButton.SetActive(true);
			}
		}
		else
		{	
			bComplete = false;
			System.TimeSpan remain = CompleteTime - System.DateTime.Now;
			timeText.text = "estimated time : " + remain.Minutes.ToString()+":"+ remain.Seconds.ToString();
			
			if(getButton)
			{
				getButton.SetActive(false);
			}
		}
		rewardText.text = "Rewards : " + task.task.nReward.ToString()+" supplies";
	}
}
