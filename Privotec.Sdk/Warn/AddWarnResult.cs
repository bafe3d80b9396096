namespace Privotec.Sdk.Warn
{
    /// <summary>
    /// One alert WarnManager.AddNewWarnList added, with the id it was stored under.
    /// </summary>
    public class AddWarnResult
    {
        public WarnDataModel WarnData { get; set; }
        public string CloudWarnId { get; set; }
    }
}
