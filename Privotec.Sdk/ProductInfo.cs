using System.Reflection;

namespace Privotec.Sdk
{
    /// <summary>
    /// The running product: its name, which is also the title its main window is found by.
    /// </summary>
    public class ProductInfo
    {
        public static ProductInfo Current { get; } = new ProductInfo();

        /// <summary>The product name of the program that was started (its assembly's product).</summary>
        public string ProductName { get; set; } = Assembly.GetEntryAssembly()?.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? string.Empty;
    }
}
