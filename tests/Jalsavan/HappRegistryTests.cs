using System.Diagnostics;
using System.IO;
using Jalsavan.Sdk;
using Privotec.Util.IPC;
using Xunit;

namespace Tests.Jalsavan
{
    /// <summary>
    /// AppService's registry as happ.exe builds it: in a domain on happ's own output folder (and
    /// its config file), the data process's and a window process's registrations each resolve
    /// every implementation they name by assembly-qualified name there.
    /// </summary>
    public class HappRegistryTests
    {
        [Fact]
        public void EveryTypeAppServiceNamesResolvesBesideHapp()
        {
            var happFolder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "happ", "bin", "Debug", "net48"));
            // The runner is loaded from a folder of its own, so that nothing resolves from the tests' folder.
            var runner = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), Path.GetFileName(typeof(Registry).Assembly.Location));
            Directory.CreateDirectory(Path.GetDirectoryName(runner));
            File.Copy(typeof(Registry).Assembly.Location, runner);
            foreach (var dataProcess in new[] { true, false })
            {
                var domain = AppDomain.CreateDomain("happ " + dataProcess, null, new AppDomainSetup
                {
                    ApplicationBase = happFolder,
                    ConfigurationFile = Path.Combine(happFolder, "happ.exe.config"),
                });
                var registry = (Registry)domain.CreateInstanceFromAndUnwrap(runner, typeof(Registry).FullName);

                var failure = registry.Build(dataProcess);

                Assert.True(failure == null, failure);
            }
            Directory.Delete(Path.GetDirectoryName(runner), true);
        }

        public sealed class Registry : MarshalByRefObject
        {
            /// <summary>Builds AppService's registry as the data process (its id is this one) or a window process; the failure, or null.</summary>
            public string Build(bool dataProcess)
            {
                IPCMessageDispatcher.DataAppPID = dataProcess ? Process.GetCurrentProcess().Id : -1;
                try
                {
                    return AppService.ServiceProvider == null ? "no registry" : null;
                }
                catch (Exception e)
                {
                    return e.ToString();
                }
            }
        }
    }
}
