// Part of the XOne stand-in (the XOne trading API wrapper, namespace XOneWrap): order submit status.
namespace XOneWrap
{
    public enum EnumOrderSubmitStatusType
    {
        InsertSubmitted = '0', CancelSubmitted = '1', ModifySubmitted = '2', Accepted = '3', InsertRejected = '4', CancelRejected = '5', ModifyRejected = '6',
    }
}
