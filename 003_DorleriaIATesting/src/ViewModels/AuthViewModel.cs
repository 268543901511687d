/*
 * Wraps one instructor record as an editable, change-notifying object for the login screen. Its
 * fields are copied from an Instructor when it is built, and every settable property raises a
 * change through UpdateProperty. An implicit conversion builds a new Instructor from those fields,
 * which is how the view model is handed to the instructor service on insert. SpecifiedPassword is
 * kept apart from Password: it holds what the user typed, while Password holds the stored value.
 */
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using Dorleria.Toolkit.Extensions;
using Dorleria.Toolkit.MVVM;
using System;
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.Toolkit.WPF;

namespace Dorleria.IA_Testing.ViewModels
{
    internal class AuthViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Back reference to the owning list view model; it is only stored here.
        /// </summary>
        private AuthControlViewModel m_authControlViewModel;

        /// <summary>
        /// Read-only; when it is Guid.Empty, each conversion to Instructor generates a new Guid,
        /// which is never written back to this field.
        /// </summary>
        private readonly Guid m_id;
        private string m_nick;
        private string m_lastName;
        private string m_firstName;
        private string m_midName;
        private string m_password;
        private bool m_savePassword;
        private int m_userType;
        private string m_jobTitle;
        private string m_jobStatus;
        private string m_workPlace;

        #endregion

        #region Constructors

        /// <summary>
        /// Starts from a fresh Instructor, so a new account takes that entity's defaults for every
        /// field.
        /// </summary>
        public AuthViewModel(AuthControlViewModel authControlViewModel) : this(authControlViewModel, new Instructor())
        {
        }

        public AuthViewModel(AuthControlViewModel authControlViewModel, Instructor instructor)
        {
            m_authControlViewModel = authControlViewModel;

            m_id = instructor.Id;
            m_nick = instructor.Nick;
            m_lastName = instructor.LastName;
            m_firstName = instructor.FirstName;
            m_midName = instructor.MidName;
            m_password = instructor.Password;
            // The entity stores the flag as an integer: 0 becomes false and any other value true,
            // and the conversion writes back 0 or 1, so a stored 2 returns as 1.
            m_savePassword = instructor.SavePassword == 0 ? false : true;
            m_userType = instructor.UserType;
            m_jobTitle = instructor.JobTitle;
            m_jobStatus = instructor.JobStatus;
            m_workPlace = instructor.WorkPlace;
        }

        #endregion

        #region Properties

        public Guid Id => m_id;

        public string Nick
        {
            get => m_nick;
            set => UpdateProperty(() => Nick, ref m_nick, value);
        }

        public string LastName
        {
            get => m_lastName;
            set => UpdateProperty(() => LastName, ref m_lastName, value);
        }

        public string FirstName
        {
            get => m_firstName;
            set => UpdateProperty(() => FirstName, ref m_firstName, value);
        }

        public string MidName
        {
            get => m_midName;
            set => UpdateProperty(() => MidName, ref m_midName, value);
        }

        public string Password
        {
            get => m_password;
            set => UpdateProperty(() => Password, ref m_password, value);
        }

        public bool SavePassword
        {
            get => m_savePassword;
            set => UpdateProperty(() => SavePassword, ref m_savePassword, value);
        }

        public int UserType
        {
            get => m_userType;
            set => UpdateProperty(() => UserType, ref m_userType, value);
        }

        public string JobTitle
        {
            get => m_jobTitle;
            set => UpdateProperty(() => JobTitle, ref m_jobTitle, value);
        }

        public string JobStatus
        {
            get => m_jobStatus;
            set => UpdateProperty(() => JobStatus, ref m_jobStatus, value);
        }

        public string WorkPlace
        {
            get => m_workPlace;
            set => UpdateProperty(() => WorkPlace, ref m_workPlace, value);
        }

        public static implicit operator Instructor(AuthViewModel viewModel)
        {
            // Copies every field into a new Instructor; SpecifiedPassword and the owner reference
            // are not part of the entity.
            return viewModel.Return(x => new Instructor
            {
                Id = x.m_id == Guid.Empty ? Guid.NewGuid() : x.m_id,
                Nick = viewModel.m_nick,
                LastName = viewModel.m_lastName,
                FirstName = viewModel.m_firstName,
                MidName = viewModel.m_midName,
                Password = viewModel.m_password,
                SavePassword = viewModel.m_savePassword == false ? 0 : 1,
                UserType = viewModel.m_userType,
                JobTitle = viewModel.m_jobTitle,
                JobStatus = viewModel.m_jobStatus,
                WorkPlace = viewModel.m_workPlace
            }, null);
        }

        /// <summary>
        /// Holds the password typed at login, which the authenticate command checks against
        /// Password.
        /// </summary>
        public string SpecifiedPassword
        {
            get => m_specifiedPassword;
            set => UpdateProperty(() => SpecifiedPassword, ref m_specifiedPassword, value);
        }

        private string m_specifiedPassword;

        #endregion
    }
}
