/*
 * Carries only the chart function name that the cancellation notice concerns.
 */
namespace Flight.Base
{
    /// <summary>
    /// 删除订单后通知
    /// </summary>
    public class CancelStateNotifyHostEvent
    {
        public ChartFunctionName FunctionName { get; set; }
    }
}
