/*
 * Exercises per-user files under the application's users folder. The constructor signs in a fresh
 * GUID account through InnerUser.Init so that each test writes to its own directory, which Dispose
 * deletes. The tests cover personal settings saved and reloaded, and hotkeys read from the user's
 * XML with a key type's enable flag applied. They also cover hotkey use reported as a Cbas event,
 * and chart periods taken from a saved setting or the defaults.
 */
using Privotec.Core;
using System.IO;
using System.Xml.Serialization;
using Flight.Base;
using Privotec.Cbas;
using Privotec.Sdk;
using Privotec.Util;
using Xunit;

namespace Tests.Sdk
{
    [Collection("Sdk")]
    public class UserSettingsTests : IDisposable
    {
        private readonly string _account = "sdk-tests-" + Guid.NewGuid().ToString("N");

        /// <summary>
        /// The folder the assertions expect for the signed-in account, whose name is the GUID
        /// account.
        /// </summary>
        private string UserDirectory => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", _account);

        public UserSettingsTests()
        {
            InnerUser.Init("1", _account, _account);
        }

        public void Dispose()
        {
            if (Directory.Exists(UserDirectory))
            {
                Directory.Delete(UserDirectory, true);
            }
        }

        [Fact]
        public void PersonalSettingsAreSavedInTheUsersFileAndReadBack()
        {
            personal_center.instance.init_personal_configuration();
            // A new account starts without this setting, so GetValue gives null.
            Assert.Null(personal_center.instance.GetValue("basic_set/boss/atl_z_hide"));

            personal_center.instance.SetValue("basic_set/boss/atl_z_hide", "true");
            // Reinitialising before the read, together with the file check below, shows the value
            // went into the user's personal_config.xml.
            personal_center.instance.init_personal_configuration();

            Assert.Equal("true", personal_center.instance.GetValue("basic_set/boss/atl_z_hide"));
            Assert.True(File.Exists(Path.Combine(UserDirectory, "personal_center", "personal_config.xml")));
        }

        [Fact]
        public void HotkeysComeFromTheUsersFileEnabledByKeyTypeAndTheirUseIsReported()
        {
            HotKeyManager.LoadHotKeyXml();
            var bossKey = HotKeyManager.HotKeyGlobalValueList.Single(h => h.GlobalHotkeyEnum == HotkeyEnum.BossKey);
            // With no hotkey file for this account, the boss key defaults to Alt+Z and is enabled.
            Assert.Equal("Alt+Z", bossKey.GlobalHotKeyValue);
            Assert.True(bossKey.GlobalEnable);

            var model = MyHotKeyModel.CreatDefaultHotKeyConfig();
            MyHotKeyModel.SetHotKeyConfigValue(model, nameof(HotkeyEnum.BossKey), "Alt+X");
            // Turning off the Common key type disables the boss key even though its value is set,
            // so the boss key's enable flag follows that type.
            model.KeyTypeEnableConfig.Common.Enable = bool.FalseString;
            var file = Path.Combine(UserDirectory, "PrivotecHotKeyConfig", "MyHotKey.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (var writer = new StreamWriter(file))
            {
                new XmlSerializer(typeof(MyHotKeyModel)).Serialize(writer, model);
            }
            HotKeyManager.LoadHotKeyXml();
            bossKey = HotKeyManager.HotKeyGlobalValueList.Single(h => h.GlobalHotkeyEnum == HotkeyEnum.BossKey);
            Assert.Equal("Alt+X", bossKey.GlobalHotKeyValue);
            Assert.False(bossKey.GlobalEnable);

            var batches = new List<string>();
            Action<string, bool> handler = (batch, isRightNow) => batches.Add(batch);
            PrivotecCbas.Current.PushAll();
            CbasData.OnPushCbas += handler;
            try
            {
                // Two uses of the boss key are counted, and SendActionStatus turns the count into
                // one event, which PushAll flushes as the single batch containing BossKey:2.
                HotKeyManager.SendAction(HotkeyEnum.BossKey);
                HotKeyManager.SendAction(HotkeyEnum.BossKey);
                HotKeyManager.SendActionStatus();
                PrivotecCbas.Current.PushAll();
            }
            finally
            {
                CbasData.OnPushCbas -= handler;
            }
            Assert.Contains("BossKey:2", Assert.Single(batches));
        }
            [Fact]
        public void ThePeriodsShownAreTheUsersSavedOnesOrTheDefaultsAndSortShortestFirst()
        {
            personal_center.instance.init_personal_configuration();
            // With nothing saved, every default period is shown, plus one more when the argument
            // is true.
            Assert.Equal(DefaultPeriods.periods.Count + 1, Helpers.GetShowPeriods(true).Count);
            Assert.DoesNotContain(Helpers.GetAllPeiods(false, false), p => p.IsSecond);

            // Entries are id|label pairs joined by commas. The unparseable bad entry is skipped
            // and the saved order is kept, week before five minutes, until SortListPeriod orders
            // by length.
            personal_center.instance.SetValue("periods/show_period", $"{Periods.week.Id()}|周线,bad,{Periods.five_min.Id()}|5分");
            var shown = Helpers.GetShowPeriods(false);
            Assert.Equal(new[] { Periods.week, Periods.five_min }, shown);
            Assert.Equal(new[] { Periods.five_min, Periods.day, Periods.week }, Helpers.SortListPeriod(shown.Concat(new[] { Periods.day }).ToList()));
        }
    }
}
