/*
 * Describes one stage objective as a quest type with a target count, plus a reward of one resource
 * type and amount. It can render the objective as English text.
 */
namespace DataModels
{
    [ProtoBuf.ProtoContract]
    public enum QUEST_TYPE
    {
        SPECIAL_KILL,
        PERFECT_DEFENCE,
        USE_CHARACTER_UNDER,
        USE_CHARACTER_OVER,
        USE_SKILL_UNDER,
        USE_SKILL_OVER,
        TREASURE_TOUCH_COUNT,
    }

    [ProtoBuf.ProtoContract]
    public enum RESOURCE_TYPE
    {
        MONEY,
        ESSENCE,
        SUPPLIES,
        EXP,
    }

    [ProtoBuf.ProtoContract]
    public class Quest
    {
        [ProtoBuf.ProtoMemberAttribute(1)]
        public QUEST_TYPE type;
        [ProtoBuf.ProtoMemberAttribute(2)]
        public int nValue;

        [ProtoBuf.ProtoMemberAttribute(3)]
        public RESOURCE_TYPE nRewardType;
        [ProtoBuf.ProtoMemberAttribute(4)]
        public int nRewardValue;

        /// <summary>
        /// Builds the text from type and nValue only. For example, SPECIAL_KILL with nValue 5 gives
        /// "Kill 5 special monster". PERFECT_DEFENCE ignores nValue, a type outside the switch
        /// yields an empty string, and the reward fields never appear in the text.
        /// </summary>
        public string GetQeustString()
        {
            switch (type)
            {
                case QUEST_TYPE.PERFECT_DEFENCE:
                    return "Perfect Defence";
                case QUEST_TYPE.SPECIAL_KILL:
                    return "Kill " + nValue + " special monster";
                case QUEST_TYPE.USE_CHARACTER_OVER:
                    return "Use character more than " + nValue;
                case QUEST_TYPE.USE_CHARACTER_UNDER:
                    return "Use character less than " + nValue;
                case QUEST_TYPE.USE_SKILL_OVER:
                    return "Use skill more than " + nValue + " times";
                case QUEST_TYPE.USE_SKILL_UNDER:
                    return "Use skill less than " + nValue + " times";
                case QUEST_TYPE.TREASURE_TOUCH_COUNT:
                    return "Treasure moves under " + nValue +" times";
            }
            return "";
        }
    }
}
