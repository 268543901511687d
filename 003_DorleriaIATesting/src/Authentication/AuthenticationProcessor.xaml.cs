/*
 * Lists instructors from the database, lets the user add, edit or delete them, and checks the
 * typed password before signing one in. Password boxes report their text into CurrentPasw. The
 * visible box is tracked in m_currentBox so that a selection change can prefill a saved password.
 * A correct sign-in records the instructor in ClientContext, saves changes and raises OnSuccess.
 * Each change to instructors reloads the list.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Dorleria.Toolkit.Extensions;
using Dorleria.Toolkit.WPF.Extensions;
using Dorleria.IA_Testing.Modal_Windows;
using Dorleria.NetExam.Infrastructure.EF.Shared.Services;
using Unity;
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

namespace Dorleria.IA_Testing.Authentication
{
    internal partial class AuthenticationProcessor : UserControl
    {
        /// <summary>
        /// This is Unity's property-injection marker. The BuildUp call in the constructor comes
        /// before UpdateItemsSource, which is the first use of this service.
        /// </summary>
        [Dependency]
        public IInstructorService InstructorService { get; set; }

        public event EventHandler OnSuccess;
        private void ExecuteOnSuccess()
        {
            OnSuccess?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Raised when the user gives up signing in.
        /// </summary>
        public event EventHandler OnCancel;
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            OnCancel?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Holds the password box that most recently became visible. It stays null until one does,
        /// and selection changes are ignored until then.
        /// </summary>
        private PasswordBox m_currentBox;
        private string CurrentPasw { get; set; }

        /// <summary>
        /// Holds the boxes already handled on a selection change, so a saved password is written
        /// into a given box only the first time.
        /// </summary>
        private readonly List<PasswordBox> m_paswBoxs = new List<PasswordBox>();

        public AuthenticationProcessor()
        {
            this.BuildUp();
            InitializeComponent();

            // Database access is skipped in the designer. Anything that escapes UpdateItemsSource
            // is swallowed so the control still finishes constructing.
            if (!this.IsInDesignMode())
            {
                try
                {
                    UpdateItemsSource();
                }
                catch
                {
                }
            }
        }


        private void UpdateItemsSource()
        {
            try
            {
                // Clearing the source first makes the list drop its old items before the reloaded
                // collection is bound.
                InstructorsListView.ItemsSource = null;
                InstructorsListView.ItemsSource = InstructorService.SelectAll().Wrap();
            }
            catch
            {
                // A failed load reports a database connection problem and then shuts the whole
                // application down.
                MsgWindow.Show(Window.GetWindow(this), "Ошибка при подключении к базе данных. Проверьте наличие базы данных в корневом каталоге программы.\n"
                    , "", EMsgWindowType.Informaton);

                Application.Current.Shutdown();
            }
            
        }

        private void NewUserButton_Click(object sender, RoutedEventArgs e)
        {
            var window = new NewInstructorWindow()
            {
                DataContext = new Instructor(),
                Owner = AuthenticationForm.Current
            };
            if (window.ShowDialog().GetValueOrDefault())
                newInstructorControl_OnBtnCreateClick(window);
        }

        /// <summary>
        /// An instructor with a non-empty Id is treated as existing: Store receives its stored
        /// value and the typed password, and the tracked entity is saved. Otherwise the instructor
        /// gets a fresh Guid and a hashed password and is inserted, and insert errors are shown to
        /// the user.
        /// </summary>
        private void newInstructorControl_OnBtnCreateClick(NewInstructorWindow newInstructorControl)
        {
            var instructor = (Instructor)newInstructorControl.DataContext;
            if (instructor.Id != Guid.Empty)
            {
                instructor.Password = InstructorPassword.Store(instructor.Password, newInstructorControl.passwordBox.Password);
                InstructorService.SaveChanges();
                UpdateItemsSource();
                return;
            }
            try
            {
                instructor.Id = Guid.NewGuid();
                instructor.Password = InstructorPassword.Hash(newInstructorControl.passwordBox.Password);
                InstructorService.Insert(instructor, true);
                UpdateItemsSource();
            }
            catch (Exception e)
            {
                MsgWindow.Show(AuthenticationForm.Current, e.Message, "", EMsgWindowType.Informaton);
            }
        }

        private void BtnEnter(object sender, RoutedEventArgs e)
        {
            // Nothing happens when no instructor is selected. Because && binds tighter than ||,
            // the check passes when the password matches, or when the instructor keeps a saved
            // password and the box holds exactly the stored value.
            if (InstructorsListView.SelectedItem is Instructor instructor)
            {
                // A saved password comes back into the box as it is stored.
                if (InstructorPassword.Matches(instructor.Password, CurrentPasw) || instructor.SavePassword == 1 && instructor.Password == CurrentPasw)
                {
                    // Setting the Id before OnSuccess lets later readers, such as the ticket-list
                    // converter, filter by the signed-in instructor.
                    ClientContext.CurrentInstructorId = instructor.Id;
                    Visibility = Visibility.Collapsed;
                    // A plain password of an older database is stored hashed from now on.
                    if (!InstructorPassword.IsHashed(instructor.Password))
                        instructor.Password = InstructorPassword.Hash(CurrentPasw);
                    InstructorService.SaveChanges();
                    ExecuteOnSuccess();
                    return;
                }
                MsgWindow.Show(AuthenticationForm.Current, "Пароль введен неверно.", "", EMsgWindowType.Informaton);
            }
        }

        private void InPaswChange(object sender, RoutedEventArgs e)
        {
            CurrentPasw = (sender as PasswordBox).Password;
        }

        /// <summary>
        /// When a box becomes visible, it becomes the current box and CurrentPasw is reloaded from
        /// its contents.
        /// </summary>
        private void tbPasw_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((sender as PasswordBox).IsVisible)
            {
                m_currentBox = sender as PasswordBox;
                CurrentPasw = m_currentBox.Return(x => x.Password, null);
            }
        }

        private void instructorsListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_currentBox != null)
            {
                var isnt = InstructorsListView.SelectedItem as Instructor;
                if (isnt != null)
                {
                    // With a saved password, the stored value is copied into the box once. Without
                    // one, the box is only marked as handled, so a later selection of a
                    // saved-password instructor will not fill it.
                    if (isnt.SavePassword == 1)
                    {
                        if (!m_paswBoxs.Contains(m_currentBox))
                        {
                            m_currentBox.Password = isnt.Password;
                            m_paswBoxs.Add(m_currentBox);
                        }
                    }
                    else
                        m_paswBoxs.Add(m_currentBox);
                }
            }
        }

        private void DelUser_Click(object sender, RoutedEventArgs e)
        {
            if (InstructorsListView.SelectedItem is Instructor instructor)
            {
                // Deletion is refused while the instructor has any group links. Otherwise the user
                // must confirm before the delete and the reload.
                if(instructor.InstructorsToGroupsLinks.Any())
                {
                    MsgWindow.Show(AuthenticationForm.Current, "Невозможно удаление инструктора, если у него есть группы. Необходимо сначала удалить группы."
                    , "", EMsgWindowType.Informaton);
                    return;
                }
                if (MsgWindow.Show(AuthenticationForm.Current, "Вы действительно хотите удалить инструктора?", "Удаление", EMsgWindowType.Question).GetValueOrDefault())
                {
                    InstructorService.Delete(instructor, true);
                    UpdateItemsSource();
                }
            }
        }

        private void EditUser_Click(object sender, RoutedEventArgs e)
        {
            if (InstructorsListView.SelectedItem != null)
            {
                var window = new NewInstructorWindow()
                {
                    DataContext = InstructorsListView.SelectedItem,
                    Owner = AuthenticationForm.Current
                };
                // Both boxes start with the stored password value, so confirming without typing
                // passes that value on to Store.
                window.confirmationBox.Password = window.passwordBox.Password = (InstructorsListView.SelectedItem as Instructor).Return(x => x.Password, null);

                if (window.ShowDialog().GetValueOrDefault())
                    newInstructorControl_OnBtnCreateClick(window);
            }
        }

        private void tbPasw_GotFocus(object sender, RoutedEventArgs e)
        {
            // Selecting all text on focus lets the user overwrite a visible box by typing.
            if (sender is PasswordBox && (sender as PasswordBox).Visibility == Visibility.Visible)
            {
                (sender as PasswordBox).Focus();
                (sender as PasswordBox).SelectAll();
            }
        }
    }
}
