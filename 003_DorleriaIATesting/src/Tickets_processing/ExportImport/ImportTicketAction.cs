/*
 * Outcome of importing a ticket: add it, a name error, or a missing category.
 */
namespace Dorleria.IA_Testing.Tickets_processing.ExportImport
{
    enum ImportTicketAction
    {
        Add,
        ErrorName,
        MissingCategory
    }
}
