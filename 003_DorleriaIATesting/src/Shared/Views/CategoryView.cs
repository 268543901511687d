using System.Windows.Controls;

namespace Dorleria.IA_Testing.Shared.Views
{
    /// <summary>
    /// The page of one category in CategoryContainerWindow; its DataContext is a
    /// CategoryViewModel.
    /// </summary>
    public class CategoryView : UserControl
    {
    }
}
