/*
 * Checks that LanguageManager reads users/Language.ini under the test's base directory, trimming
 * spaces around keys and values and giving an empty string for a key with no value, and that
 * ThemeManager falls back to ThemeDark when users/Theme.ini is absent.
 */
using System;
using System.IO;
using Privotec.UI;
using Xunit;

namespace UITests
{
    public class StartupSettingsTests
    {
        [Fact]
        public void StartupSettingsComeFromTheUsersFilesOrTheirDefaults()
        {
            var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", "Language.ini");
            // The users folder may not exist yet; CreateDirectory does nothing if it does.
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllLines(file, new[] { "; written by the terminal", "LanguageId=en_us", " BaseFontSize = 16 ", "FontWeight=" });
            try
            {
                Assert.Equal(file, LanguageManager.Current.FilePath);
                Assert.Equal("en_us", LanguageManager.Current.GetValue(LanguageConfigKeys.LanguageId));
                Assert.Equal("16", LanguageManager.Current.GetValue(LanguageConfigKeys.BaseFontSize));
                Assert.Equal(string.Empty, LanguageManager.Current.GetValue(LanguageConfigKeys.FontWeight));
            }
            finally
            {
                // Deleting in finally keeps the file from reaching later tests, even when an
                // assertion fails.
                File.Delete(file);
            }

            // No users/Theme.ini: the default theme.
            Assert.Equal("ThemeDark", ThemeManager.Current.GetValue(ThemeConfigKeys.ThemeName));
        }
    }
}
