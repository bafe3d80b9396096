/*
 * Holds one push subscription's requester PID, its job and its fixed ID prefix.
 */
namespace Product.Data;

using Privotec.Core.Protocols;

internal class SubscribeParameter
{
    public int SrcPID { get; set; }
    public DataPushJob PushJob { get; set; }
    public byte[] PushIdBytes { get; set; }
}
