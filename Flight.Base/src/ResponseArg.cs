/*
 * Pairs an integer ID with a result of any type.
 */
namespace Flight.Base
{
    public class ResponseArg
    {
        public int ID { get; set; }

        public object Result { get; set; }
    }
}
