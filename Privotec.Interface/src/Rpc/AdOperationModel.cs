using System.Text.Json.Serialization;

namespace Privotec.Interface.Rpc
{
    /// <summary>
    /// One advertisement as the operation server lists it under its position (AdOperationType):
    /// its content, link and picture, the window it may be shown in, its priority, and whether its
    /// showings are limited (fatigueswitch 1, with the limits in fatigue).
    /// </summary>
    public class AdOperationModel
    {
        public int id { get; set; }

        public string content { get; set; }

        public AdOperationLink link { get; set; }

        public AdOperationMaterial material { get; set; }

        public int priority { get; set; }

        /// <summary>Unix seconds.</summary>
        public long starttime { get; set; }

        /// <summary>Unix seconds.</summary>
        public long endtime { get; set; }

        public int fatigueswitch { get; set; }

        public AdOperationFatigue fatigue { get; set; }

        /// <summary>The position it was listed under (set by the reader, not sent).</summary>
        [JsonIgnore]
        public AdOperationType OperationType { get; set; }
    }
}
