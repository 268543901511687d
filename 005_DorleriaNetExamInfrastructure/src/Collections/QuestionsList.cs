using System.Collections.ObjectModel;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

namespace Dorleria.NetExam.Infrastructure.Collections
{
    /// <summary>
    /// The questions of a ticket being edited, bound as a XAML resource.
    /// </summary>
    public class QuestionsList : ObservableCollection<Question>
    {
    }
}
