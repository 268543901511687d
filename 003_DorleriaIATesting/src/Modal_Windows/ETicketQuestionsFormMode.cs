/*
 * Whether the ticket and question form works on tickets or on questions.
 */
namespace Dorleria.IA_Testing.Modal_Windows
{
    public enum ETicketQuestionsFormMode
    {
        Tickets,
        Questions,
    }
}
