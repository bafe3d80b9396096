using System.Windows;
using Flight.Base;
using Jalsavan.Sdk;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Util;

namespace Privotec.Sdk.MultiScreen
{
    /// <summary>
    /// Makes the layout windows of the multi-screen project (platform type of
    /// Privotec.Sdk.MultiScreen, built in Jalsavan.Sdk). While the client exits, or while a project
    /// is being applied, closing windows does not change the project.
    /// </summary>
    public static class MultiScreenWindowMaker
    {
        public static bool IsExitManually { get; set; }

        public static bool IsApplyingMultiScreenProject { get; set; }

        public static MultiScreenProjectModel GetDefaultMultiScreenProject()
        {
            return AppService.GetService<IMultiScreenProjectConfigService>().GetCurrentProject();
        }

        /// <summary>
        /// A new window entry: a new id, and four fifths of the primary screen's working area, centred.
        /// </summary>
        public static MultiScreenWindowModel MakeDefaultWindowModel(bool isPrimary)
        {
            var area = ScreenHelper.GetDpiAdaptiveWorkingAreaFromPoint(System.Drawing.Point.Empty);
            return new MultiScreenWindowModel
            {
                ID = Guid.NewGuid().ToString("N"),
                IsPrimary = isPrimary,
                Width = area.Width * 0.8,
                Height = area.Height * 0.8,
                Left = area.Width * 0.1,
                Top = area.Height * 0.1,
                WindowState = WindowState.Normal.ToString(),
            };
        }

        /// <summary>
        /// The layout window of the entry, placed on the primary screen as the entry says, with its
        /// MainWidget showing the page its settings saved (the custom layout page otherwise); null for no entry.
        /// </summary>
        public static LayoutWindow GetWindowByData(MultiScreenWindowModel model)
        {
            if (model == null)
            {
                return null;
            }
            var area = ScreenHelper.GetDpiAdaptiveWorkingAreaFromPoint(System.Drawing.Point.Empty);
            var window = LayoutWindowManager.MakeLayoutWindow(model.ID, model.IsPrimary);
            window.Content = new MainWidget();
            window.MainWidget.GotoPage(window.WindowConfig.GetPageName(PageNames.FuturesDiyPage), null);
            window.WindowStartupLocation = WindowStartupLocation.Manual;
            window.Left = area.X + model.Left;
            window.Top = area.Y + model.Top;
            window.Width = model.Width;
            window.Height = model.Height;
            if (!string.IsNullOrEmpty(model.Name))
            {
                window.Title = model.Name;
            }
            if (Enum.TryParse(model.WindowState, out WindowState state))
            {
                window.WindowState = state;
            }
            return window;
        }

        /// <summary>
        /// The picture of the exit advertisement, downloaded at login for the exit dialog; null
        /// while there is none.
        /// </summary>
        public static string ExitImagePath { get; private set; }

        /// <summary>
        /// Downloads the exit advertisement's picture (AdOperationType.qhtprotuichu) into
        /// users\AdImage beside the program; no advertisement or a failed download leaves none.
        /// </summary>
        public static async Task InitExitImageAsync()
        {
            var info = AppService.GetService<IAdOperationService>().GetAdOperation(AdOperationType.qhtprotuichu);
            if (string.IsNullOrEmpty(info?.ImageUrl))
            {
                return;
            }
            try
            {
                string folder = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", "AdImage");
                System.IO.Directory.CreateDirectory(folder);
                string path = System.IO.Path.Combine(folder, "exit_" + info.Id + System.IO.Path.GetExtension(new Uri(info.ImageUrl).AbsolutePath));
                using (var client = new System.Net.Http.HttpClient())
                {
                    var bytes = await client.GetByteArrayAsync(info.ImageUrl).ConfigureAwait(false);
                    System.IO.File.WriteAllBytes(path, bytes);
                }
                ExitImagePath = path;
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError("InitExitImageAsync: " + ex.Message);
            }
        }

        /// <summary>
        /// After the project's windows open: the update notice of this version, when the launcher
        /// found an update, over the main window. The launcher's stand-in finds none, so the main
        /// window is only brought to the front.
        /// </summary>
        public static void ShowCurrentUpdateWindow(Window owner)
        {
            owner?.Activate();
        }
    }
}
