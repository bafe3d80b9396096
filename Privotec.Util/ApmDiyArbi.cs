namespace Privotec.Util
{
    /// <summary>
    /// 自定义套利 APM: counts of strategy steps and their failures, with the strategy as JSON.
    /// </summary>
    public static class ApmDiyArbi
    {
        public static void AddCount(DiyArbiBusinessType type, string contractName, string strategyJson)
        {
            Logs.LogManager.GetLogger("APM").Information("DiyArbi {Type} {Contract} {Strategy}", type, contractName, strategyJson);
        }

        public static void AddError(DiyArbiBusinessType type, string contractName, string strategyJson, string errorMsg, string source = "")
        {
            Logs.LogManager.GetLogger("APM").Error("DiyArbiError {Type} {Contract} {Strategy} {ErrorMsg} {Source}", type, contractName, strategyJson, errorMsg, source);
        }
    }
}
