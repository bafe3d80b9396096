using System.Windows;
using Flight.Base;
using Jalsavan.Sdk;
using Privotec.Interface;
using Privotec.Util;

namespace Privotec.Sdk.MultiScreen
{
    /// <summary>
    /// The open windows as the current multi-screen project records them (platform type of
    /// Privotec.Sdk.MultiScreen, built in Jalsavan.Sdk, where the project and process services are
    /// reached).
    /// </summary>
    public static class MultiScreenProjectHelper
    {
        /// <summary>
        /// The window's entry: its id, title, primary flag, state, size and its place relative to the
        /// top-left corner of the screen it is on.
        /// </summary>
        public static MultiScreenWindowModel ConvertToWindowData(LayoutWindow window)
        {
            var area = ScreenHelper.GetDpiAdaptiveWorkingAreaFromPoint(new System.Drawing.Point((int)window.Left, (int)window.Top));
            return new MultiScreenWindowModel
            {
                ID = window.ID,
                Name = window.Title,
                IsPrimary = window.IsPrimary,
                Left = window.Left - area.X,
                Top = window.Top - area.Y,
                Width = window.Width,
                Height = window.Height,
                WindowState = window.WindowState.ToString(),
            };
        }

        /// <summary>
        /// Writes the windows open now (in every window process) into the current project, in its
        /// DefaultConfig folder where GetCurrentProject reads it; the first save makes the project.
        /// </summary>
        public static void SaveCurrentToProject()
        {
            var config = AppService.GetService<IMultiScreenProjectConfigService>();
            var project = config.GetCurrentProject() ?? new MultiScreenProjectModel();
            project.WindowsData = AppService.GetService<IProcessManageService>().GetAllWindowModels();
            project.LastUsedTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            config.SaveProjectModel(project, ProjectType.DefaultConfig.ToString());
        }
    }
}
