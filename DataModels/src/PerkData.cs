/*
 * Defines the saved shape of perks. Enums name ability kinds, grades, targets and perk step types.
 * PerkEffect bundles one ability with its value, target and duration, and PerkData gives a perk
 * its ID, name, training cost, effect and description. TrainingPerk records a perk being trained,
 * with its trainer and completion time, and UserData keeps these in assignedPerk.
 */
using System;


namespace DataModels
{
    [ProtoBuf.ProtoContractAttribute]
    public enum ABILITY_TYPE
    {
        /// <summary>
        /// Numbers are explicit because protobuf stores enum values by number, so renumbering an
        /// entry would change the meaning of data already saved.
        /// </summary>
        None                = 0,

        ExpUp               = 1,
        GoldUp              = 2,
        ShowStealth         = 3,
        Cooldown            = 4,

        AddCCTime           = 5,
        AddRange            = 6,
        AddExpRange         = 7,

        AddStun             = 8,
        AddSlow             = 9,
        AddMiss             = 10,

        PDmgAdd             = 11,
        PDmgConvrt          = 12,

        MDmgUpAdd           = 13,
        MDmgConvrt          = 14,

        FDmgUpAdd           = 15,
        FDmgConvrt          = 16,

        AddExplosion        = 17,
        TargetBoth          = 18,
        
        AddFireRateAura     = 19,
        AddAtkAura          = 20,

        ChangeToPierce      = 21,
        ChangeToHoming      = 22,
        ChangeToCurved      = 23,
        ChangeBulletSpeed   = 24,

        AddChanceCritical   = 25,
        AddChanceExplosion  = 26,
        AddChanceChgProjType = 27,
        AddChanceStun       = 28,
        AddChanceSlow       = 29,
        AddChanceKill       = 30,

        AddChanceFixedDmg   = 31,

        ChangeFirstTarget   = 32,
        ChangeWeakTarget    = 33,
        ChangeStrongTarget  = 34,
        ChangeRandomTarget  = 35
    }

    [ProtoBuf.ProtoContractAttribute]
    public enum PERK_TYPE
    {
        SingleStep = 0,
        MultiStep,
    }
    [ProtoBuf.ProtoContractAttribute]
    public enum ABILITY_GRADE
    {
        AWFUL      = 0,
        NORMAL      = 1,
        GOOD        = 2,
        AWESOME     = 3,
    }

    [ProtoBuf.ProtoContractAttribute]
    public enum ABILITY_TARGET
    {
        NormalSkill     = 0,
        ActiveSkill     = 1,
        Both            = 2,
        Global          = 3,
    }

    [ProtoBuf.ProtoContractAttribute]
    [System.SerializableAttribute]
    public class PerkEffect
    {
        /// <summary>
        /// The defaults mean a fresh PerkData carries a filled PerkEffect of None with zero value
        /// and duration, rather than null.
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(1)]
        public ABILITY_TYPE         effect        = ABILITY_TYPE.None;
        [ProtoBuf.ProtoMemberAttribute(2)]
        public float                effectValue   = 0.0f;
        [ProtoBuf.ProtoMemberAttribute(3)]
        public ABILITY_TARGET       target;
        [ProtoBuf.ProtoMemberAttribute(4)]
        public float                duration      = 0.0f;
    }

    [System.SerializableAttribute]
    [ProtoBuf.ProtoContractAttribute]
    public class PerkData
    {
        /// <summary>
        /// Member numbers are the wire tags protobuf-net matches fields by, so changing or reusing
        /// one stops earlier serialized data from reading back correctly.
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(1)]
        public int                  nID;
        [ProtoBuf.ProtoMemberAttribute(2)]
        public string               name;
        [ProtoBuf.ProtoMemberAttribute(3)]
        public int                  trainingCost;
        [ProtoBuf.ProtoMemberAttribute(4)]
        public PerkEffect           effect = new PerkEffect();
        [ProtoBuf.ProtoMemberAttribute(5)]
        public string               description;
    }

    [ProtoBuf.ProtoContractAttribute]
    public class TrainingPerk
    {
        [ProtoBuf.ProtoMemberAttribute(1)]
        public int                  nID;
        [ProtoBuf.ProtoMemberAttribute(2)]
        public int                  trainerID;
        /// <summary>
        /// The completion moment is held twice, as a string and as a DateTime under separate tags,
        /// and nothing here keeps the two in step.
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(3)]
        public string               strCompleteDate;
        [ProtoBuf.ProtoMemberAttribute(4)]
        public System.DateTime      time;
    }
}
