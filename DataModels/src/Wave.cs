/*
 * Groups subwaves that belong to one wave, together with a waiting time before the wave, a status,
 * and helpers that count over the subwave list.
 */
using System.Collections.Generic;

namespace DataModels
{
    public enum                     WAVE_STATUS
	{
		WAVE_WAITING = 0,
		WAVE_GOING   = 1,
		WAVE_AFTER   = 2,
		WAVE_DONE    = 3
	}
	// wave can have several subwave

    [ProtoBuf.ProtoContract]
    public class Wave
	{
	    [ProtoBuf.ProtoMember(1)]
        public float                m_fPreWatingTime = 0f;
        [ProtoBuf.ProtoMember(2)]
        public WAVE_STATUS          m_status;
	    [ProtoBuf.ProtoMember(3)]
        public List<SubWave>        m_subWave = new List<SubWave>();

        public void Init() 
		{
		}

        public void OnDestroy()
        {
            m_subWave.Clear();
        }

        public int GetMaxSubWave()
		{
            return m_subWave.Count;
		}

        /// <summary>
        /// Appends a SubWave whose fields are all zero.
        /// </summary>
        public void Add()
		{
            SubWave subWave = new SubWave();

            m_subWave.Add(subWave);
		}
		
		/// <summary>
		/// Only subwaves with a mob ID below 1000 are counted. Subwaves with IDs 5 (max 10), 1200
		/// (max 1) and 7 (max 4) give 14.
		/// </summary>
		public int GetMaxMob()
		{
			int result = 0;
			
            foreach (SubWave subWave in m_subWave)
            {
                if (subWave.m_nMobID < 1000)
                {
                    result += subWave.m_nMaxMobCount;
                }
            }
			
			return result;
		}
	};
}
