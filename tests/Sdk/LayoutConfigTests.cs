/*
 * Checks that LayoutConfig stores the list of custom layouts and each layout's JSON under one
 * folder. It also checks that WindowConfig keeps a window's selected tab in its own JSON file.
 * Both are read back through new instances on the same paths.
 */
using System.IO;
using Privotec.Sdk;
using Xunit;

namespace Tests.Sdk
{
    public class LayoutConfigTests : IDisposable
    {
        private readonly string _directory = Path.Combine(Path.GetTempPath(), "sdk-layout-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_directory))
            {
                Directory.Delete(_directory, true);
            }
        }

        [Fact]
        public void AWindowsCustomTabsAndTheirLayoutsAreSavedAndReadBack()
        {
            var config = new LayoutConfig(Path.Combine(_directory, "DiyLayout"));
            // Before any save, the list is null, and an unsaved layout's JSON is an empty string
            // rather than null.
            Assert.Null(config.GetDiyLayoutInfo());
            Assert.Equal(string.Empty, config.GetLayoutJson("盘面/1"));

            config.SaveDiyLayoutInfo(new List<DiyLayoutModel> { new DiyLayoutModel { Name = "盘面/1" }, new DiyLayoutModel { Name = "模板", IsTemplate = true } });
            config.SaveLayoutJson("盘面/1", "{\"Widgets\":[]}");
            new WindowConfig(Path.Combine(_directory, "Window.json")).SetSelectedTitle(3, 1);

            // A new instance on the same folder reads back the names in their saved order and the
            // template flag.
            var read = new LayoutConfig(Path.Combine(_directory, "DiyLayout"));
            Assert.Equal(new[] { "盘面/1", "模板" }, read.GetDiyLayoutInfo().Select(o => o.Name));
            Assert.True(read.GetDiyLayoutInfo()[1].IsTemplate);
            Assert.Equal("{\"Widgets\":[]}", read.GetLayoutJson("盘面/1"));
            Assert.Equal("1", new WindowConfig(Path.Combine(_directory, "Window.json")).GetSelectedTitle(3));
        }
    }
}
