// Stand-in for the maker's Dorleria.Toolkit.WPF library (not served by any registry): calls into the
// Windows user interface library.
using System;
using System.Runtime.InteropServices;

namespace Dorleria.Toolkit.Win32
{
    public static class User32
    {
        private const int SwRestore = 9;

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindow(string className, string windowName);

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr window, int command);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr window);

        /// <summary>
        /// Brings the top-level window with this title to the front, restored; false when there is
        /// none.
        /// </summary>
        public static bool ActivateWindowByWindowName(string windowName)
        {
            var window = FindWindow(null, windowName);
            if (window == IntPtr.Zero)
            {
                return false;
            }

            ShowWindow(window, SwRestore);
            SetForegroundWindow(window);
            return true;
        }
    }
}
