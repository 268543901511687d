/*
 * Hosts the sign-in dialog. The constructor records the newest instance, which other code reads
 * through Current to own its dialogs. Success or cancel notifications become DialogResult true or
 * false, which closes the window and becomes the ShowDialog result.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Dorleria.IA_Testing.Authentication
{
    public partial class AuthenticationForm : Window
    {
        private static AuthenticationForm ThisWindow { get; set; }
        public static AuthenticationForm Current => ThisWindow;
        public AuthenticationForm()
        {
            InitializeComponent();

            ThisWindow = this;
        }

        private void AuthenticationProcessor_OnSuccess(object sender, System.EventArgs e) => DialogResult = true;
        private void AuthenticationProcessor_OnCancel(object sender, System.EventArgs e) => DialogResult = false;

        #region Кнопки закрытия и сворачивания окна
        private void CloseAuthorisationWnd(object sender, RoutedEventArgs e) => Close();
        private void MinAuthorisationWnd(object sender, RoutedEventArgs e) => WindowState = WindowState.Minimized;
        #endregion

        /// <summary>
        /// Pressing and dragging the border moves the window.
        /// </summary>
        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) => DragMove();
    }
}
