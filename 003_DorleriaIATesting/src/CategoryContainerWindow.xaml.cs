using Dorleria.IA_Testing.Shared.ViewModels;
using Dorleria.IA_Testing.Shared.Views;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Dorleria.IA_Testing
{
    /// <summary>
    /// Логика взаимодействия для CategoryContainerWindow.xaml
    /// </summary>
    public partial class CategoryContainerWindow : Window
    {
        public CategoryContainerWindow()
        {
            InitializeComponent(); 
        }

        /// <summary>
        /// If this window was opened from a MonolitiCategory owner, that owner is closed as well.
        /// A MainWindow owner is re-enabled.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // если держатель категорий вызван из моно, то mono выгружается
            var monoWindow = this.Owner as Window;
            if (monoWindow != null)
            {
                if (monoWindow.GetType() == typeof(MonolitiCategory))
                {

                    monoWindow.Close();
                }
            }
            if (Owner is MainWindow mainWindow)
            {
                mainWindow.IsEnabled = true;
            }
        }
        /// <summary>
        /// Автоматически меняет заголовок окна при загрузке категории
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>

        private void TabControl_LayoutUpdated(object sender, EventArgs e)
        {

            // Runs on every layout pass, so the title is kept in step with whichever tab is
            // selected. Any error is logged and swallowed so layout is never interrupted.
            try
            {
                var f = ((sender as TabControl).SelectedContent as Frame);
                if (null != f && f.Content != null)
                {
                    // получаем вьюшку категориии
                    var e1 = f.Content as CategoryView;
                    if (null != e1)
                    {
                        // получаем вью модель
                        var vm = e1.DataContext as CategoryViewModel;
                        if (null != vm)
                        {
                            // The title changes only when the selected tab holds a Frame showing a
                            // CategoryView whose DataContext is a CategoryViewModel.
                            this.Title = vm.Category.Title + " экзамена";
                        }
                    }
                }
            }
            catch(Exception ex) { NLoggerWrapper.Exception(ex); }
        }
    }
}
