/*
 * Two states of a testing session: testing itself, or registration.
 */
namespace Dorleria.IA_Testing.Lesson_processing.Data
{
    public enum ETestingState
    {
        Testing,
        Register,
    }
}
