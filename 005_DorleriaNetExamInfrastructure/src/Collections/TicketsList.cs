using System.Collections.ObjectModel;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

namespace Dorleria.NetExam.Infrastructure.Collections
{
    /// <summary>
    /// The instructor's own tickets, bound as a XAML resource.
    /// </summary>
    public class TicketsList : ObservableCollection<Ticket>
    {
    }
}
