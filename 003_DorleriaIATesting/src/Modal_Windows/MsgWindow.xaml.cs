/*
 * Shows message boxes in three styles: modal information and question dialogs that return the
 * button pressed, and a modeless progress window with no buttons. Every Show overload ends in the
 * six-argument Show, which reruns itself on the application dispatcher when called from another
 * thread. The progress window is kept in a static field so that Close can shut it later.
 */
using Dorleria.NetExam.Common;
using Dorleria.Toolkit.WPF;
using Dorleria.Toolkit.Localization;
using Dorleria.Toolkit.WPF.Localization;
using System;
using System.Windows;
using System.Windows.Input;

namespace Dorleria.IA_Testing.Modal_Windows
{
    public partial class MsgWindow
    {
        /// <summary>
        /// Holds only the latest progress window, because each new one replaces the reference;
        /// modal dialogs are never stored here.
        /// </summary>
        private static MsgWindow s_wnd;
        public MsgWindow()
        {
            InitializeComponent();
        }

        public static bool? Show(Window owner, string msg, string title = "", EMsgWindowType msgType = EMsgWindowType.Informaton)
        {
            return Show(owner, msg, "", "", title, msgType);
        }

        public static bool? Show(Window owner, string msg, string yes, string no, string title = "", EMsgWindowType msgType = EMsgWindowType.Informaton)
        {
            var dispatcher = Application.Current.Dispatcher;
            // Off the UI thread, the call is repeated synchronously on the dispatcher and its
            // result is returned, so worker threads can show dialogs as well.
            if (!dispatcher.CheckAccess())
            {
                bool? result = null;
                dispatcher.Invoke(() =>
                {
                    result = Show(owner, msg, yes, no, title, msgType);
                });
                return result;
            }
            MsgWindow msgWindow = new MsgWindow();
            // Without an explicit owner, the main window becomes the owner only when it exists and
            // is visible; otherwise the box has no owner, for example during startup.
            if (owner == null)
            {
                var mainWindow = Application.Current.MainWindow;
                if(mainWindow != null && mainWindow.Visibility == Visibility.Visible)
                {
                    msgWindow.Owner = mainWindow;
                }
            }
            else
            {
                msgWindow.Owner = owner;
            }

            msgWindow.tbText.Text = msg;
            switch (msgType)
            {
                // Yes and no keep their default captions unless non-empty labels are given; the
                // overloads without labels pass empty strings.
                case EMsgWindowType.Question:
                    msgWindow.btn_ok.Visibility = Visibility.Collapsed;
                    if (yes.Length > 0)
                        msgWindow.btn_yes.Content = yes;
                    if (no.Length > 0)
                        msgWindow.btn_no.Content = no;
                    break;
                case EMsgWindowType.Informaton:
                    msgWindow.btn_yes.Visibility = Visibility.Collapsed;
                    msgWindow.btn_no.Visibility = Visibility.Collapsed;
                    break;
                case EMsgWindowType.Progress:
                    msgWindow.btn_yes.Visibility = Visibility.Collapsed;
                    msgWindow.btn_no.Visibility = Visibility.Collapsed;
                    msgWindow.btn_ok.Visibility = Visibility.Collapsed;
                    msgWindow.btn_close.Visibility = Visibility.Collapsed;
                    break;
            }

            // A progress window is shown modeless, so Show returns true at once instead of waiting
            // for a dialog result.
            if (msgType == EMsgWindowType.Progress)
            {
                msgWindow.gridContent.RowDefinitions.RemoveAt(1);
                msgWindow.Show();
                s_wnd = msgWindow;
                return true;
            }

            // Blocks until the window closes; the yes and OK buttons set true, and no and close
            // set false.
            return msgWindow.ShowDialog();
        }

        public static bool? Show(Window owner, LocalizableString text, LocalizableString title = null, EMsgWindowType msgType = EMsgWindowType.Informaton)
        {
            // Converts the localized text to a string; a null title becomes an empty one.
            return Show(owner, text.ToString(), title?.ToString() ?? "", msgType);
        }

        public static bool? Show(LocalizableString text, LocalizableString title = null, EMsgWindowType msgType = EMsgWindowType.Informaton)
        {
            return Show(text.ToString(), title?.ToString() ?? "", msgType);
        }

        public static bool? Show(string msg, string title = "", EMsgWindowType msgType = EMsgWindowType.Informaton)
        {
            return Show(null, msg, title, msgType);
        }

        public static void Close()
        {
            // Marshalled like Show, since a worker thread that showed the progress window may
            // close it too.
            Application.Current.Dispatcher.Invoke(() => ((Window)s_wnd)?.Close());
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void btn_close_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void btn_yes_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void btn_no_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
