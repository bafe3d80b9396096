using System.IO;
using Privotec.Util;

namespace Privotec.Sdk
{
    /// <summary>
    /// The quote grids' column schemes, read at login from users\GridHeaderScheme\*.json beside the
    /// program (one scheme per file, by its file name).
    /// </summary>
    public class GridHeaderSchemeManager
    {
        public static GridHeaderSchemeManager Instance { get; } = new GridHeaderSchemeManager();

        private readonly Dictionary<string, string> _schemes = new Dictionary<string, string>();

        public string SchemeFolder { get; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", "GridHeaderScheme");

        /// <summary>
        /// Whether the schemes are kept in step with the cloud (Product.IntelligenceTrade's start sets it; nothing reads
        /// it: the cloud side, Jalsavan.Sdk's FavoriteTableHeadCloud, keeps its own TableScheme lists, and
        /// nothing creates one or hands it these schemes).
        /// </summary>
        public bool isStartClound { get; set; }

        /// <summary>
        /// Product.IntelligenceTrade's start: reads the schemes in the background, as Product.Data's start does with
        /// InitConfigAsync.
        /// </summary>
        public void RunTimer() => _ = InitConfigAsync();

        public async Task InitConfigAsync()
        {
            if (!Directory.Exists(SchemeFolder))
                return;
            foreach (var file in Directory.GetFiles(SchemeFolder, "*.json"))
            {
                using (var reader = new StreamReader(file))
                {
                    string text = await reader.ReadToEndAsync().ConfigureAwait(false);
                    lock (_schemes) _schemes[Path.GetFileNameWithoutExtension(file)] = text;
                }
            }
            LogHelper.Quote.LogInfo($"GridHeaderSchemeManager: {_schemes.Count} schemes");
        }
    }
}
