using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace DraveLia.MyProjectName
{
    /// <summary>
    /// Window chrome shared by the report and employee windows.
    /// </summary>
    public static class WindowHelper
    {
        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x80000;
        private const int WS_MINIMIZEBOX = 0x20000;
        private const int WS_MAXIMIZEBOX = 0x10000;

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// Keeps the system menu and the minimize, maximize and close buttons in the title bar.
        /// Call it once the window has its handle (SourceInitialized).
        /// </summary>
        public static void SetWindowStyle(Window window)
        {
            var handle = new WindowInteropHelper(window).Handle;
            SetWindowLong(handle, GWL_STYLE, GetWindowLong(handle, GWL_STYLE) | WS_SYSMENU | WS_MINIMIZEBOX | WS_MAXIMIZEBOX);
        }
    }
}
