/*
 * Code-behind for one student row. An edit toggle shows a name box whose save button commits the
 * rename, and a delete button asks for confirmation before removing the student. After either
 * change, the main window's group processor reloads the students list. Typed characters pass
 * through TextValidator.PreventCheeting before the text box gets them; when it strips something,
 * the filtered text replaces the input and a tooltip appears for three seconds.
 */
using Dorleria.IA_Testing.Modal_Windows;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using Dorleria.NetExam.Infrastructure.EF.Shared.Services;
using Dorleria.Toolkit.Localization;
using Dorleria.Toolkit.WPF;
using Unity;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
namespace Dorleria.IA_Testing.Groups_processing
{
    public partial class StudentContainer
    {
        /// <summary>
        /// Localized confirmation text and title, created with built-in Russian defaults.
        /// </summary>
        private readonly string m_deleteText =
            (string)LocalizableString.Create("StudentContainer.DeleteText", "Вы действительно хотите удалить курсанта и всю информацию, связанную с ним?");
        private readonly string m_deleteTitle =
            (string)LocalizableString.Create("StudentContainer.DeleteTitle", "Удаление курсанта");
        /// <summary>
        /// Setter of TextComposition.Text, obtained by reflection even if it is non-public, so
        /// UIElement_OnPreviewTextInput can rewrite the text being typed.
        /// </summary>
        public static readonly MethodInfo TextCompositionTextProperty =
                typeof(TextComposition).GetProperty("Text", BindingFlags.Public | BindingFlags.Instance).GetSetMethod(true);

        public StudentContainer()
        {
            this.BuildUp();
            this.InitializeComponent();
        }

        [Dependency]
        public IStudentService StudentService { get; set; }

        private void TextChanged(object sender, TextChangedEventArgs e)
        {
            this.CheckSaveButtonState();
        }

        private void CheckSaveButtonState()
        {
            // A name that is blank or only whitespace keeps save disabled.
            this.saveButton.IsEnabled = this.studentNameBox.Text.Trim().Length > 0;
        }

        private void editStudentButton_Checked(object sender, RoutedEventArgs e)
        {
            Student student = (Student)DataContext;
            this.studentNameBox.Text = student.Name;
            UiFunctions.SelectListViewItem(sender as FrameworkElement);
            // Setting Text above fires TextChanged, which enables save for any non-blank name;
            // disabling it afterwards keeps save off until the user actually edits.
            this.saveButton.IsEnabled = false;
        }

        private void saveButton_Click(object sender, RoutedEventArgs e)
        {
            Student st = DataContext as Student;
            st.Name = this.studentNameBox.Text;
            // The new name is written onto the bound entity and then committed through the
            // service's unit of work.
            StudentService.UnitOfWork.CommitTransaction();
            this.editStudentButton.IsChecked = false;
            // !КОСТЫЛЬ!
            MainWindow.Current.groupProcessor.UpdateStudentsList();
        }

        private void deleteButton_Click(object sender, RoutedEventArgs e)
        {
            if (!(DataContext is Student st)) return;
            bool? choice =
                MsgWindow.Show(Application.Current.MainWindow, this.m_deleteText, this.m_deleteTitle,
                EMsgWindowType.Question);
            // Only an explicit true continues; false or null cancels the delete.
            if (choice != true) return;

            this.StudentService.Delete(st, true);
            // !КОСТЫЛЬ!
            MainWindow.Current.groupProcessor.UpdateStudentsList();
        }

        private void studentNameBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // When the name box becomes visible, it takes focus with its text selected, so typing
            // replaces the old name.
            if (sender is TextBox && (sender as TextBox).Visibility == Visibility.Visible)
            {
                (sender as TextBox).Focus();
                (sender as TextBox).SelectAll();
            }
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.editStudentButton.IsChecked = false;
        }

        private void UIElement_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            string str = e.Text;

            // PreventCheeting returns true only when it removed characters, and leaves the
            // filtered string in str.
            if (TextValidator.PreventCheeting(ref str))
            {
                // Rewrites the composition's text, so the text box receives the filtered string
                // instead of the typed one.
                TextCompositionTextProperty.Invoke(e.TextComposition, new object[] { str });

                void ShowToolTip(string text)
                {
                    if (sender is TextBox tb)
                    {
                        if (tb.ToolTip != null && tb.ToolTip is ToolTip toolTip)
                        {
                            ToolTip castToolTip = toolTip;
                            castToolTip.PlacementTarget = (UIElement)(sender as Control);
                            castToolTip.IsOpen = true;
                            castToolTip.Content = LocalizationService.Instance.GetValueOrDefault("StudentContainer.RussianText", "Используйте кириллическую или латинскую раскладки клавиатуры!");
                            // Each rejected input starts its own timer, which closes the tooltip
                            // after three seconds and stops itself on that first tick.
                            DispatcherTimer timer = new DispatcherTimer();
                            timer.Interval = TimeSpan.FromSeconds(3);
                            timer.Tick += (o, args) =>
                            {
                                castToolTip.IsOpen = false;
                                timer.Stop();
                            };
                            timer.Start();
                        }
                    }

                }
                ShowToolTip(str);
            }
            else
            {
                // Valid input closes any warning tooltip that is still open.
                if (sender is TextBox tb)
                {
                    if (tb.ToolTip != null && tb.ToolTip is ToolTip toolTip)
                    {
                        ToolTip castToolTip = toolTip;
                        castToolTip.IsOpen = false;
                    }
                }
            }
        }
    }
}
