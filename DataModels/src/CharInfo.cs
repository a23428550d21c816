/*
 * Stores one character's saved progress (level, experience, status, skins, trainings, obtained
 * perk IDs) and works out its experience curve. AddExp spends gained experience one level at a
 * time. Each level's cost comes from GetNextExp, which applies GetLevelFomula to the current nLv.
 */
using System;
using System.Collections.Generic;

namespace DataModels
{
    [ProtoBuf.ProtoContract]
    public enum CHAR_STATUS
    {
        STAT_UNKNOWN,
        STAT_WAITING,
        STAT_ON_TRAINING,
        STAT_ON_DUTY
    }

    [ProtoBuf.ProtoContract]
    public class CharInfo
    {
        [ProtoBuf.ProtoMemberAttribute(1)]
        public int                  nID;
        [ProtoBuf.ProtoMemberAttribute(2)]
        public int                  nLv = 1;
        [ProtoBuf.ProtoMemberAttribute(3)]
        public int                  nExp;
        [ProtoBuf.ProtoMemberAttribute(4)]
        public CHAR_STATUS          status;
        [ProtoBuf.ProtoMemberAttribute(5)]
        public string               endDate;
        [ProtoBuf.ProtoMemberAttribute(6)]
        public bool                 isSkin1;
        [ProtoBuf.ProtoMemberAttribute(7)]
        public bool                 isSkin2;
        [ProtoBuf.ProtoMemberAttribute(8)]
        public int                  nAvailableTraining;
        [ProtoBuf.ProtoMemberAttribute(9)]
        public List<int>            obtainPerkList = new List<int>();

        public float GetLevelFomula(int nLv)
        {
            return nLv * 50.0f / 49.0f;
        }

        /// <summary>
        /// Reads the nLv field plus one, so the result is always the cost of the current level. At
        /// nLv 1, (2.04^1.4 + 30) * 12 truncates to 392; at nLv 2 it is 417.
        /// </summary>
        public int GetNextExp(int lv)
        {
            return (int)((Math.Pow(GetLevelFomula(nLv + 1), 1.4f) + 30) * 12);
        }

        public int AddExp(int nAddExp)
        {
            int nRet = 0;

            int nNextExp = GetNextExp(nLv);

            nExp += nAddExp;

            // From level 1 with 900 exp, 392 and then 417 are spent, leaving level 3 with 91 and a
            // return of 2. A negative total never enters the loop.
            while(nNextExp <= nExp)
            {
                nLv++;
                nExp -= nNextExp;
                nNextExp = GetNextExp(nLv);
                nRet++;
            }

            return nRet;
        }

        /// <summary>
        /// Gives the fraction of the way to the next level; for example, 91 / 445 is about 0.20 at
        /// level 3.
        /// </summary>
        public float GetExpRate()
        {
            float fNextExp = GetNextExp(nLv);

            return nExp / fNextExp;
        }
    }
}
