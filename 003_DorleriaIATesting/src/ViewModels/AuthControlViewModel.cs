/*
 * Holds the instructor accounts for the login screen, adds new accounts and checks the selected
 * account's typed password. The constructor loads every instructor from the injected service once
 * and wraps each one in an AuthViewModel that points back here. Creating an account hashes its
 * password, inserts and saves it through the service, then adds it to the shared list.
 * Authenticating compares the selected account's stored password with the typed one and raises a
 * change for the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using Dorleria.NetExam.Infrastructure.EF.Shared.Services;
using Dorleria.Toolkit.Collections;
using Dorleria.Toolkit.Extensions;
using Dorleria.Toolkit.MVVM;
using Dorleria.Toolkit.WPF;

namespace Dorleria.IA_Testing.ViewModels
{
    internal class AuthControlViewModel : ViewModelBase
    {
        #region Fields

        private readonly AsyncObservableCollection<AuthViewModel> m_authViewModels;

        private readonly LambdaCommand m_createUser;
        private readonly LambdaCommand m_authentificate;

        private AuthViewModel m_selectedUser;
        private readonly IInstructorService m_instructorService;

        #endregion

        #region Construtors

        public AuthControlViewModel(IInstructorService instructorService)
        {
            m_instructorService = instructorService;
            m_authViewModels = new AsyncObservableCollection<AuthViewModel>(instructorService.SelectAll()
                .Select(x => new AuthViewModel(this, x)));

            // Enabled only for an AuthViewModel argument that is not already in Users, so the same
            // instance is not inserted twice.
            m_createUser = new LambdaCommand((o) =>
                                            {
                                                var viewModel = o as AuthViewModel;
                                                // The password is hashed in place before insertion,
                                                // so both the saved record and this listed view
                                                // model hold the hash that Matches later checks
                                                // against.
                                                viewModel.Password = InstructorPassword.Hash(viewModel.Password);
                                                m_instructorService.Insert(viewModel, saveAutomatically: true);
                                                m_authViewModels.Add(viewModel);
                                            }, (o) => o as AuthViewModel is AuthViewModel x && !Users.Contains(x));

            m_authentificate = new LambdaCommand((o) =>
                                            {
                                                // No selected user gives false; the change is raised
                                                // by hand because the setter is a plain private one.
                                                IsAuthentificated = SelectedUser is AuthViewModel x && InstructorPassword.Matches(x.Password, x.SpecifiedPassword);
                                                OnPropertyChanged(() => IsAuthentificated);
                                            });
        }

        #endregion


        #region Properties

        public AuthViewModel SelectedUser
        {
            get => m_selectedUser;
            set => UpdateProperty(() => SelectedUser, ref m_selectedUser, value);
        }

        public bool IsAuthentificated { get; private set; }

        public ICollection<AuthViewModel> Users => m_authViewModels;

        #endregion

        #region Commands

        public System.Windows.Input.ICommand CreateUser => m_createUser;
        public System.Windows.Input.ICommand Authentificate => m_authentificate;

        #endregion
    }
}
