using System.Collections.ObjectModel;
using Dorleria.NetExam.Infrastructure.Common.Data;

namespace Dorleria.NetExam.Infrastructure.Collections
{
    /// <summary>
    /// The category packs of the catalog, bound as a XAML resource.
    /// </summary>
    public class TicketCategoriesList : ObservableCollection<TransportCategoryPack>
    {
    }
}
