using System.IO;
using System.Xml.Linq;
using Privotec.Util;

namespace Privotec.Sdk
{
    /// <summary>
    /// The signed-in user's personal settings, users\&lt;account&gt;\personal_center\personal_config.xml
    /// (root "personal", each setting an element holding its text in a "value" attribute). A value
    /// is addressed by its element path under the root, e.g. "basic_set/boss/atl_z_hide".
    /// </summary>
    public class personal_center
    {
        public static personal_center instance { get; } = new personal_center();

        private readonly object _sync = new object();
        private XDocument _document = new XDocument(new XElement("personal"));
        private string _filePath;

        /// <summary>
        /// Loads the settings of the user InnerUser holds; a missing or unreadable file gives empty
        /// settings.
        /// </summary>
        public void init_personal_configuration()
        {
            var filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", InnerUser.GetUserAccount() ?? string.Empty, "personal_center", "personal_config.xml");
            var document = new XDocument(new XElement("personal"));
            try
            {
                if (File.Exists(filePath))
                {
                    document = XDocument.Load(filePath);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError($"personal_center: {filePath} not read: {ex.Message}");
            }
            lock (_sync)
            {
                _filePath = filePath;
                _document = document;
            }
        }

        /// <summary>
        /// The value at path, or null when the setting is not there.
        /// </summary>
        public string GetValue(string path)
        {
            lock (_sync)
            {
                return Find(path, false)?.Attribute("value")?.Value;
            }
        }

        /// <summary>
        /// Sets the value at path, creating the elements on the way, and saves the file.
        /// </summary>
        public void SetValue(string path, string value)
        {
            lock (_sync)
            {
                Find(path, true).SetAttributeValue("value", value ?? string.Empty);
                if (_filePath == null)
                {
                    return;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(_filePath));
                _document.Save(_filePath);
            }
        }

        /// <summary>
        /// A button state of a page layout (layout_set/layout_btn_state/&lt;layoutKey&gt;/&lt;name&gt;).
        /// </summary>
        public string GetLayoutValue(string layoutKey, string name)
        {
            return GetValue($"layout_set/layout_btn_state/{layoutKey}/{name}");
        }

        private XElement Find(string path, bool create)
        {
            var element = _document.Root;
            foreach (var name in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var child = element.Element(name);
                if (child == null)
                {
                    if (!create)
                    {
                        return null;
                    }
                    child = new XElement(name);
                    element.Add(child);
                }
                element = child;
            }
            return element;
        }
    }
}
