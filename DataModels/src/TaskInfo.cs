/*
 * Defines the jobs that can be handed out: task names, task categories, and a TaskInfo with level,
 * estimated time, experience and reward. WorkingTask pairs a task with its assigned worker and a
 * completion date string; UserData keeps offered tasks in availableTask and running ones in
 * assignedTask.
 */
namespace DataModels
{
    [ProtoBuf.ProtoContract]
    public enum TASK
    {
        HouseCleaning,
        ChoppingWood,
        BabySitting,
        LunchDelivery,
        CookingForLunch,
        SowingSeeds,
        CollectingBerries,
        MakingPotion,
        CollectingHerbs,
        EscortMerchant,
        SellingSupplies,
    }

    [ProtoBuf.ProtoContract]
    public enum TASK_TYPE
    {
        Laze,
        Housework,
        Cook,
        Cultivation, // gather and process
        Alchemy, // Crafting
        Protection,
        Sales
    }

    [ProtoBuf.ProtoContract]
    public class TaskInfo
    {
        [ProtoBuf.ProtoMemberAttribute(1)]
        public TASK_TYPE            taskType;
        [ProtoBuf.ProtoMemberAttribute(2)]
        public string               taskName;
        [ProtoBuf.ProtoMemberAttribute(3)]
        public int                  nLv;
        [ProtoBuf.ProtoMemberAttribute(4)]
        public int                  nEstTime;
        [ProtoBuf.ProtoMemberAttribute(5)]
        public int                  nExp;
        [ProtoBuf.ProtoMemberAttribute(6)]
        public int                  nReward;
    }


    [ProtoBuf.ProtoContract]
    public class WorkingTask
    {
        [ProtoBuf.ProtoMemberAttribute(1)]
        public TaskInfo task;
        [ProtoBuf.ProtoMemberAttribute(2)]
        public int workerID;
        [ProtoBuf.ProtoMemberAttribute(3)]
        public string strCompleteDate;

        /// <summary>
        /// task has no initializer, so it stays null until Init runs or deserialization sets it.
        /// Calling Init replaces any task already held with an empty one.
        /// </summary>
        public void Init()
        {
            task = new DataModels.TaskInfo();
        }
    }
}
