using System.Windows;

namespace Dorleria.IA_Testing.Shared.Views
{
    /// <summary>
    /// A window that owns a CategoryContainerWindow and closes with it.
    /// </summary>
    public class MonolitiCategory : Window
    {
    }
}
