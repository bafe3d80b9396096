/*
 * Round-trips futures layout JSON through FuturesDiyLayoutManager inside a ProductDomain, so the
 * manager singleton and the sign-in token stay apart from other tests. Each job calls SignIn
 * before touching the manager, because its folder comes from the signed-in account. One job
 * writes, reads back and deletes a user layout. The other plants a file in the install folder's
 * system template directory and reads it through the manager.
 */
using System.Collections.Generic;
using System.IO;
using Jalsavan.Sdk;
using Privotec.Core.Auth.V1;
using Privotec.Util;
using Product.Base;
using Xunit;

namespace Tests.ProductBase
{
    public class FuturesDiyLayoutTests : IClassFixture<ProductDomain>
    {
        private readonly ProductDomain _domain;

        public FuturesDiyLayoutTests(ProductDomain domain)
        {
            _domain = domain;
        }

        private static void SignIn()
        {
            // The layout folder is taken from the account signed in when the manager is first used.
            if (NewProtocol.CurrentToken == null)
            {
                // Only a missing token is set, so whichever account first reached the manager in
                // this domain keeps deciding the folder for both jobs.
                NewProtocol.CurrentToken = new AuthTokenV1 { Info = new AuthSessionInfo("account=diy-tests", 0, "", "diy-tests", "") };
            }
        }

        [Fact]
        public void UserLayoutIsWrittenAndReadBack() => _domain.Run(UserLayoutJob);

        private static void UserLayoutJob()
        {
            SignIn();
            var data = new FuturesDiyLayoutJsonData { LockStatus = "True", Containers = new List<FuturesDiyContainerJsonData>() };
            data.Containers.Add(new FuturesDiyContainerJsonData { Security = "rb2405|SHFE", Left = "10", WidgetList = new List<FuturesDiyWidgetJsonData> { new FuturesDiyWidgetJsonData { Name = "TrendChart", Config = "cfg" } } });
            // A fresh GUID in the name keeps runs from reading or deleting each other's layout
            // files.
            string name = "layout-" + System.Guid.NewGuid().ToString("N");

            // The data goes through JsonParser in both directions, so the asserts show each nested
            // container and widget field surviving serialisation, the write and the read.
            FuturesDiyLayoutManager.GetInstance().WriteJson(JsonParser.Instanse.Serialize(data), name);
            var read = JsonParser.Instanse.DeserializeToStr<FuturesDiyLayoutJsonData>(FuturesDiyLayoutManager.GetInstance().ReadJson(name));

            Assert.Equal("True", read.LockStatus);
            Assert.Equal("rb2405|SHFE", read.Containers[0].Security);
            Assert.Equal("TrendChart", read.Containers[0].WidgetList[0].Name);
            Assert.Equal("cfg", read.Containers[0].WidgetList[0].Config);

            FuturesDiyLayoutManager.GetInstance().DeleteLayoutFile(name);
            // Once the file is deleted, ReadJson for that name returns an empty string rather than
            // throwing.
            Assert.Equal(string.Empty, FuturesDiyLayoutManager.GetInstance().ReadJson(name));
        }

        [Fact]
        public void SystemLayoutIsReadFromTheInstallFolder() => _domain.Run(SystemLayoutJob);

        private static void SystemLayoutJob()
        {
            SignIn();
            // The directory is created here because the test output may not ship it; the manager
            // reads system layouts as name plus .json from this folder.
            string layoutDir = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, @"res\FutureDiy" + @"\SystemTemplate\LayOut");
            Directory.CreateDirectory(layoutDir);
            string name = "system-" + System.Guid.NewGuid().ToString("N");
            File.WriteAllText(Path.Combine(layoutDir, name + ".json"), "{\"LockStatus\":\"False\"}");
            try
            {
                // The file's text comes back unchanged, and a name with no file gives an empty
                // string.
                Assert.Equal("{\"LockStatus\":\"False\"}", FuturesDiyLayoutManager.GetInstance().ReadSystemLayoutJson(name));
                Assert.Equal(string.Empty, FuturesDiyLayoutManager.GetInstance().ReadSystemLayoutJson("missing-" + name));
            }
            finally
            {
                // The planted file is removed even when an assert fails, so the install folder is
                // left as it was found.
                File.Delete(Path.Combine(layoutDir, name + ".json"));
            }
        }
    }
}
