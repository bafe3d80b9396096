using ProtoBuf;
using System;

namespace Privotec.Interface.Rpc
{
    /// <summary>
    /// 配置变更事件参数（Pipeline RPC 使用的Detail DTO 类型）
    /// </summary>
    [ProtoContract]
    public class ConfigChangedEventArgs : EventArgs
    {
        /// <summary>
        /// 配置类型标识（如：ConditionIndicatorConfig、ColorConfig等）
        /// </summary>
        [ProtoMember(1)]
        public string ConfigType { get; set; }

        /// <summary>
        /// 发生变更的属性路径（如："Duration"、"Colors[Red]"等）
        /// </summary>
        [ProtoMember(2)]
        public string PropertyPath { get; set; }

        /// <summary>
        /// 新值的JSON序列化内容（用于复杂类型传输）
        /// </summary>
        [ProtoMember(3)]
        public string NewValueJson { get; set; }
    }
}
