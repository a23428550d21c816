/*
 * Holds one player's whole saved state as a single protobuf message. It covers account name and
 * password, level and experience, money, supplies and essence, characters, per-stage quest
 * progress, offered and running tasks, owned pixies, perks in training and the selected pixie.
 * Every list starts empty, so a new UserData can be appended to without null checks.
 */
namespace DataModels
{
    [ProtoBuf.ProtoContract]
    public class UserData
    {
        /// <summary>
        /// Tags 1 to 16 identify fields on the wire. A new field needs an unused tag, because
        /// reusing one would keep earlier saves from reading back correctly.
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(1)]
        public string               strUserName;
        [ProtoBuf.ProtoMemberAttribute(2)]
        public string               strPswd;

        [ProtoBuf.ProtoMemberAttribute(3)]
        public int                  nLv;
        [ProtoBuf.ProtoMemberAttribute(4)]
        public int                  nExp;

        [ProtoBuf.ProtoMemberAttribute(5)]
        public int                  nMoney;
        [ProtoBuf.ProtoMemberAttribute(6)]
        public int                  nSupplies;
        [ProtoBuf.ProtoMemberAttribute(7)]
        public int                  nEssence;

        [ProtoBuf.ProtoMemberAttribute(8)]
        public System.Collections.Generic.List<CharInfo>      charData = new System.Collections.Generic.List<CharInfo>();
        [ProtoBuf.ProtoMemberAttribute(9)]
        public System.Collections.Generic.List<StageInfoS>    ClearedStage = new System.Collections.Generic.List<StageInfoS>();

        [ProtoBuf.ProtoMemberAttribute(10)]
        public System.Collections.Generic.List<WorkingTask>     assignedTask = new System.Collections.Generic.List<WorkingTask>();
        [ProtoBuf.ProtoMemberAttribute(11)]
        public System.Collections.Generic.List<TaskInfo>        availableTask = new System.Collections.Generic.List<TaskInfo>();
        /// <summary>
        /// Kept as a string, so whatever reads it has to parse it back into a time.
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(12)]
        public string                                           taskCreationTime;

        [ProtoBuf.ProtoMemberAttribute(13)]
        public int                                              nLastPlayedPage;

        [ProtoBuf.ProtoMemberAttribute(14)]
        public System.Collections.Generic.List<int>             havingPixieID = new System.Collections.Generic.List<int>();
        [ProtoBuf.ProtoMemberAttribute(15)]
        public System.Collections.Generic.List<TrainingPerk>    assignedPerk = new System.Collections.Generic.List<TrainingPerk>();
        [ProtoBuf.ProtoMemberAttribute(16)]
        public int                                              SelectedPixieID;
    }
}
