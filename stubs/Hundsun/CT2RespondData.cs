// Stand-in for hundsun.t2sdk.CT2RespondData (T2 SDK): the answer header handed to
// CT2CallbackInterface.OnReceivedBizEx, which the stand-in connection never raises.
namespace hundsun.t2sdk
{
    public class CT2RespondData
    {
    }
}
