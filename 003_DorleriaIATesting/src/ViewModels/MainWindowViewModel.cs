/*
 * Holds the main window's busy flag and derives the mouse cursor from it: busy shows the wait
 * cursor, idle the arrow.
 */
using System.Windows.Input;
using Dorleria.Toolkit.MVVM;

namespace Dorleria.IA_Testing.ViewModels
{
    internal class MainWindowViewModel : ViewModelBase
    {
        #region Fields

        private bool m_isBusy;

        #endregion

        #region Properties

        public bool IsBusy
        {
            get => m_isBusy;
            // The extra callback raises a change for Cursor too, because Cursor is computed from
            // this flag and has no notification of its own.
            set => UpdateProperty(() => IsBusy, ref m_isBusy, value, () =>
            {
                OnPropertyChanged(() => Cursor);
            });
        }

        public Cursor Cursor => m_isBusy ? Cursors.Wait : Cursors.Arrow; 

        #endregion

        #region Constructors

        public MainWindowViewModel()
        {
        }

        #endregion
    }
}
