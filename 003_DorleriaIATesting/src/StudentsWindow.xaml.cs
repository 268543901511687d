/*
 * Code-behind for the students' window, which hosts three overlapping controls: an RC registrator,
 * an RC lesson control and a keyboard lesson control. Setting CurrentGroup refills the
 * registrator's list. IsRCRegistrationMode and ShowLesson choose the visible control, and
 * switching the mode also disconnects the control being left. Closing is cancelled and the window
 * collapsed instead, so it stays open and Current keeps finding it. ShowReportAtSteps,
 * ShuffleQuestions, QuestionTimeout, AfterAllAnwers and UseInstructorRC are plain settings this
 * class never reads.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Dorleria.IA_Testing.Input;
using Dorleria.IA_Testing.Lesson_processing;
using Dorleria.IA_Testing.Lesson_processing.Controls.Testing;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using Group = Dorleria.NetExam.Infrastructure.EF.Shared.Entities.Group;

namespace Dorleria.IA_Testing
{
    /// <summary>
    /// Окно с информацией для студентов
    /// </summary>
    public partial class StudentsWindow : Window
    {
        private Group m_currentGroup;


        public StudentsWindow()
        {
            InitializeComponent();
            // Any size change forces the window back to maximized, so it cannot stay restored at a
            // smaller size.
            SizeChanged += StudentsWindow_SizeChanged;
        }

        public Group CurrentGroup
        {
            get { return m_currentGroup; }
            set
            {
                // The field is set first because FillTheControlsByGroupInfo reads it.
                m_currentGroup = value;
                FillTheControlsByGroupInfo();
            }
        }


        public bool ShowReportAtSteps { get; set; }
        public bool ShuffleQuestions { get; set; }
        public int? QuestionTimeout { get; set; }

        public bool AfterAllAnwers { get; set; }

        public bool UseInstructorRC { get; set; }


        public bool IsRCRegistrationMode
        {
            // The mode is read from the registrator's visibility; once the window is hidden,
            // Window_IsVisibleChanged hides the registrator and this reads false.
            get { return registratorControl.Visibility == Visibility.Visible; }
            set
            {
                if (value)
                {
                    registratorControl.Visibility = Visibility.Visible;
                    rcLessonTesting.Visibility = Visibility.Hidden;
                    keyboardLessonTesting.Visibility = Visibility.Hidden;

                    // The lesson control's RC connection is dropped while registration runs.
                    rcLessonTesting.DisconnectFromRc();
                }
                else
                {
                    // Leaving registration mode always shows the RC lesson control, whatever the
                    // input type; ShowLesson picks by input type instead.
                    rcLessonTesting.Visibility = Visibility.Visible;
                    keyboardLessonTesting.Visibility = Visibility.Hidden;
                    registratorControl.Visibility = Visibility.Hidden;

                    registratorControl.DisconnectFromRC();
                }
            }
        }

        internal LessonTestingControlBase LessonControl
        {
            // Any input type other than Keyboard selects the RC control.
            get { return InputTypeService.Instance.CurrentInputType != EInputType.Keyboard ? rcLessonTesting : (LessonTestingControlBase)keyboardLessonTesting; }
        }

        internal Modal_Windows.RCRegistrator Registrator
        {
            get { return registratorControl; }
        }


        public static StudentsWindow Current
        {
            // First throws InvalidOperationException when no StudentsWindow exists; since closing
            // only collapses it, a created window stays in the list.
            get { return Application.Current.Windows.OfType<StudentsWindow>().First(); }
        }

        private void StudentsWindow_SizeChanged( object sender, SizeChangedEventArgs e )
        {
            WindowState = WindowState.Maximized;
        }

        private void FillTheControlsByGroupInfo()
        {
            // Without a group the registrator builds its list dynamically; with one, the list is
            // cleared and refilled with the group's students sorted by Name.
            if (m_currentGroup == null)
            {
                registratorControl.IsDynamicPersonList = true;
            }
            else
            {
                registratorControl.IsDynamicPersonList = false;
                registratorControl.RegistrationList.Clear();
                foreach (Student student in m_currentGroup.Students.OrderBy(s => s.Name))
                {
                    registratorControl.AddGroupMember(student);
                }
            }
        }

        public void ShowLesson()
        {
            registratorControl.Visibility = Visibility.Hidden;

            // Both controls share one cell, so the one not in use is hidden.
            var isKeyboard = InputTypeService.Instance.CurrentInputType == EInputType.Keyboard;
            keyboardLessonTesting.Visibility = isKeyboard ? Visibility.Visible : Visibility.Hidden;
            rcLessonTesting.Visibility = isKeyboard ? Visibility.Hidden : Visibility.Visible;
            Show();
        }

        private void Window_Closing( object sender, CancelEventArgs e )
        {
            if (IsRCRegistrationMode)
            {
                // Registration is ended before the window goes, so it is not left running unseen.
                Registrator.EndRegistration();
            }

            // Cancelling keeps the window object alive for reuse by Current and ShowLesson.
            e.Cancel = true;
            Visibility = Visibility.Collapsed;
        }


        private void Window_IsVisibleChanged( object sender, DependencyPropertyChangedEventArgs e )
        {
            // NewValue is a boxed bool, so Equals(false) fires only when the window has just
            // become invisible.
            if (e.NewValue.Equals(false))
            {
                rcLessonTesting.Visibility = Visibility.Hidden;
                keyboardLessonTesting.Visibility = Visibility.Hidden;
                registratorControl.Visibility = Visibility.Hidden;
            }
        }

        private void Button_Click( object sender, RoutedEventArgs e )
        {
            Hide();
        }

        private void Window_Loaded( object sender, RoutedEventArgs e )
        {
            // An owned window stays in front of its owner and is minimized with it.
            Owner = Application.Current.MainWindow;
        }
    }
}
