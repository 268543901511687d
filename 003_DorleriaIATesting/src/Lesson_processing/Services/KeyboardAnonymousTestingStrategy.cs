/*
 * Runs a keyboard testing control in anonymous mode. Starting the lesson shows the anonymous-name
 * field, hides the known-name field and goes straight to the Testing state, so no student is
 * picked beforehand.
 */
using Dorleria.IA_Testing.Lesson_processing.Controls.Testing;
using Dorleria.IA_Testing.Lesson_processing.Data;

namespace Dorleria.IA_Testing.Lesson_processing.Services
{
    class KeyboardAnonymousTestingStrategy : IKeyboardTestingStrategy
    {
        public void StartLesson(KeyboardLessonTestingControl control)
        {
            control.AnonymousStudentName.Visibility = System.Windows.Visibility.Visible;
            control.KnownStudentName.Visibility = System.Windows.Visibility.Hidden;
            control.TestingState = ETestingState.Testing;
        }
        public void OnStartTestingRequested(KeyboardLessonTestingControl control, IPerson person)
        {
            // The given person is ignored, so each start request goes through with null.
            control.ProcessStartingLessonForNextStudent(null);
        }
        public void OnStateChangedToTesting(KeyboardLessonTestingControl control)
        {
            control.AnonymousStudentName.Visibility = System.Windows.Visibility.Visible;
        }
    }
}
