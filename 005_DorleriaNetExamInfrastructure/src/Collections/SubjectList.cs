using System.Collections.ObjectModel;
using Dorleria.NetExam.Infrastructure.Common.Data;

namespace Dorleria.NetExam.Infrastructure.Collections
{
    /// <summary>
    /// The themes of the image library, bound as a XAML resource.
    /// </summary>
    public class SubjectList : ObservableCollection<Theme>
    {
    }
}
