/*
 * Collects a new instructor's login, password and names into the Instructor object held in
 * DataContext. The create handler runs its checks in a fixed order and stops at the first failure,
 * showing a message and focusing the offending box. Only when every check passes does it commit
 * the window's BindingGroup and close with DialogResult true, while cancel closes with false.
 * Focus handlers select a box's whole content on entry, and pressing the left button on the bound
 * element drags the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Dorleria.IA_Testing.Modal_Windows;
using Dorleria.Toolkit.Annotations;
using Dorleria.NetExam.Infrastructure.EF.Shared.Services;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using Unity;
using System.Diagnostics;

namespace Dorleria.IA_Testing.Authentication
{
    /// <summary>
    /// Логика взаимодействия для NewInstructorWindow.xaml
    /// </summary>
    internal partial class NewInstructorWindow : Window
    {
        /// <summary>
        /// Runs as focus is about to leave an element in this window, writing the new target to the
        /// trace output before the base class continues normal focus handling.
        /// </summary>
        protected override void OnPreviewLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            Trace.WriteLine("Focus moved to " + e.NewFocus);
            base.OnPreviewLostKeyboardFocus(e);
        }

        public NewInstructorWindow()
        {
            // Called before InitializeComponent, so whatever it sets is in place before the XAML
            // is loaded.
            this.BuildUp();

            InitializeComponent();
        }



        /// <summary>
        /// Unity property-injection point; createButton_Click calls it without a null check, so it
        /// must be set before the create button is used.
        /// </summary>
        [Dependency]
        [PublicAPI]
        public IInstructorService InstructorService { get; set; }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void createButton_Click(object sender, RoutedEventArgs e)
        {
            // DataContext must hold an Instructor; its Id is passed with the login text to
            // UserExists.
            Instructor instructor = (Instructor)DataContext;
            if (loginBox.Text.Trim() == string.Empty)
            {
                MsgWindow.Show(AuthenticationForm.Current, "Введите логин инструктора.", "", EMsgWindowType.Informaton);
                loginBox.Focus();
                return;
            }
            // Checked before the password fields so a taken login is reported first; UserExists
            // itself ignores surrounding spaces and case.
            if (InstructorService.UserExists(loginBox.Text, instructor.Id))
            {
                MsgWindow.Show(AuthenticationForm.Current, "Инструктор с таким логином уже существует.", "", EMsgWindowType.Informaton);
                loginBox.Focus();
                return;
            }

            // The password is not trimmed, so a password of only spaces passes this check.
            if (string.IsNullOrEmpty(passwordBox.Password))
            {
                MsgWindow.Show(AuthenticationForm.Current, "Введите пароль инструктора.", "", EMsgWindowType.Informaton);
                passwordBox.Focus();
                return;
            }

            if (passwordBox.Password != confirmationBox.Password)
            {
                MsgWindow.Show(AuthenticationForm.Current, "Подтверждение пароля введено неверно.", "", EMsgWindowType.Informaton);
                confirmationBox.Focus();
                return;
            }

            if (lastNameBox.Text.Trim() == string.Empty)
            {
                MsgWindow.Show(AuthenticationForm.Current , "Введите фамилию инструктора.", "", EMsgWindowType.Informaton);
                lastNameBox.Focus();
                return;
            }

            if (firstNameBox.Text.Trim() == string.Empty)
            {
                MsgWindow.Show(AuthenticationForm.Current, "Введите имя инструктора.", "", EMsgWindowType.Informaton);
                firstNameBox.Focus();
                return;
            }

            // Храним в памяти, Т.к. свойства модели должны быть актуальны для экрана аутентификакции.
            this.BindingGroup.CommitEdit();
            // Closing with true lets the caller read the committed Instructor.
            DialogResult = true;
        }

        private void txtBox_GotFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox && (sender as TextBox).Visibility == Visibility.Visible)
            {
                (sender as TextBox).Focus();
                (sender as TextBox).SelectAll();
            }
        }

        private void paswBox_GotFocus(object sender, RoutedEventArgs e)
        {
            if (sender is PasswordBox && (sender as PasswordBox).Visibility == Visibility.Visible)
            {
                (sender as PasswordBox).Focus();
                (sender as PasswordBox).SelectAll();
            }
        }

        private void UIElement_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
