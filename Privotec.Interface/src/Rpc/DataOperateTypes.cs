/*
 * Protobuf enum of data operations; Add, Update and Delete carry Description text, while Default,
 * which is also what default(DataOperateTypes) yields as 0, has none.
 */
using ProtoBuf;
using System.ComponentModel;

namespace Privotec.Interface.Rpc
{
    [ProtoContract]
    public enum DataOperateTypes
    {
        [ProtoEnum(Name = "Default")]
        Default = 0,

        [ProtoEnum(Name = "Add")]
        [Description("新增")]
        Add = 1,

        [ProtoEnum(Name = "Update")]
        [Description("修改")]
        Update = 2,

        [ProtoEnum(Name = "Delete")]
        [Description("删除")]
        Delete = 3,
    }
}
