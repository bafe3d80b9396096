using System.Collections;
using System.Linq;
using System.Resources;
using Privotec.UI;
using Xunit;

namespace UITests
{
    public class ThemeFilesTests
    {
        [Fact]
        public void TheUsersThemeAndLanguageChooseShippedDictionariesUnknownOnesTheDefaults()
        {
            Assert.Equal("Themes/Brushes.ThemeLight.xaml", ThemeManager.BrushesFile("ThemeLight"));
            Assert.Equal("Themes/Brushes.xaml", ThemeManager.BrushesFile("ThemeBlue"));
            Assert.Equal("Themes/Strings.en_us.xaml", LanguageManager.StringsFile("en_us"));
            Assert.Equal("Themes/Strings.xaml", LanguageManager.StringsFile("fr_fr"));

            // Each file the settings name is compiled into Privotec.UI.
            using (var reader = new ResourceReader(typeof(ThemeManager).Assembly.GetManifestResourceStream("Privotec.UI.g.resources")))
            {
                var compiled = reader.Cast<DictionaryEntry>().Select(e => (string)e.Key).ToList();
                foreach (var file in new[] { ThemeManager.BrushesFile("ThemeLight"), LanguageManager.StringsFile("en_us"), LanguageManager.StringsFile("zh_tw") })
                {
                    Assert.Contains(file.ToLowerInvariant().Replace(".xaml", ".baml"), compiled);
                }
            }
        }
    }
}
