namespace Jalsavan.Sdk.DiyArbitrage
{
    /// <summary>
    /// Progress of a calculation together with its status.
    /// </summary>
    public class CalculateResult
    {
        /// <summary>
        /// 状态
        /// </summary>
        public CalculateStatus Status { get; set; }

        /// <summary>
        /// 进度
        /// </summary>
        public double ProgressValue { get; set; }
    }
}
