// Stand-in for hundsun.t2sdk.CT2tag_def (T2 SDK): the packet type constants.
namespace hundsun.t2sdk
{
    public static class CT2tag_def
    {
        public const int REQUEST_PACKET = 0;
        public const int ANSWER_PACKET = 1;
    }
}
