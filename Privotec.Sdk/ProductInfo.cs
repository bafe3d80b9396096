using System.IO;
using System.Reflection;
using System.Xml.Linq;
using Privotec.Util;

namespace Privotec.Sdk
{
    /// <summary>
    /// The running product: its name, which is also the title its main window is found by, its id
    /// (set by the application at start), and the name and version Product.xml beside the program
    /// gives (<c>&lt;Product name=".." version=".."/&gt;</c>).
    /// </summary>
    public class ProductInfo
    {
        public static ProductInfo Current { get; } = new ProductInfo();

        /// <summary>The product name of the program that was started (its assembly's product).</summary>
        public string ProductName { get; set; } = Assembly.GetEntryAssembly()?.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? string.Empty;

        public string ProductId { get; set; }

        public string Version { get; set; } = string.Empty;

        public void Init(string productFile)
        {
            if (!File.Exists(productFile))
            {
                LogHelper.Quote.LogInfo("ProductInfo: no " + productFile);
                return;
            }
            var root = XElement.Load(productFile);
            ProductName = (string)root.Attribute("name") ?? ProductName;
            Version = (string)root.Attribute("version") ?? Version;
        }
    }
}
