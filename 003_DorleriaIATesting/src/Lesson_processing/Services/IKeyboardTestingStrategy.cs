/*
 * Strategy hooks for a keyboard lesson testing control: starting the lesson, handling a person's
 * request to start testing, and reacting when the state turns to testing.
 */
using Dorleria.IA_Testing.Lesson_processing.Controls.Testing;
using Dorleria.IA_Testing.Lesson_processing.Data;

namespace Dorleria.IA_Testing.Lesson_processing.Services
{
    interface IKeyboardTestingStrategy
    {
        void StartLesson(KeyboardLessonTestingControl control);
        void OnStartTestingRequested(KeyboardLessonTestingControl control, IPerson person);
        void OnStateChangedToTesting(KeyboardLessonTestingControl control);
    }
}
