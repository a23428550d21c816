/*
 * Separates a stage's fixed definition from a player's compact record for that stage. The
 * definition is three quests, the supplies it requires and a list of monster ints; the record is
 * StageInfoS, which UserData keeps in ClearedStage.
 */
namespace DataModels
{
    [ProtoBuf.ProtoContract]
    public enum CLEAR_TYPE
    {
        TYPE_LOCKED,
        TYPE_AVAILABLE,
        TYPE_PERFECT,
    }

    [ProtoBuf.ProtoContract]
    public enum PLAY_MODE
    {
        GAME_MODE,
        DEPLOY_MODE,
        STAND_MODE,
    }

    [ProtoBuf.ProtoContract]
    public class StageInfo
    {
        [ProtoBuf.ProtoMemberAttribute(1)]
        public int                  nID;
        /// <summary>
        /// The quests are created up front, so a new StageInfo holds no null quest slot before its
        /// data is filled in.
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(2)]
        public Quest                quest1 = new Quest();
        [ProtoBuf.ProtoMemberAttribute(3)]
        public Quest                quest2 = new Quest();
        [ProtoBuf.ProtoMemberAttribute(4)]
        public Quest                quest3 = new Quest();
        [ProtoBuf.ProtoMemberAttribute(5)]
        public int                  nRequiredSupplies;
        [ProtoBuf.ProtoMemberAttribute(6)]
        public System.Collections.Generic.List<int> monInfo = new System.Collections.Generic.List<int>();
    }

    [ProtoBuf.ProtoContract]
    public class StageInfoS
    {
        [ProtoBuf.ProtoMemberAttribute(1)]
        public int                  nID;
        /// <summary>
        /// There is one flag per quest, in the same order as quest1 to quest3 of StageInfo.
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(2)]
        public bool                 Quest1Cleared;
        [ProtoBuf.ProtoMemberAttribute(3)]
        public bool                 Quest2Cleared;
        [ProtoBuf.ProtoMemberAttribute(4)]
        public bool                 Quest3Cleared;
    }
}
