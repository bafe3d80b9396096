/*
 * Data carriers for custom warnings. WarnDataDto describes a warning's condition, target security,
 * notification modes, status and frequency. ResultDataDto wraps one WarnDataDto together with the
 * display fields of a triggered result. AddWarnResultDto pairs a warning with a cloud warning id
 * and, having no ProtoContract attribute, is not a protobuf contract like the other two.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;

namespace Privotec.Interface.Rpc
{
    public class AddWarnResultDto
    {
        /// <summary>
        /// CloudWarnId is a separate property; this class does not copy it into WarnData.WarnId.
        /// </summary>
        public WarnDataDto WarnData { get; set; }
        public string CloudWarnId { get; set; }
    }

    /// <summary>
    /// 自定义结果
    /// </summary>
    [ProtoContract]
    public class ResultDataDto
    {
        [ProtoMember(1)]
        public WarnDataDto warndata { get; set; }
        [ProtoMember(2)]
        public bool UnReaded { get; set; }
        [ProtoMember(3)]
        public ImageType BellType { get; set; }
        [ProtoMember(4)]
        public string ReusltName { get; set; }
        [ProtoMember(5)]
        public string comment { get; set; }
        [ProtoMember(6)]
        public string ResultValue { get; set; }
        [ProtoMember(7)]
        public string ResultType { get; set; }
        /// <summary>
        /// Time holds the result moment as a DateTime while StrTime is a separate text field;
        /// neither is derived from the other here.
        /// </summary>
        [ProtoMember(8)]
        public DateTime Time { get; set; }
        [ProtoMember(9)]
        public string StrTime { get; set; }
        [ProtoMember(10)]
        public string StockName { get; set; }
        [ProtoMember(11)]
        public string Stockmarket { get; set; }
        [ProtoMember(12)]
        public string StockCode { get; set; }
        [ProtoMember(13)]
        public string Id { get; set; }
    }

    /// <summary>
    /// 自定义预警
    /// </summary>
    [ProtoContract]
    public class WarnDataDto
    {
        [ProtoMember(1)]
        public WarnCondType warn_type { get; set; }
        /// <summary>
        /// 原预警条件值，后续使用此字段会用String类型
        /// 主要使用于pipeline里面的第一个选股
        /// </summary>
        [ProtoMember(2)]
        public string value { get; set; }
        [ProtoMember(3)]
        public SecurityDto Security { get; set; }
        /// <summary>
        /// Starts as null; nothing in this class creates the dictionary, so a reader must check it
        /// before a lookup.
        /// </summary>
        [ProtoMember(4)]
        public Dictionary<WarnMode, bool> WarnModedic { get; set; }
        [ProtoMember(5)]
        public WarnStatus WarnStatus { get; set; }
        [ProtoMember(6)]
        public string AppName { get; set; }
        [ProtoMember(7)]
        public string BuildTime { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [ProtoMember(8)]
        public string comment { get; set; }
        [ProtoMember(9)]
        public string mode { get; set; }
        //预警自定义命名
        [ProtoMember(10)]
        public string CodeName { get; set; }
        [ProtoMember(11)]
        public string templates { get; set; }
        [ProtoMember(12)]
        public string UserId { get; set; }
        [ProtoMember(13)]
        public DateTime Time { get; set; }
        /// <summary>
        /// A string field separate from the warn_type enum at tag 1; the class keeps no link
        /// between the two.
        /// </summary>
        [ProtoMember(14)]
        public string type { get; set; }
        [ProtoMember(15)]
        public string AlertVoice { get; set; }
        /// <summary>
        /// 记录一下预警设置时的价格
        /// </summary>
        [ProtoMember(16)]
        public double LastPrice { get; set; }
        [ProtoMember(17)]
        public string WarnId { get; set; }
        /// <summary>
        /// 预警频率 1、每次 2、每日
        /// </summary>
        [ProtoMember(18)]
        public WarnFrequency Frequency { get; set; }
    }
}
