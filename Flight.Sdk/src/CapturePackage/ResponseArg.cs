/*
 * Pairs an integer ID with a dynamically typed result value.
 */
namespace Flight.Sdk.CapturePackage
{
    public class ResponseArg
    {
        public int ID { set; get; }
        public dynamic Result { set; get; }
    }
}
