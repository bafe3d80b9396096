using System.Text.Json.Serialization;
using Privotec.CompositeControl;

namespace Product.Base
{
    /// <summary>
    /// A chart group's remembered bar command as the group saves it in its page config
    /// ({ name, command, periodId, periodName }).
    /// </summary>
    public class QuotationChartGroupPeriodModel
    {
        [JsonPropertyName("name")]
        public string CommandName { get; set; }

        [JsonPropertyName("command")]
        public QuotationBarCommand CommandInfo { get; set; }

        [JsonPropertyName("periodId")]
        public int CommandPeriod { get; set; }

        [JsonPropertyName("periodName")]
        public string PeriodName { get; set; }
    }
}
