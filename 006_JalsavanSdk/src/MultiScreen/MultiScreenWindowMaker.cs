using System.Windows;
using Flight.Base;
using Jalsavan.Sdk;
using Privotec.Interface;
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
        /// The layout window of the entry, placed on the primary screen as the entry says; null for no entry.
        /// </summary>
        public static LayoutWindow GetWindowByData(MultiScreenWindowModel model)
        {
            if (model == null)
            {
                return null;
            }
            var area = ScreenHelper.GetDpiAdaptiveWorkingAreaFromPoint(System.Drawing.Point.Empty);
            var window = LayoutWindowManager.MakeLayoutWindow(model.ID, model.IsPrimary);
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
    }
}
