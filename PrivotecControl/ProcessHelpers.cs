using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace PrivotecControl
{
    /// <summary>
    /// Starting the installed program from the installer.
    /// </summary>
    public static class ProcessHelpers
    {
        /// <summary>
        /// True when the installer runs elevated, as an administrator.
        /// </summary>
        public static bool IsAdmin()
        {
            // The token identity is disposed once the role check is done.
            using (var identity = WindowsIdentity.GetCurrent())
            {
                return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
            }
        }

        /// <summary>
        /// Starts a program with the rights of the signed-in user rather than the elevated installer's:
        /// the desktop's shell (explorer) runs it through its Shell.Application object. Throws when
        /// the shell can't be reached (no desktop shell running).
        /// </summary>
        public static void ExecuteProcessUnElevated(string process, string args, string currentDirectory)
        {
            const int SWC_DESKTOP = 8;
            const int SWFO_NEEDDISPATCH = 1;
            const uint SVGIO_BACKGROUND = 0;
            const int SW_SHOWNORMAL = 1;
            // The shell-windows object comes from the running desktop shell. The program is later
            // started through that shell, not through this process.
            var shellWindows = (IShellWindows)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("9BA05972-F6A8-11CF-A442-00A0C90A8F39")));
            // Location 0 together with SWC_DESKTOP asks for the desktop window itself.
            // locationRoot is not used.
            object location = 0; // CSIDL_DESKTOP
            object locationRoot = null;
            // SWFO_NEEDDISPATCH makes the shell return an IDispatch, which is why the declaration
            // marshals the result that way. The window handle is not used.
            var desktop = (IShellServiceProvider)shellWindows.FindWindowSW(ref location, ref locationRoot, SWC_DESKTOP, out _, SWFO_NEEDDISPATCH);
            var topLevelBrowser = new Guid("4C96BE40-915C-11CF-99D3-00AA004AE837");
            var shellBrowserId = typeof(IShellBrowser).GUID;
            // The desktop is asked as a service provider for its top-level browser. The second
            // GUID is the interface wanted back.
            var browser = (IShellBrowser)desktop.QueryService(ref topLevelBrowser, ref shellBrowserId);
            var dispatchId = new Guid("00020400-0000-0000-C000-000000000046");
            // SVGIO_BACKGROUND asks for the view's background object, not for a selected item. The
            // object is requested as IDispatch and used late-bound from here on.
            dynamic folderView = browser.QueryActiveShellView().GetItemObject(SVGIO_BACKGROUND, ref dispatchId);
            dynamic shell = folderView.Application;
            // An empty verb runs the file's default verb. SW_SHOWNORMAL shows its window normally.
            shell.ShellExecute(process, args, currentDirectory, string.Empty, SW_SHOWNORMAL);
            // The line is logged only after ShellExecute returns. Any failure above throws before
            // it.
            Helps.OutPut($"ExecuteProcessUnElevated {process}");
        }

        /// <summary>
        /// Starts a program in its folder with the installer's own rights; a failure is logged.
        /// </summary>
        public static void LauncherProcess(string process, string currentDirectory)
        {
            try
            {
                // With UseShellExecute set, a path that is not an executable opens in its
                // associated program.
                Process.Start(new ProcessStartInfo(process) { WorkingDirectory = currentDirectory, UseShellExecute = true });
                Helps.OutPut($"LauncherProcess {process}");
            }
            catch (Exception ex)
            {
                // Unlike ExecuteProcessUnElevated, this method logs a failure instead of throwing.
                Helps.OutPut($"LauncherProcess {process} error: {ex.Message}");
            }
        }

        // Shell COM interfaces, declared up to the last method called; the other slots keep the
        // vtable order.
        [ComImport, Guid("85CB6900-4D95-11CF-960C-0080C7F4EE85"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
        private interface IShellWindows
        {
            /// <summary>
            /// COM import interfaces cannot take slots from a base interface. Each placeholder here
            /// must never be called, because its signature is not the real one.
            /// </summary>
            void Count();
            void Item();
            void NewEnum();
            void Register();
            void RegisterPending();
            void Revoke();
            void OnNavigate();
            void OnActivated();
            /// <summary>
            /// FindWindowSW must stay the ninth method declared.
            /// </summary>
            [return: MarshalAs(UnmanagedType.IDispatch)]
            object FindWindowSW([MarshalAs(UnmanagedType.Struct)] ref object location, [MarshalAs(UnmanagedType.Struct)] ref object locationRoot, int windowClass, out int hwnd, int options);
        }

        [ComImport, Guid("6D5140C1-7436-11CE-8034-00AA006009FA"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IShellServiceProvider
        {
            [return: MarshalAs(UnmanagedType.IUnknown)]
            object QueryService(ref Guid service, ref Guid riid);
        }

        [ComImport, Guid("000214E2-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IShellBrowser
        {
            /// <summary>
            /// GetWindow and ContextSensitiveHelp are the base interface's methods and are declared
            /// first for that reason.
            /// </summary>
            void GetWindow();
            void ContextSensitiveHelp();
            void InsertMenusSB();
            void SetMenuSB();
            void RemoveMenusSB();
            void SetStatusTextSB();
            void EnableModelessSB();
            void TranslateAcceleratorSB();
            void BrowseObject();
            void GetViewStateStream();
            void GetControlWindow();
            void SendControlMsg();
            /// <summary>
            /// QueryActiveShellView must stay the thirteenth method declared.
            /// </summary>
            IShellView QueryActiveShellView();
        }

        [ComImport, Guid("000214E3-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IShellView
        {
            /// <summary>
            /// GetWindow and ContextSensitiveHelp are the base interface's methods and are declared
            /// first for that reason.
            /// </summary>
            void GetWindow();
            void ContextSensitiveHelp();
            void TranslateAccelerator();
            void EnableModeless();
            void UIActivate();
            void Refresh();
            void CreateViewWindow();
            void DestroyViewWindow();
            void GetCurrentInfo();
            void AddPropertySheetPages();
            void SaveViewState();
            void SelectItem();
            /// <summary>
            /// GetItemObject must stay the thirteenth method declared.
            /// </summary>
            [return: MarshalAs(UnmanagedType.IUnknown)]
            object GetItemObject(uint item, ref Guid riid);
        }
    }
}
