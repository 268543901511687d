using System.Collections.ObjectModel;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

namespace Dorleria.NetExam.Infrastructure.Collections
{
    /// <summary>
    /// The students of a group, bound as a XAML resource.
    /// </summary>
    public class StudentsList : ObservableCollection<Student>
    {
    }
}
