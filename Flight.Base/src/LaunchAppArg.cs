/*
 * Protobuf launch argument holding a main flag as field 1 and a window ID string as field 2.
 */
using ProtoBuf;

namespace Flight.Base
{
    /// <summary>
    /// 启动应用参数
    /// </summary>
    /// 
    [ProtoContract]
    public class LaunchAppArg
    {
        [ProtoMember(1)]
        public bool IsMainBu { set; get; }

        [ProtoMember(2)]
        public string WindowId { set; get; }
    }
}
