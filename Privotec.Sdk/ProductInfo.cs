namespace Privotec.Sdk
{
    /// <summary>
    /// The product the running program is: its name, as its main window is titled.
    /// </summary>
    public class ProductInfo
    {
        public static ProductInfo Current { get; } = new ProductInfo();

        public string ProductName { get; set; } = "示例期货通";
    }
}
