/*
 * Binds people to RC device ids for a test session. While the control is visible it listens to
 * RCController events, and it stops listening when hidden. Data from a device either creates a
 * placeholder row (dynamic list mode) or is read as a person's code and binds that person to the
 * device. RegistrationList holds every candidate, and the "registrationInfo" resource collection
 * holds the rows shown on screen. The Add, Change and Revoke helpers keep that collection and
 * RegisteredItemsCount in step. An instructor device's command can fire Start_Click, which checks
 * the registrations before starting the selected test in MainWindow.
 */
using Dorleria.IA_Testing.Lesson_processing.Data;
using Dorleria.IA_Testing.RC_Controllers;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using Dorleria.NetExam.Infrastructure.EF.Shared.Services;
using Dorleria.Toolkit.Localization;
using Unity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;


namespace Dorleria.IA_Testing.Modal_Windows
{
    /// <summary>
    /// Логика взаимодействия для RCRegistrator.xaml
    /// </summary>
	public partial class RCRegistrator : UserControl
	{
        public RCRegistrator()
		{
		    this.BuildUp();
		    this.InitializeComponent();
			// Starts empty and is filled by AddGroupMember or, in dynamic mode, by incoming device
			// data.
			this.RegistrationList = new List<RCPersonRegistration>();
		}

	    /// <summary>
	    /// Unity property injection fills this; IsRegistrationComplited uses it to check that
	    /// registered people still exist as students.
	    /// </summary>
	    [Dependency]
	    public IStudentService StudentService { get; set; }

        /// <summary>
        /// When true, each new device gets its own placeholder row instead of matching pre-added
        /// group members, and ResetRegistrationList clears the list instead of unbinding entries.
        /// </summary>
        public bool IsDynamicPersonList { get; set; }

        /// <summary>
        /// A dependency property so the count can be bound. Add and Change raise it once per row,
        /// and Revoke lowers it once per matching row.
        /// </summary>
        public static readonly DependencyProperty RegisteredItemsCountProperty =
            DependencyProperty.Register(nameof(RegisteredItemsCount), typeof (int), typeof (RCRegistrator));

        /// <summary>
        /// Holds all candidates, whether registered or not; the displayed "registrationInfo"
        /// collection is a separate list built from it.
        /// </summary>
        internal List<RCPersonRegistration> RegistrationList { get; set; }

	    public int RegisteredItemsCount 
	    {
            get { return (int)GetValue(RegisteredItemsCountProperty); } 
            set { SetValue(RegisteredItemsCountProperty, value); }
	    }

	    /// <summary>
	    /// The getter has side effects. It removes registered entries whose Person.Id matches no
	    /// student and revokes their rows, but leaves Code -1 placeholders alone. Example: with two
	    /// registered entries, one of them missing from StudentService, that one is removed and the
	    /// result is still true.
	    /// </summary>
	    public bool IsRegistrationComplited
	    {
	        get
	        {
	            // ToList takes a snapshot, so Remove inside the loop does not break the
	            // enumeration.
	            foreach (var personReg in RegistrationList.Where(r => r.Person.IsRegistered).ToList())
	            {
                    // Code -1 marks dynamic placeholders, whose Id is a fresh Guid from RCPerson
                    // that would never match a student.
                    if (personReg.Person.Code == -1)
                        continue;

                    if (StudentService.Any(s => s.Id == personReg.Person.Id))  continue;

	                RevokeRegistrationFor(personReg);
                    RegistrationList.Remove(personReg);
                }

	            return RegistrationList.Any(r => r.Person.IsRegistered);
	        }
        }

		public void AddGroupMember(Student student)
		{
		    // Rcid -1 means no device is bound. The row only reaches the displayed collection when
		    // ResetRegistrationList copies RegistrationList into it.
		    var preg = new RCPersonRegistration
		    {
		        Person = new RCPerson
		        {
		            Id = student.Id,
		            Name = student.Name,
		            Code = student.Code,
		            IsRegistered = false
		        },
		        Rcid = -1
		    };

		    RegistrationList.Add(preg);
		}

		private void OnShow()
		{
            ConnectToRC();

		    // Start is enabled only if a test is selected in the main window at the moment the
		    // control is shown.
		    BtnStart.IsEnabled = MainWindow.Current.lessonsCategoryView.lvTickets.SelectedItem != null;
        }

	    /// <summary>
	    /// Connect and Disconnect both check this flag, so repeated show and hide cycles never
	    /// subscribe twice or unsubscribe handlers that are not attached.
	    /// </summary>
	    bool m_isConnectedToRC = false;
		private void ConnectToRC()
		{
		    if (m_isConnectedToRC) return;

            RCController.Instance.NewDataReceivedFrom += Instance_newDataReceivedFrom;
            RCController.Instance.OnCommand += OnCommand;
		    m_isConnectedToRC = true;
        }

	    /// <summary>
	    /// Only commands from instructor device ids are acted on. CODE_VID_130 presses Start
	    /// through the dispatcher, so BtnStart is read on the UI thread.
	    /// </summary>
	    public void OnCommand(int rcId, int receiverId, ConnectionClass.RCCodes code)
	    {
	        if (RCController.Instance.InstructorRcids.Contains(rcId))
	        {
                if (code == ConnectionClass.RCCodes.CODE_VID_130)
	            {
	                this.Dispatcher.Invoke(() =>
	                {
	                    if (BtnStart.IsEnabled)
                        {
                            Start_Click(this, null);
	                    }
                    });
                }
	        }
	    }

        public void ResetRegistrationList()
		{
            // In dynamic mode the rows are dropped; otherwise every entry is unbound but kept, so
            // the same group can register again.
            if (IsDynamicPersonList)
                RegistrationList.Clear();
            else
            {
                foreach (var reg in RegistrationList)
                {
                    reg.Rcid = -1;
                    reg.Person.IsRegistered = false;
                }
            }
            RegisteredItemsCount = 0;

		    // Rebuilds the displayed rows from RegistrationList. After a reset they are either
		    // empty (dynamic mode) or all unbound.
		    RegistrationInfo ri = (RegistrationInfo) this.Resources["registrationInfo"];
            ri.Clear();
            RegistrationList.ForEach(x => ri.Add(x));
        }

		private void OnHide()
		{
            DisconnectFromRC();
		    
            // устанавливаем фокус на главное окно
            Application.Current.MainWindow.Focus();
        }

        public void DisconnectFromRC()
	    {
	        if (!m_isConnectedToRC) return;

            RCController.Instance.NewDataReceivedFrom -= Instance_newDataReceivedFrom;
            RCController.Instance.OnCommand -= OnCommand;
            m_isConnectedToRC = false;

        }

		private void Instance_newDataReceivedFrom(int rcId, int rcControllerId, List<int> data)
		{
		    // Marshals the handling onto the UI thread, where the list and the displayed
		    // collection are changed.
		    this.Dispatcher.Invoke(new NewDataReceivedDelegate(NewDataReceivedMethod), rcId, rcControllerId, data);
		}
		
		private delegate void ChangeRegistrationDelegate(RCPersonRegistration preg);
        private delegate void NewDataReceivedDelegate(int rcId, int rcControllerId, List<int> data);

		private void NewDataReceivedMethod(int rcId, int rcControllerId, List<int> data)
		{
            // Instructor devices send commands, not registrations, so their data is ignored.
            if (RCController.Instance.InstructorRcids.Contains(rcId)) return;

            var IdExist = false;
            RCPersonRegistration reg = null;
            // reg is the entry currently bound to this device, if any; only the first match is
            // used.
            foreach (var item in this.RegistrationList.Where(item => item.Rcid == rcId))
			{
				IdExist = true;
				reg = item;
			    break;
			}

            // In dynamic mode the data content is never read: the first data from an unknown
            // device adds a registered placeholder, and later data from it is ignored.
            if (IsDynamicPersonList)
            {
                // Если ID уже существует выходим
                if (IdExist) return;

                var preg = new RCPersonRegistration()
                {
                    Person = new RCPerson
                    {
                        Name = "Пульт №" + rcId,
                        Code = -1,
                        IsRegistered = true
                    },
                    Rcid = rcId
                };
                RegistrationList.Add(preg);
                AddRegistrationFor(preg);
                return;
            }


            if (data.Count == 0)
                return;

            // Only the last two values are kept, and the caller's list is trimmed in place.
            // Example: [1,2,3,4] becomes [3,4].
            if (data.Count > 2)
            {
                data.RemoveRange(0, data.Count - 2);
            }

            string code = ConnectionClass.RCHelper.SequenceToString(data);
            RCPersonRegistration person = null;
            // A parse failure or no matching code leaves person null, and the data is ignored.
            try
            {
                person = FindPersonByPassword(Int32.Parse(code));
            }
            catch
            {
                person = null;
            }
           
            if (person == null) return;

		
            // The device is not bound yet. If the matched person already holds a positive Rcid, a
            // second device has entered the same code: both lose the binding, and Rcid -2 shows
            // the duplicate-code status.
            if (!IdExist)
            {
                personsView.BeginInit();

                if (person.Rcid > 0)
                {
                    // проверка на случай совпадения номера билетов
                    person.Rcid = -2;
                    person.Person.IsRegistered = false;
                }
                else
                {
                    // A person left at Rcid -2 (not > 0) gets here, so the next device entering
                    // that code binds normally.
                    person.Rcid = rcId;
                    person.Person.IsRegistered = true;
                    ChangeRegistrationFor(person);
                }
                personsView.EndInit();
            }
			else
			{
			    // The device is already bound. A different code moves the binding from the old
			    // person to the new one, and re-entering the same code changes nothing.
			    if (person != reg)
			    {
                    reg.Rcid = -1;
					reg.Person.IsRegistered = false;
                    person.Rcid = rcId;
                    person.Person.IsRegistered = true;
					ChangeRegistrationFor(person);
                    RevokeRegistrationFor(reg);
				}
				
			}
		}

		private void AddRegistrationFor(RCPersonRegistration preg)
		{
			RegistrationInfo ri = (RegistrationInfo) this.Resources["registrationInfo"];
			ri.Add(preg);

			RegisteredItemsCount++;
		}

		/// <summary>
		/// Replacing the item raises an ObservableCollection replace notification, so bound views
		/// redraw the row. The count rises once for every row with the same Code.
		/// </summary>
		private void ChangeRegistrationFor(RCPersonRegistration preg)
		{
			RegistrationInfo ri = (RegistrationInfo) this.Resources["registrationInfo"];
			for (int i = 0; i < ri.Count; i++)
			{
				if (ri[i].Person.Code == preg.Person.Code)
				{
					ri[i] = preg;                    
					RegisteredItemsCount++;
				}
			}
		}

		/// <summary>
		/// The count goes down once for each matching row, mirroring the increments made per added
		/// or bound row.
		/// </summary>
		private void RevokeRegistrationFor(RCPersonRegistration preg)
		{
			RegistrationInfo ri = (RegistrationInfo) this.Resources["registrationInfo"];
			foreach (RCPersonRegistration reg in ri)
			{
				if (reg.Person.Code == preg.Person.Code)
				{
					// Only Rcid is reset here. IsRegistered is left as it is, and callers change
					// it themselves where needed.
					reg.Rcid = -1;
					RegisteredItemsCount--;
				}
			}
		}

		private RCPersonRegistration FindPersonByPassword(int code)
		{
            // Returns the first entry with this code. Duplicate codes in the list resolve to the
            // earliest one.
            var item = RegistrationList.Find(delegate(RCPersonRegistration reg) { return (reg.Person.Code == code); });
            if (item != null)
                return item;
            else 
                return null;
        }
        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            // Hiding fires UserControl_IsVisibleChanged, which unsubscribes from RCController.
            this.Visibility = Visibility.Hidden;
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Reads Visibility rather than the event's new value. Visible connects to
            // RCController, and any other state disconnects.
            if (this.Visibility == Visibility.Visible)
            {
                OnShow();
            }
            else
            {
                OnHide();
            }
        }

	    internal void EndRegistration()
	    {
	        DisconnectFromRC();
	    }

	    /// <summary>
	    /// The IsRegistrationComplited check runs first and may prune entries before the test
	    /// selection is checked.
	    /// </summary>
	    private void Start_Click(object sender, RoutedEventArgs e)
        {
            if (!IsRegistrationComplited)
            {
                MsgWindow.Show(StudentsWindow.Current,
                    (string)LocalizableString.Create("Common.NoRegisteredCadets" , "Нет зарегистрированных курсантов."), "", EMsgWindowType.Informaton);
                return;
            }
            if (MainWindow.Current.lessonsCategoryView.lvTickets.SelectedItem == null)
            {
                MsgWindow.Show(StudentsWindow.Current, "Выберите тест.", "", EMsgWindowType.Informaton);
                return;
            }
            
           MainWindow.Current.lessonsCategoryView.StartButtonClick();
        }
	}

    public class RCPerson
    {
        public RCPerson()
        {
            // Each instance gets a new Guid, so dynamic placeholders have unique ids that match no
            // student.
            Name = string.Empty;
            Code = 0;
            IsRegistered = false;
            Id = Guid.NewGuid();
        }

        public string Name { get; set; }
        public int Code { get; set; }
        public bool IsRegistered { get; set; }
        public Guid Id { get; set; }
    }

    /// <summary>
    /// Rcid is stored in a dependency property registered under the name "RCID". A value of -1
    /// means unbound, -2 means a duplicate code, and other values are the bound device id.
    /// </summary>
    public class RCPersonRegistration : DependencyObject, IPerson
    {
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("RCID", typeof(int), typeof(RCPersonRegistration));

        public RCPerson Person { get; set; }

        public int Rcid 
        {
            get { return (int)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public Guid Id
        {
            get { return Person.Id; }
        }

        public string Name
        {
            get { return Person.Name; }
        }

        public string Code
        {
            // Placeholders (Code -1) display "-" instead of a number.
            get { return Person.Code != (-1) ? Person.Code.ToString() : "-"; }
        }

        public string RegStatus
        {
            get
            {
                // A registered person wins over everything; only unregistered entries with Rcid -2
                // show the duplicate-code message.
                if (Person == null)
                    return "Устройство не определено";
                else
                    if (Person.IsRegistered)
                        return "Определено";
                    else
                        if (Rcid == -2)
                            return "Код введен несколькими курсантами";
                        else
                            return "Устройство не определено";
            }
        }

        public System.Windows.Media.SolidColorBrush Color
        {
            get
            {
                // Follows the same branches as RegStatus and picks a brush from the application
                // resources for each outcome.
                if (Person == null)
                    return (System.Windows.Media.SolidColorBrush)(System.Windows.Application.Current.Resources["RC_Reciever_Undefined"]);
                else
                    if (Person.IsRegistered)
                        return (System.Windows.Media.SolidColorBrush)(System.Windows.Application.Current.Resources["RC_Reciever_Defined"]);
                    else
                        if (Rcid == -2)
                            return (System.Windows.Media.SolidColorBrush)(System.Windows.Application.Current.Resources["RC_Reciever_Undefined_Error"]);
                        else
                            return (System.Windows.Media.SolidColorBrush)(System.Windows.Application.Current.Resources["RC_Reciever_Undefined"]);
            }
        }
    }

    /// <summary>
    /// The control reads its instance from Resources under the key "registrationInfo".
    /// </summary>
    class RegistrationInfo : ObservableCollection<RCPersonRegistration>
    {

    }
}
