/*
 * Kind of message window: information, question or progress display.
 */
namespace Dorleria.IA_Testing.Modal_Windows
{
    public enum EMsgWindowType
    {
        Informaton,
        Question,
        Progress,
    }
}
