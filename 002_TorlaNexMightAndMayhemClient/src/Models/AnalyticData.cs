namespace TorlaNex.MightAndMayhem.Client.Models
{
    using TorlaNex.MightAndMayhem.Client.Data;
    using ProtoBuf;

    /// <summary>
    /// Describes an analytics type. ID is the data identifier, and Type maps it to a known enum
    /// value.
    /// </summary>
    [ProtoContract]
    public class AnalyticData
    {
        /// <summary>
        /// Gets or sets the identifier of the analytic type
        /// </summary>
        [ProtoMember(1)]
        public int ID { get; set; }

        /// <summary>
        /// Gets or sets the name of the analytic type
        /// </summary>
        [ProtoMember(2)]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the description of the analytic type
        /// </summary>
        [ProtoMember(3)]
        public string Description { get; set; }
        
        /// <summary>
        /// Gets or sets the known type of analytics
        /// </summary>
        [ProtoMember(4)]
        public AnalyticTypes Type { get; set; }
    }
}
