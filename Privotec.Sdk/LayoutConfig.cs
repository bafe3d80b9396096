using System.IO;
using Newtonsoft.Json;

namespace Privotec.Sdk
{
    /// <summary>
    /// The custom (DIY) page layouts of a layout window (LayoutWindow.LayoutConfigInstance), in the
    /// window's DiyLayout folder: the tabs in order (Layouts.json) and each tab's layout JSON in a
    /// file named after the tab.
    /// </summary>
    public class LayoutConfig
    {
        private readonly string _directory;

        public LayoutConfig(string directory)
        {
            _directory = directory;
        }

        /// <summary>
        /// The saved tabs; null when none were ever saved.
        /// </summary>
        public List<DiyLayoutModel> GetDiyLayoutInfo()
        {
            var file = Path.Combine(_directory, "Layouts.json");
            if (!File.Exists(file))
            {
                return null;
            }
            try
            {
                return JsonConvert.DeserializeObject<List<DiyLayoutModel>>(File.ReadAllText(file));
            }
            catch (JsonException ex)
            {
                Privotec.Util.LogHelper.Quote.LogError($"{file} not read: {ex.Message}");
                return null;
            }
        }

        public void SaveDiyLayoutInfo(List<DiyLayoutModel> layouts)
        {
            Directory.CreateDirectory(_directory);
            File.WriteAllText(Path.Combine(_directory, "Layouts.json"), JsonConvert.SerializeObject(layouts, Formatting.Indented));
        }

        /// <summary>
        /// The layout JSON saved for the tab; empty when there is none.
        /// </summary>
        public string GetLayoutJson(string name)
        {
            var file = LayoutFile(name);
            return File.Exists(file) ? File.ReadAllText(file) : string.Empty;
        }

        public void SaveLayoutJson(string name, string json)
        {
            Directory.CreateDirectory(_directory);
            File.WriteAllText(LayoutFile(name), json ?? string.Empty);
        }

        private string LayoutFile(string name)
        {
            var fileName = string.Concat((name ?? string.Empty).Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c));
            return Path.Combine(_directory, fileName + ".layout.json");
        }
    }
}
