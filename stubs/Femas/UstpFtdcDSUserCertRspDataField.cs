// Stand-in for Femas.UstpFtdcDSUserCertRspDataField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcDSUserCertRspDataField
    {
    }
}
