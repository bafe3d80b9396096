using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Flight.Base;
using Jalsavan.Sdk;
using Privotec.Core.Auth.V1;
using Privotec.Interface;
using Privotec.Sdk;
using Privotec.Util;
using Product.Data;
using Xunit;

namespace ProductDataTests
{
    /// <summary>
    /// The data process's multi-screen project store, as AppService resolves it in the data
    /// process: projects saved per account, listed by ID without the live workspace,
    /// the Talisman folder typing its project, renamed and deleted; the current project's windows
    /// and their settings folders.
    /// </summary>
    public class MultiScreenProjectTests : IClassFixture<DataProcessDomain>
    {
        private readonly DataProcessDomain _domain;

        public MultiScreenProjectTests(DataProcessDomain domain)
        {
            _domain = domain;
        }

        [Fact]
        public void ProjectsSavedListedRenamedAndDeleted() => _domain.Run(ProjectsJob);

        private static Task ProjectsJob()
        {
            string account = "ms-" + Guid.NewGuid().ToString("N");
            NewProtocol.CurrentToken = new AuthTokenV1 { Info = new AuthSessionInfo("account=" + account, 0, "", account, "") };
            var store = AppService.GetService<IMultiScreenProjectConfigService>();

            store.SaveProjectModel(new MultiScreenProjectModel { ID = "2", Name = "Trading", Type = ProjectType.Mine, ScreenCount = 2 });
            store.SaveProjectModel(new MultiScreenProjectModel { ID = "1", Name = "Boss", Type = ProjectType.Mine }, ProjectType.Talisman.ToString());
            store.SaveProjectModel(new MultiScreenProjectModel { ID = "0", Name = "Live", ScreenCount = 3 }, ProjectType.DefaultConfig.ToString());

            var projects = store.GetAllProjects();
            Assert.Equal(new[] { "Boss", "Trading" }, projects.Select(p => p.Name));
            Assert.Equal(ProjectType.Talisman, projects[0].Type);
            Assert.Equal(2, projects[1].ScreenCount);
            Assert.Equal(3, store.GetCurrentProject().ScreenCount);

            store.RenameProjectModel("Trading", "Night", "after hours");
            var renamed = store.GetAllProjects().Single(p => p.ID == "2");
            Assert.Equal("Night", renamed.Name);
            Assert.Equal("after hours", renamed.Remark);
            Assert.DoesNotContain("Trading", store.GetAllProjectNames());
            // A name whose folder is taken leaves the project as it was.
            store.RenameProjectModel("Night", "Talisman", "taken");
            Assert.Equal("after hours", store.GetAllProjects().Single(p => p.ID == "2").Remark);

            store.DeleteProject("Night");
            Assert.Equal(new[] { "Boss" }, store.GetAllProjects().Select(p => p.Name));
            return Task.CompletedTask;
        }

        [Fact]
        public void ThePrimaryWindowsLayoutIsFoundAgainWhenTheProjectIsReadAnew() => _domain.Run(PrimaryWindowJob);

        /// <summary>
        /// The current project saved where it is read (DefaultConfig, as SaveCurrentToProject saves
        /// it) gives the next start the same primary window, whose folder (as the layout window names
        /// it) still holds its layout; the store copies that folder to a copied window and deletes it
        /// with the window.
        /// </summary>
        private static Task PrimaryWindowJob()
        {
            string account = "ms-" + Guid.NewGuid().ToString("N");
            NewProtocol.CurrentToken = new AuthTokenV1 { Info = new AuthSessionInfo("account=" + account, 0, "", account, "") };
            InnerUser.Init("1", account, account);
            var firstStart = new MultiScreenProjectConfig();
            Assert.Null(firstStart.GetCurrentProject());
            var primary = new MultiScreenWindowModel { ID = Guid.NewGuid().ToString("N"), IsPrimary = true };
            firstStart.SaveProjectModel(new MultiScreenProjectModel { WindowsData = new List<MultiScreenWindowModel> { primary } }, ProjectType.DefaultConfig.ToString());
            Layout(primary.ID).SaveLayoutJson("盘面", "{\"Widgets\":[]}");

            var nextStart = new MultiScreenProjectConfig();
            string id = nextStart.GetCurrentProject().WindowsData.Single(w => w.IsPrimary).ID;
            Assert.Equal(primary.ID, id);
            Assert.Equal("{\"Widgets\":[]}", Layout(id).GetLayoutJson("盘面"));

            nextStart.CopyWindowConfig(id, "copied");
            Assert.Equal("{\"Widgets\":[]}", Layout("copied").GetLayoutJson("盘面"));
            nextStart.DeleteCurrentProjectWindowConfig(id);
            Assert.False(Directory.Exists(new MutilPeriodConfig(id).ConfigDirectory));
            return Task.CompletedTask;
        }

        /// <summary>The custom page layouts of a window, in its folder as LayoutWindow makes them.</summary>
        private static LayoutConfig Layout(string windowId) => new LayoutConfig(Path.Combine(new MutilPeriodConfig(windowId).ConfigDirectory, "DiyLayout"));
    }
}
