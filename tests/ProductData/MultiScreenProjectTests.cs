using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Flight.Base;
using Jalsavan.Sdk;
using Privotec.Core.Auth.V1;
using Privotec.Interface;
using Xunit;

namespace ProductDataTests
{
    /// <summary>
    /// The data process's multi-screen project store, as AppService resolves it in the data
    /// process: projects saved per account, listed by ID without the live workspace,
    /// the Talisman folder typing its project, renamed and deleted.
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

            store.DeleteProject("Night");
            Assert.Equal(new[] { "Boss" }, store.GetAllProjects().Select(p => p.Name));
            return Task.CompletedTask;
        }
    }
}
