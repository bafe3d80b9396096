namespace Privotec.Sdk
{
    /// <summary>
    /// The function a notice runs when clicked (NotifyData.GetFunction).
    /// </summary>
    public class FunData
    {
        public string fun_name { get; set; }
    }
}
