/*
 * Checks that ModuleHost.Start finds ModuleBase subclasses in the test assembly, and that
 * CreateObject hands the owner to the module registered under the given widget key.
 */
using Privotec.Sdk.ModuleModel;
using Xunit;

namespace Tests.Sdk
{
    /// <summary>
    /// A module of this (product) assembly, with a plain object as its element.
    /// </summary>
    public class EchoModule : ModuleBase
    {
        public const string Key = "Tests.Sdk.Echo";

        public override string WidgetKey => Key;

        public override object CreateObject(object owner)
        {
            // The pair carries both the key and the owner, so the test sees which module built it
            // and with what owner.
            return new KeyValuePair<string, object>(Key, owner);
        }
    }

    [Collection("Sdk")]
    public class ModuleHostTests
    {
        [Fact]
        public void StartFindsTheAssemblysModuleAndCreatesItsObjectByKey()
        {
            ModuleHost.Start();

            var element = (KeyValuePair<string, object>)ModuleHost.CreateObject(EchoModule.Key, "owner window");

            Assert.Equal(EchoModule.Key, element.Key);
            Assert.Equal("owner window", element.Value);
            // An unregistered key gives null rather than an exception.
            Assert.Null(ModuleHost.CreateObject("Tests.Sdk.NoSuchWidget"));
        }
    }
}
