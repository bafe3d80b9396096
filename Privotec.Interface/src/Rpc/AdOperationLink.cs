namespace Privotec.Interface.Rpc
{
    /// <summary>
    /// Where an advertisement leads (AdOperationModel.link): the address and how it opens.
    /// </summary>
    public class AdOperationLink
    {
        public int openType { get; set; }

        public string url { get; set; }
    }
}
