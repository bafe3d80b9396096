/*
 * Message and argument types passed between components. Most are protobuf-net contracts, and their
 * ProtoMember numbers are the wire tags, so renumbering or reusing a tag breaks data exchanged
 * with code built on the old numbers. AlertEventArgs and CloudTriggerArg are plain classes outside
 * that contract. AlertEventArgsDto carries the same two values as AlertEventArgs in serializable
 * form, with SecurityDto in place of Security. CloudTriggerArg is the only class with a method
 * beyond constructors and properties: it turns an operation string into a WarnStatus.
 */
using System;
using System.ComponentModel;
using Flight.Base;
using Privotec.Core;
using ProtoBuf;
using Privotec.Interface.Rpc;

namespace Privotec.Interface
{
    [ProtoContract]
    public class MainCodeChangedArg
    {
        [ProtoMember(1)]
        public string Symbol { get; set; }

        [ProtoMember(2)]
        public PositionInfo newPositionInfo { get; set; }

        /// <summary>
        /// With DefaultValue(true), protobuf-net skips writing the field when it is true, and the
        /// initializer restores true when the field is absent on read, so both values round-trip.
        /// Without the attribute, protobuf-net would treat false as the skipped default, and the
        /// initializer would then turn a sent false into true.
        /// </summary>
        [ProtoMember(3)]
        [DefaultValue(true)]
        public bool IsNeedSendParent { get; set; }= true;

        [ProtoMember(4)]
        public bool IsQryPosSet { get; set; }

        [ProtoMember(5)]
        public bool ForceSkip { get; set; }
    }

    [ProtoContract]
    public class ReplotIndicatorArg
    {
        [ProtoMember(1)]
        public bool IsNeedReload { get; set; }

        [ProtoMember(2)]
        public string PackId { get; set; }

        [ProtoMember(3)]
        public double ParamMax { get; set; }
    }

    [ProtoContract]
    public class PeriodDto
    {
        [ProtoMember(1)]
        public int Id { get; set; }

        [ProtoMember(2)]
        public string Name { get; set; }
    }

    [ProtoContract]
    public class AlertEventArgsDto
    {
        [ProtoMember(1)]
        public SecurityDto security { get; set; }

        [ProtoMember(2)]
        public ImageType type { get; set; }
    }

    public class AlertEventArgs : EventArgs
    {
        /// <summary>
        /// Readonly fields, set once by the constructor, so handlers cannot swap the alerted
        /// security or image type.
        /// </summary>
        public readonly Security security;

        public readonly ImageType type;

        public AlertEventArgs(Security sec, ImageType type)
        {
            this.security = sec;
            this.type = type;
        }
    }

    public class CloudTriggerArg
    {
        /// <summary>
        /// The string properties start empty rather than null, and TriggerType starts as BASIC.
        /// </summary>
        public string Title { get; set; } = string.Empty;
        public string Message { get; set; } = string.Empty;
        public string MarketId { get; set; } = string.Empty;
        public string Code { get; set; } = string.Empty;
        public string WarnId { get; set; } = string.Empty;
        public CloudTriggerType TriggerType { get; set; } = CloudTriggerType.BASIC;
        public DateTime TriggerTime { get; set; }
        public WarnStatus Status { get; set; }
        /// <summary>
        /// Matching is case-sensitive: "ON" opens, "OFF" closes and "DELETE" marks deleted. Any
        /// other value, null included, leaves Status as it was.
        /// </summary>
        public void SetStatus(string operation)
        {
            switch (operation)
            {
                case "ON":
                    this.Status = WarnStatus.Open;
                    break;
                case "OFF":
                    this.Status = WarnStatus.Close;
                    break;
                case "DELETE":
                    this.Status = WarnStatus.Deleted;
                    break;
                default: break;
            }
        }
    }

    [ProtoContract]
    public class OpenWarnWindowArg
    {
        [ProtoMember(1)]
        public WarnTab SelectedTab { get; set; }
        [ProtoMember(2)]
        public CloudWarnType CloudWarnType { get; set; }
        [ProtoMember(3)]
        public bool OpenAddWindow { get; set; }
        [ProtoMember(4)]
        public WarnFromType FromType { get; set; }
        [ProtoMember(5)]
        public WarnPage SelectedPage { get; set; }
    }
}
