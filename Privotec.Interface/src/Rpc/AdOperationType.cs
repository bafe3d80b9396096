using ProtoBuf;

namespace Privotec.Interface.Rpc
{
    /// <summary>
    /// Each entry names an ad slot; the wire name must match the server's identifier exactly.
    /// </summary>
    [ProtoContract]
    public enum AdOperationType
    {
        [ProtoEnum(Name = "qhtprowenzi")]
        qhtprowenzi = 0,

        [ProtoEnum(Name = "qhtprotuichu")]
        qhtprotuichu = 1,

        [ProtoEnum(Name = "qhtprodenglu")]
        qhtprodenglu = 2,

        [ProtoEnum(Name = "qhtprojiaoyidengluwenzi")]
        qhtprojiaoyidengluwenzi = 3,

        // Names callers use that match no member above.
        TrayList,
        LoginBox,
        InvestClass,
        LoginBoxPicture,

        // Callers' names for the members above.
        Login = qhtprodenglu
    }
}
