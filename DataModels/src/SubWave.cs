/*
 * Holds one spawn group within a Wave: when it starts, how often it spawns, which mob at which
 * level, how many at most, and which path it takes.
 */
namespace DataModels
{
    [ProtoBuf.ProtoContractAttribute]
    public class SubWave
    {
        [ProtoBuf.ProtoMemberAttribute(1)]
        public float m_fStartTime       = 0.0f;
        [ProtoBuf.ProtoMemberAttribute(2)]
        public float m_fSpawnInterval   = 0.0f;
        [ProtoBuf.ProtoMemberAttribute(3)]
        public int m_nMobID             = 0;
        [ProtoBuf.ProtoMemberAttribute(4)]
        public int m_nMobLv             = 0;
        /// <summary>
        /// Wave.GetMaxMob adds this field across a wave's subwaves to get the wave's total mob
        /// count.
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(5)]
        public int m_nMaxMobCount       = 0;
        [ProtoBuf.ProtoMemberAttribute(6)]
        public int m_nPathID            = 0;
        [ProtoBuf.ProtoMemberAttribute(7)]
        public int m_nAltPathID         = 0;    // for the future that needs dynamic change path
        [ProtoBuf.ProtoMemberAttribute(8)]
        public float m_fCunningRate     = 0;    // normal = 0.0f
        /// <summary>
        /// Although the comment marks it temporary, it carries a protobuf tag and is written out
        /// with the other fields.
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(9)]
        public int m_nCurMobCount       = 0;    // for tmp
        [ProtoBuf.ProtoMemberAttribute(10)]
        public float m_fTotalTime       = 0.0f;
    };
}
