/*
 * Static helpers for the business module. They open a modeless add-securities dialog and a modal
 * rename dialog for a block, and detect another running copy of the same executable and switch to
 * its window. They also build period lists from comma-separated "id|name" strings kept in
 * personal_center. Both period readers treat a missing, empty or bad_value entry as unset and fall
 * back to DefaultPeriods. GetAllPeiods also upgrades old stored strings and writes them back, so
 * later reads already contain the added periods.
 */
using Privotec.Core;
using Privotec.Interface;
using Privotec.Sdk;
using Privotec.Sdk.ModuleModel;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.UI.StandardWindows;
using Privotec.UI.Theming;
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace Privotec.BusinessModule
{
    public partial class CommonHelpers
    {
        private const string new_register = "new_register";

        /// <summary>
        /// 快捷日期添加证券窗  弃用
        /// </summary>
        public static PrivotecWindow ShowBlockStockAddSecuritesWindow(string titleKey, PrivotecWindow ParentWindow, IBlockStockChangeSetable iSet, Core.Block block)
        {
            // Any window WindowsControlCenter returns for this title key is closed first, so
            // repeated calls replace the dialog instead of stacking copies.
            System.Windows.Window window = WindowsControlCenter.instance.GetWindow(titleKey);
            if (window != null)
            {
                window.Close();
            }

            PrivotecWindow dlg = new PrivotecWindow(false, false);
            dlg.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            dlg.ResizeMode = System.Windows.ResizeMode.NoResize;
            dlg.SetTitleContentByKey(titleKey);
            // The widget is used through "as" casts followed by member access, so it must
            // implement IHeaderSet, IBlockStockSetable and IBlockSettable, or these lines throw
            // NullReferenceException.
            Widget widget = Privotec.Sdk.ModuleModel.ModuleHost.CreateWidget(WidgetKeys.BlockStockAddSecurities, null);
            (widget as IHeaderSet).ShowHeader();
            dlg.Content = widget;
            dlg.Owner = ParentWindow;
            dlg.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
            dlg.EnableEscapeQuit();
            dlg.EnableDragging();
            dlg.SetShowInTaskbar(false);
            dlg.HideCaptionBar();

            (widget as IBlockStockSetable).BlockManager = iSet;
            (widget as IBlockSettable).block = block;
            // Show is modeless, so the method returns at once with the dialog still open, after
            // the widget has received its BlockManager and block.
            dlg.Show();

            return dlg;
        }

        public static List<Widget> ShowedPrivotecWindows = new List<Widget>();
     

        public static bool HandleDuplicateExe()
        {
            Process process = null;
            Process curProcess = Process.GetCurrentProcess();
            // The ".vshost" suffix is stripped so the lookup uses the bare process name; matches
            // are narrowed by executable path below.
            Process[] sameNameProcesses = Process.GetProcessesByName(curProcess.ProcessName.Replace(".vshost", string.Empty));
            // The entry assembly location is normalised to backslashes and a .dll is turned into
            // the matching .exe (app\Privotec.dll becomes app\Privotec.exe), so it compares with
            // paths from GetExcutablePath.
            string path = Assembly.GetEntryAssembly().Location.Replace("/", @"\");
            if (!string.IsNullOrEmpty(path) && path.EndsWith(".dll"))
            {
                path = path.Substring(0, path.LastIndexOf(".dll")) + ".exe";
            }
            IntPtr mainWindowHandle = new IntPtr();

            // Every same-named process other than this one with a matching path is taken; if
            // several match, the last one seen supplies the saved process and handle.
            foreach (Process somePrcs in sameNameProcesses)
            {
                // check if someones Process is the same as curProcess (in local scope),
                if (somePrcs.Id != curProcess.Id && path == GetExcutablePath(somePrcs))
                {
                    // if true -> a) Save hanlde of running process
                    //            b) bring other process to front, but do not open a new instance
                    process = somePrcs;
                    mainWindowHandle = process.MainWindowHandle;
                    // A zero main window handle, as for a process without a visible main window,
                    // falls back to a top-level window search by product name.
                    if (mainWindowHandle.ToInt32() == 0)
                    {
                        mainWindowHandle = new IntPtr(WinApi.FindWindow(null, ProductInfo.Current.ProductName));
                    }
                }
            }
            // False means no matching instance was found or the switch threw; true means
            // SwitchToThisWindow returned without an exception.
            if (process == null) return false;
            try
            {
                WinApi.SwitchToThisWindow(mainWindowHandle, true);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static string GetExcutablePath(Process process)
        {
            try
            {
                // Major version 6 and above resolves the path by process id; older systems read
                // MainModule.FileName. Any exception, such as denied access to another process,
                // yields an empty string instead.
                if (Environment.OSVersion.Version.Major >= 6)
                {
                    return GetExcuteablePathAboveVista(process.Id);
                }
                return process.MainModule.FileName;
            }
            catch
            {
                return string.Empty;
            }
        }


        #region 周期管理

        /// <summary>
        /// 获得用户设置显示的周期列表
        /// </summary>
        public static List<Period> GetShowPeriods(bool is_with_day)
        {
            string show_periods_user = personal_center.instance.GetValue("periods/show_period");
            // Unset case: with is_with_day the IsBad entries are filtered into a new list and the
            // day period is appended.
            if (null == show_periods_user || show_periods_user == bad_value || string.IsNullOrEmpty(show_periods_user))
            {
                List<Period> period = DefaultPeriods.periods;
                if (is_with_day)
                {
                    period = period.Where(period => !period.IsBad).ToList();
                    period.Add(Periods.day);
                }

                return period;
            }
            List<Period> user_show_periods = new List<Period>();
            if (show_periods_user.IndexOf("日线") >= 0)
            {
                return user_show_periods;        	// 存储的是以前的key，留空
            }
            // Entries with fewer than two '|' parts or a non-integer id are skipped, so
            // "3|a,x|b,7" yields only Period(3, "a").
            string[] columns = show_periods_user.Split(',');
            foreach (String one_period in columns)
            {
                string[] disp_id = one_period.Split('|');
                if (disp_id.Length >= 2)
                {
                    int base_id = 0;
                    if (Int32.TryParse(disp_id[0], out base_id))
                    {
                        user_show_periods.Add(new Period(base_id, disp_id[1]));
                    }
                }
            }

            // When nothing parses, copies of the default periods are returned without the IsBad
            // filter and without day, even if is_with_day is set.
            if (user_show_periods.Count <= 0)
            {
                foreach (Period default_period in DefaultPeriods.periods)
                {
                    user_show_periods.Add(new Period(default_period.Id(), default_period.name));
                }
                return user_show_periods;
            }
            
            if (is_with_day)
            {
                user_show_periods.Add(Periods.day);
            }
            return user_show_periods;
        }

        /// <summary>
        /// Matches by name against the full list including day and second periods, so it also runs
        /// GetAllPeiods' upgrade of old stored settings.
        /// </summary>
        public static bool is_contans_period(string code)
        {
            foreach (var item in GetAllPeiods(true))
            {
                if (item.name == code)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 获得所有支持周期列表，含秒
        /// </summary>
        public static List<Period> GetAllPeiods(bool isWithDay, bool isWithSecond = true)
        {
            string show_periods_user = personal_center.instance.GetValue("periods/all_period");

            if (show_periods_user == bad_value || string.IsNullOrEmpty(show_periods_user))            // 没存储则载入源支持的周期
            {
                List<Period> period = DefaultPeriods.all_periods;
                if (isWithDay)
                {
                    period = period.Where(period => !period.IsBad).ToList();
                    period.Add(Periods.day);
                }

                if (!isWithSecond)
                {
                    period.Remove(Periods.five_sec);
                    period.Remove(Periods.ten_sec);
                    period.Remove(Periods.fifteen_sec);
                    period.Remove(Periods.thirty_sec);
                }
                return period;
            }
            // Each upgrade token is "id|name," with a trailing comma and is matched with Contains.
            // A missing token is added and the string saved at once, so the next call skips the
            // step.
            string show_periods_three_min = string.Format("{0}|{1},", Periods.three_min.Id(), Periods.three_min.name);
            if (!show_periods_user.Contains(show_periods_three_min))      // 旧的配置不包含3分钟周期，硬加上3分钟周期，后续的写入覆盖掉此操作
            {
                // Appending "," plus a token that ends in a comma leaves empty entries; the split
                // below drops them because they have no '|' part.
                show_periods_user = show_periods_user + "," + show_periods_three_min;
                personal_center.instance.SetValue("periods/all_period", show_periods_user);
            }

            string show_periods_tick = string.Format("{0}|{1},", Periods.tick.Id(), Periods.tick.name);
            if (!show_periods_user.Contains(show_periods_tick))      // 旧的不包含tick 周期，加上tick
            {
                show_periods_user = show_periods_tick + "," + show_periods_user;
                personal_center.instance.SetValue("periods/all_period", show_periods_user);
            }

            string show_periods_sec = string.Format("{0}|{1},", Periods.five_sec.Id(), Periods.five_sec.name);
            // Because tick is prepended before the second periods, an old string lacking all of
            // them parses as five, ten, fifteen and thirty seconds, tick, the stored periods, then
            // three minutes.
            if (!show_periods_user.Contains(show_periods_sec))  // 旧的配置中没有五秒周期，硬加上五秒、十秒、十五秒、三十秒。
            {
                string extend_second_period = show_periods_sec + "," +
                    string.Format("{0}|{1},", Periods.ten_sec.Id(), Periods.ten_sec.name) + "," +
                    string.Format("{0}|{1},", Periods.fifteen_sec.Id(), Periods.fifteen_sec.name) + "," +
                    string.Format("{0}|{1},", Periods.thirty_sec.Id(), Periods.thirty_sec.name) + ",";
                show_periods_user = extend_second_period + show_periods_user;
                personal_center.instance.SetValue("periods/all_period", show_periods_user);
            }

            List<Period> user_show_periods = new List<Period>();
            String[] columns = show_periods_user.Split(',');
            foreach (String one_period in columns)
            {
                String[] disp_id = one_period.Split('|');
                if (disp_id.Length >= 2)
                {
                    int base_id = 0;
                    if (Int32.TryParse(disp_id[0], out base_id))
                    {
                        user_show_periods.Add(new Period(base_id, disp_id[1]));
                    }
                }
            }

            // This fallback uses DefaultPeriods.periods, not all_periods, and returns before day
            // is added or second periods are removed.
            if (user_show_periods.Count <= 0)
            {
                foreach (Period default_period in DefaultPeriods.periods)
                {
                    user_show_periods.Add(new Period(default_period.Id(), default_period.name));
                }
                return user_show_periods;
            }
            
            if (isWithDay)
            {
                user_show_periods.Add(Periods.day);
            }

            // List.Remove compares with Equals and these entries are newly built Period objects,
            // so removal depends on how Period defines equality.
            if (!isWithSecond)
            {
                user_show_periods.Remove(Periods.five_sec);
                user_show_periods.Remove(Periods.ten_sec);
                user_show_periods.Remove(Periods.fifteen_sec);
                user_show_periods.Remove(Periods.thirty_sec);
            }
            return user_show_periods;
        }
        #endregion
        /// <summary>
        /// new Uri(string) accepts only absolute URIs such as pack or file URIs, and throws
        /// UriFormatException for a relative path.
        /// </summary>
        public static System.Windows.Controls.Image SetResImage(string image_path)
        {
            System.Windows.Media.Imaging.BitmapImage bitmapimage =
                new System.Windows.Media.Imaging.BitmapImage(new Uri(image_path));
            System.Windows.Controls.Image img = new System.Windows.Controls.Image();
            img.Source = bitmapimage;
            return img;
        }

        /// <summary>
        /// Sentinel that both period readers treat the same as a missing or empty setting.
        /// </summary>
        private static readonly string bad_value = "bad_value";
        public static Privotec.Core.Block ShowRenameBlockWindow(PrivotecWindow parentWindow, Privotec.Core.Block block)
        {
            Privotec.Sdk.RenameBlockCtrl createNewBlockCtrl = new RenameBlockCtrl(block);
            var window = createNewBlockCtrl.ReNameWindow;
            window.Owner = parentWindow;
           
            window.Title = "板块重命名";
            
            // Modal; only Ok returns the renamed block, and any other result returns Blocks.bad
            // instead of null.
            if (window.ShowDialog() == StandardDialogResult.Ok)
                return createNewBlockCtrl.Block;
            else
                return Privotec.Core.Blocks.bad;
        }
    }
}
