using System.Collections.ObjectModel;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

namespace Dorleria.NetExam.Infrastructure.Collections
{
    /// <summary>
    /// The answers of a question being edited, bound as a XAML resource.
    /// </summary>
    public class AnswersList : ObservableCollection<Answer>
    {
    }
}
