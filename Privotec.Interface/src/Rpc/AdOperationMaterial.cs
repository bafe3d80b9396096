namespace Privotec.Interface.Rpc
{
    /// <summary>
    /// An advertisement's picture (AdOperationModel.material).
    /// </summary>
    public class AdOperationMaterial
    {
        public string imgurl { get; set; }
    }
}
