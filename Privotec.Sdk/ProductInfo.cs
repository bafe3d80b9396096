using System.IO;
using System.Xml.Linq;
using Privotec.Util;

namespace Privotec.Sdk
{
    /// <summary>
    /// The running product: its id (set by the application at start) and the name and version read
    /// from Product.xml beside the program (<c>&lt;Product name=".." version=".."/&gt;</c>); the main
    /// window carries the name as its title.
    /// </summary>
    public class ProductInfo
    {
        public static ProductInfo Current { get; } = new ProductInfo();

        public string ProductId { get; set; }

        public string ProductName { get; set; } = string.Empty;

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
