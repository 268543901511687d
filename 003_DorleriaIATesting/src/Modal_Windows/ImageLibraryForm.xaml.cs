using System.Windows;

namespace Dorleria.IA_Testing.Modal_Windows
{
    /// <summary>
    /// The image library on its own, opened from the main window; it closes when the library hides
    /// itself, as its select and cancel buttons do.
    /// </summary>
    public partial class ImageLibraryForm : Window
    {
        public ImageLibraryForm()
        {
            InitializeComponent();
        }

        private void imageLibrary_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (imageLibrary.Visibility != Visibility.Visible)
            {
                Close();
            }
        }
    }
}
