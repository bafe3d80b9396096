using System;
using System.IO;
using System.Linq;

namespace Privotec.Sdk.FuturePro
{
    /// <summary>
    /// The settings of a custom (OEM) build, read from Oem.ini beside the program (key=value lines):
    /// CompanyID, the one broker the build offers besides the simulated ones (empty: all), and
    /// OpenAccount, whether account opening is offered (true unless set to false). Without the
    /// file the build is the standard one.
    /// </summary>
    public class OemManager
    {
        public static OemManager Instance { get; } = new OemManager();

        private readonly Lazy<string[]> lines = new Lazy<string[]>(() =>
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Oem.ini");
            return File.Exists(path) ? File.ReadAllLines(path) : new string[0];
        });

        public string GetOEMCompanyID()
        {
            return Value("CompanyID") ?? string.Empty;
        }

        public bool GetOpenAccountAvalible()
        {
            return !string.Equals(Value("OpenAccount"), "false", StringComparison.OrdinalIgnoreCase);
        }

        private string Value(string key)
        {
            return lines.Value.Select(l => l.Split(new[] { '=' }, 2)).Where(p => p.Length == 2 && p[0].Trim() == key).Select(p => p[1].Trim()).FirstOrDefault();
        }
    }
}
