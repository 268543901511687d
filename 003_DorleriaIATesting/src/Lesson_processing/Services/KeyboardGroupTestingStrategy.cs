/*
 * Runs a keyboard testing control in group mode, where a known student is picked before testing
 * starts. Starting the lesson puts the control in its register state, hides both name fields and
 * disables the stop-test panel. A later start request shows the known-name field and hands the
 * chosen Person to the control.
 */
using Dorleria.IA_Testing.Lesson_processing.Controls.Testing;
using Dorleria.IA_Testing.Lesson_processing.Data;
using NLog;
using System.Windows;

namespace Dorleria.IA_Testing.Lesson_processing.Services
{
    class KeyboardGroupTestingStrategy : IKeyboardTestingStrategy
    {
        private static readonly ILogger s_logger = LogManager.GetCurrentClassLogger();
        public void StartLesson(KeyboardLessonTestingControl control)
        {
            control.ToRegisterState();
            control.AnonymousStudentName.Visibility = Visibility.Hidden;
            control.KnownStudentName.Visibility = Visibility.Hidden;
            //In case of group testing, start testing should be possible only after someone started it from dialog
            control.StopTestButtonPanel.IsEnabled = false;
        }
        public void OnStartTestingRequested(KeyboardLessonTestingControl control, IPerson person)
        {
            control.KnownStudentName.Visibility = Visibility.Visible;
            // Only the concrete Person type is accepted; null or any other IPerson is logged and
            // dropped, with the known-name field already made visible.
            var chosenStudent = person as Person;
            if (chosenStudent == null)
            {
                s_logger.Warn("Candidate selection was not of type Person");
                return;
            }

            control.ProcessStartingLessonForNextStudent(chosenStudent);
        }
        public void OnStateChangedToTesting(KeyboardLessonTestingControl control)
        {
        }
    }
}
