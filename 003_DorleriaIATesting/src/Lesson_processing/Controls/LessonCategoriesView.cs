/*
 * A WPF view where an instructor picks a category pack, a ticket type and a ticket, previews that
 * ticket's questions, sets testing options and starts a lesson in a separate students window. The
 * constructor loads the category packs and starts loading the tickets without waiting. Choosing a
 * ticket fetches its questions. The start action checks the options, then copies the ticket, its
 * question list and the testing flags into the students window's lesson control before showing it.
 * Registration copies the checkbox options into the same window. The input-type subscription lives
 * only between Loaded and Unloaded.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using AutoMapper;
using Dorleria.IA_Testing.Lesson_processing.Controls.Testing;
using Dorleria.IA_Testing.Modal_Windows;
using Dorleria.NetExam.Infrastructure.Common.Data;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using Dorleria.NetExam.Infrastructure.EF.Shared.Services;
using Dorleria.NetExam.Infrastructure.Facades.Question;
using Dorleria.NetExam.Infrastructure.Facades.Ticket;
using Dorleria.NetExam.Infrastructure.LiteDB.Services.Catalogizer;
using Dorleria.Toolkit;
using Dorleria.Toolkit.Annotations;
using Dorleria.Toolkit.Extensions;
using Dorleria.Toolkit.Localization;
using Dorleria.Toolkit.WPF.Extensions;
using Unity;
using Ticket = Dorleria.NetExam.Infrastructure.Common.Data.Ticket;
using Question = Dorleria.NetExam.Infrastructure.Common.Data.Question;

namespace Dorleria.IA_Testing.Lesson_processing.Controls
{
	/// <summary>
	/// Представление, отвечающее за выбор вопросов и билетов
	/// </summary>
	public partial class LessonCategoriesView
	{
        /// <summary>
        /// One students window per view, reused for both registration and lessons, so its
        /// registration list and options carry over between starts until they are reset.
        /// </summary>
        private readonly StudentsWindow m_studentsWindow = new StudentsWindow();
        [CanBeNull]
        private LessonTestingControlBase m_currentTestingStrategy = null;
        /// <summary>
        /// In cbTicketsType, index 0 lists catalog tickets and any other index lists the
        /// instructor's own tickets (see UpdateTicketsAsync).
        /// </summary>
        private const int CustomTicketTypeIndex = 1;
        /// <summary>
        /// OnInputTypeChanged uses this label for byAnswersBox when the input type is Rc, and the
        /// next one for any other input type.
        /// </summary>
        private const string ByAnswersBoxRcContent = "Следующий вопрос после всех ответов";
        private const string ByAnswersBoxKeyboardContent = "Следующий вопрос после ответа";

        /// <summary>
        /// В конструкторе подтягиваем данные
        /// </summary>
        public LessonCategoriesView()
        {
            this.BuildUp();

            InitializeComponent();

            // The view starts with testing off, which leaves chbByNumber usable.
            rbTestingOff.IsChecked = true;
            // The handlers subscribe to and unsubscribe from the shared input service, so this
            // view only gets input-type events while it is loaded.
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;

            try
            {
                // The constructor does not wait for the tickets: blocking the UI thread would hang
                // an await that resumes on it. Any exception from loading is swallowed, so the
                // view still opens with empty lists.
                LoadData();
                _ = UpdateTicketsAsync();
            }
            catch
            {
            }
        }

        /// <summary>
        /// The category packs of the catalog, the first one chosen, which loads its tickets.
        /// </summary>
        private void LoadData()
        {
            // Each pack from the catalog is mapped with AutoMapper into the TransportCategoryPack
            // type that the combo box shows.
            CategoriesCollection = new ObservableCollection<TransportCategoryPack>(
                Catalogizer.GetCategoryPackList().Select(pack => Mapper.Map<TransportCategoryPack>(pack)));
            // An empty catalog leaves nothing selected (-1).
            cbTicketsCategories.SelectedIndex = CategoriesCollection.Count > 0 ? 0 : -1;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Input.InputTypeService.Instance.InputTypeChanged += OnInputTypeChanged;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Input.InputTypeService.Instance.InputTypeChanged -= OnInputTypeChanged;
        }

        #region Dependency properties

        public static readonly DependencyProperty CategoriesCollectionProperty = DependencyProperty.Register(
            "CategoriesCollection",
            typeof(ObservableCollection<TransportCategoryPack>),
            typeof(LessonCategoriesView),
            new PropertyMetadata(null));

        public ObservableCollection<TransportCategoryPack> CategoriesCollection
        {
            get => (ObservableCollection<TransportCategoryPack>)GetValue(CategoriesCollectionProperty);
            set => SetValue(CategoriesCollectionProperty, value);
        }

        public static readonly DependencyProperty TicketCollectionProperty = DependencyProperty.Register(
            "TicketCollection",
            typeof(ObservableCollection<Ticket>),
            typeof(LessonCategoriesView),
            new PropertyMetadata(null));

        public ObservableCollection<Ticket> TicketCollection
        {
            get => (ObservableCollection<Ticket>)GetValue(TicketCollectionProperty);
            set => SetValue(TicketCollectionProperty, value);
        }

        /// <summary>
        /// Replaced as a whole on each ticket selection rather than changed in place; with no
        /// ticket selected it holds an empty collection.
        /// </summary>
        public static readonly DependencyProperty QuestionCollectionProperty = DependencyProperty.Register(
            "QuestionCollection",
            typeof(ObservableCollection<Question>),
            typeof(LessonCategoriesView),
            new PropertyMetadata(null));

        public ObservableCollection<Question> QuestionCollection
        {
            get => (ObservableCollection<Question>)GetValue(QuestionCollectionProperty);
            set => SetValue(QuestionCollectionProperty, value);
        }

        #endregion

        #region Dependency injection

        [Dependency]
        public ITicketCategoryService TicketCategoryService { get; set; }
        [Dependency]
        public ICatalogizer Catalogizer { get; set; }
        [Dependency]
        public ITicketService TicketService { get; set; }
        [Dependency]
        public IGroupService GroupService { get; set; }
        [Dependency]
        public IStudentService StudentService { get; set; }
        [Dependency]
        public IMapper Mapper { get; set; }
        [Dependency]
        public ITicketFacade TicketFacade { get; set; }
        [Dependency]
        public IQuestionFacade QuestionFacade { get; set; }

        #endregion

        /// <summary>
        /// Свойство доступности режима тестирования.
        /// </summary>
        public bool IsTestingEnabled
        {
            // Acts only when false is assigned while testing is on and the current strategy asks
            // to close on RC disconnect. For example, assigning true, or assigning false with
            // testing off, returns at once. Otherwise the window is hidden, its registrations are
            // cleared and the radio buttons switch back to testing off.
            set
            {
                // Если не включена опция тестирования, то он "выключен"
                if (rbTestingOn.IsChecked != true || value)
                {
                    return;
                }

                // Если по событию от устройства RC нам надо вернуться в режим "выключенного" тестирования
                if (m_currentTestingStrategy?.ShouldClosedOnRcDisconnet != true)
                {
                    return;
                }

                // Hide rather than close, because the same window instance is shown again on the
                // next start or registration.
                m_studentsWindow.Hide();
                m_studentsWindow.registratorControl.ResetRegistrationList();

                rbTestingOff.IsChecked = true;
            }
        }

        /// <summary>
        /// Обработка события выбора билета из списка выбранной категории билетов
        /// </summary>
        private async void ticketLvSelection_Changed(object sender, RoutedEventArgs e)
        {
            // Проверяем на наличие выделенных элементов в listView
            if (lvTickets.SelectedItem == null)
            {
                // An empty collection rather than null, so the question list simply clears.
                this.QuestionCollection = new ObservableCollection<Question>();
                return;
            }

            var ticket = (Ticket)lvTickets.SelectedItem;
            // The flag is true for any ticket type other than index 0, so custom tickets load
            // their questions from the user set.
            var questions = await this.QuestionFacade.GetQuestionListByTicketIdAsync(ticket.Id, cbTicketsType.SelectedIndex != 0);
            // Another ticket chosen meanwhile shows its own questions, not these.
            if (!ReferenceEquals(lvTickets.SelectedItem, ticket))
            {
                return;
            }
            this.QuestionCollection = new ObservableCollection<Question>(questions);

            // Brings the first question of the newly loaded ticket into view.
            var firstQuestion = lvQuestions.Items.OfType<Question>().FirstOrDefault();
            if (firstQuestion != null)
            {
                lvQuestions.ScrollIntoView(firstQuestion);
            }
        }

        /// <summary>
        /// Обработка события включения анонимного режима при проведении тестирования
        /// без распределения участников по группам
        /// </summary>
        private void anonymousModeButton_Checked(object sender, RoutedEventArgs e)
        {
            // Before the view is loaded the registration button is left as it is; the registration
            // list is still reset in either case.
            if (IsLoaded)
            {
                // The button is enabled only in anonymous mode with some input device active (not
                // None).
                if (anonymousModeButton.IsChecked.Value && Input.InputTypeService.Instance.CurrentInputType != Input.EInputType.None)
                {
                    rcRegistrationButton.IsEnabled = true;
                }
            }
            m_studentsWindow.registratorControl.ResetRegistrationList();
        }

        /// <summary>
        /// Обработка события нажатия кнопки - по времени
        /// </summary>
        private void byTimeBox_Checked(object sender, RoutedEventArgs e)
        {
            // A checked box with an empty interval gets a default of 10 seconds, which lies inside
            // the 5–600 range that startButton_Click checks. SelectAll lets the user type over it
            // at once.
            if (byTimeBox.IsChecked.Value)
            {
                if (byTimeIntervalBox.Text.Length == 0)
                {
                    byTimeIntervalBox.Text = "10";
                }
                byTimeIntervalBox.SelectAll();
            }
        }

        private void groupSelectionButton_Checked(object sender, RoutedEventArgs e)
        {
            // UpdateGroupSelectionBox clears Items, which drops the selection, so the previous
            // item is kept here and put back afterwards.
            var currentItem = groupSelectionBox.SelectedItem;
            this.UpdateGroupSelectionBox();
            // Registration is possible only if at least one group with students exists.
            var selectIsEnabled = groupSelectionBox.Items.Count > 0;
            if (Input.InputTypeService.Instance.CurrentInputType != Input.EInputType.None)
            {
                rcRegistrationButton.IsEnabled = selectIsEnabled;
            }
            if(selectIsEnabled)
                groupSelectionBox.SelectedItem = currentItem;
        }

        private void groupSelectionBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any change of group invalidates the registrations made so far.
            m_studentsWindow.registratorControl.ResetRegistrationList();
            if (groupSelectionBox.SelectedItem == null)
            {
                rcRegistrationButton.IsEnabled = false;
                return;
            }

            Group selectedGroup = (Group)groupSelectionBox.SelectedItem;
            if (Input.InputTypeService.Instance.CurrentInputType != Input.EInputType.None)
            {
                // Registration needs at least one student in the chosen group.
                rcRegistrationButton.IsEnabled = StudentService.SelectByGroupId(selectedGroup.Id).Count > 0;
            }
        }

        /// <summary>
        /// Обработка события нажатия кнопки Регистрация
        /// </summary>
        private void rcRegistrationButton_Click(object sender, RoutedEventArgs e)
        {
            // Checked again because startButton_Click calls this handler directly, without a click
            // on the button.
            if (!rcRegistrationButton.IsEnabled)
            {
                return;
            }

            if (anonymousModeButton.IsChecked.Value)
            {
                this.FillAnonymousRegistration();
                return;
            }
            
            this.FillNamedRegistration();
        }

        /// <summary>
        /// Reloads the tickets without forcing a new selection, so the question list is not
        /// refetched here.
        /// </summary>
        private async void ComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            await UpdateTicketsAsync();
        }

        private void isTestingMode_Click(object sender, RoutedEventArgs e)
        {
            // "By number" works only with testing off. With testing on it is disabled and made
            // fully transparent, but it still takes its place in the layout.
            chbByNumber.IsEnabled = rbTestingOn.IsChecked == false;
            chbByNumber.Opacity = chbByNumber.IsEnabled ? 1 : 0;
        }

        private void chbByNumber_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Each time the checkbox becomes visible it starts unchecked.
            if (((bool)e.NewValue) == true)
            {
                ((CheckBox)sender).IsChecked = false;
            }
        }

        /// <summary>
        /// On load, the selected group is checked against the instructor's current groups. If it
        /// still exists and has students, nothing changes; otherwise the group list is rebuilt and
        /// registrations are cleared.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var item = groupSelectionBox.SelectedItem;
            var selectedGroup = item as Group;
            if (selectedGroup == null)
            {
                return;
            }

            var group = this.GroupService.GetGroupsByInstructor(ClientContext.CurrentInstructorId).FirstOrDefault(g => g.Id == selectedGroup.Id);
            if (group != null && group.Students.Any())
            {
                return;
            }

            // вызываем если поменялись группы
            this.UpdateGroupSelectionBox();
            m_studentsWindow.registratorControl.ResetRegistrationList();
        }

        #region [~~~~~~~~~~~~~~~~~~~~~ Validation ~~~~~~~~~~~~~~~~~~~~~~~~~]
        private void groupSelectionBox_Loaded(object sender, RoutedEventArgs e)
        {
            if (!this.IsInDesignMode())
            {
                // Group mode can be chosen only if at least one of the instructor's groups has
                // students.
                groupSelectionButton.IsEnabled = this.GroupService.GetGroupsByInstructor(ClientContext.CurrentInstructorId).Any(g => g.Students.Any());
            }
        }

        private void anonymousModeButton_Loaded(object sender, RoutedEventArgs e)
        {
            if (anonymousModeButton.IsChecked == false && !this.IsInDesignMode())
            {
                // Anonymous mode is preselected when no group has students. All() on an empty list
                // is true, so an instructor with no groups also starts in anonymous mode.
                anonymousModeButton.IsChecked = this.GroupService.GetGroupsByInstructor(ClientContext.CurrentInstructorId).All(g => !g.Students.Any());
            }
        }
        #endregion

        public void StartButtonClick()
        {
            // Passing null is harmless because startButton_Click never reads its event arguments.
            this.startButton_Click(this, null);
        }

        /// <summary>
        /// Обработка события нажатия кнопки Начать
        /// </summary>
        private async void startButton_Click(object sender, RoutedEventArgs e)
        {
            // Stored before any validation, so the IsTestingEnabled setter sees this strategy even
            // if the start stops early.
            m_currentTestingStrategy = m_studentsWindow.LessonControl;
            LessonTestingControlBase ltc = m_studentsWindow.LessonControl;

            if (rbTestingOn.IsChecked.GetValueOrDefault())
            {
                if (groupSelectionButton.IsChecked.GetValueOrDefault() && groupSelectionBox.SelectedItem == null)
                {
                    MsgWindow.Show(Application.Current.MainWindow, (string)LocalizableString.Create("LessonCategoriesView.PleaseSelectGroup", "Выберите группу."), "", EMsgWindowType.Informaton);
                    return;
                }

                // Example: "4" is refused as under 5, "601" as over 600, "abc" as unparsable, and
                // "10" passes.
                if (byTimeBox.IsChecked.GetValueOrDefault())
                {
                    var t = 0;
                    if (!int.TryParse(byTimeIntervalBox.Text, out t))
                    {
                        MsgWindow.Show(Application.Current.MainWindow, "Период времени смены вопроса - значение задано неверно.", "", EMsgWindowType.Informaton);
                        return;
                    }

                    if (t < 5)
                    {
                        MsgWindow.Show(Application.Current.MainWindow, "Период времени смены вопроса - значение не может быть менее 5 секунд.", "", EMsgWindowType.Informaton);
                        return;
                    }
                    else if (t > 600)
                    {
                        MsgWindow.Show(Application.Current.MainWindow, "Период времени смены вопроса - значение не может быть более 10 минут (600 секунд).", "", EMsgWindowType.Informaton);
                        return;
                    }
                }
            }

            var curTicket = (Ticket)lvTickets.SelectedItem; // текущий выбранный тикет
            if (curTicket == null)
            {
                MsgWindow.Show(Application.Current.MainWindow, "Выберите тест.", "", EMsgWindowType.Informaton);
                return;
            }

            // Marks the ticket as custom for question loading and mapping, based on the chosen
            // ticket type.
            curTicket.IsCustom = cbTicketsType.SelectedIndex == CustomTicketTypeIndex;

            // Сбрасываем текущий тикет
            ltc.ResetTicket();
            ltc.CurrentQuestionNumber = 0;

            if (rbTestingOn.IsChecked.GetValueOrDefault())
            {
                // A strategy that does not register persons needs no registration, so the window
                // is set up for anonymous testing and the start goes on.
                if (!ltc.SupportRegisterPersons)
                {
                    this.SetupStudentWindowForAnonymousTesting();
                }
                else if (!m_studentsWindow.registratorControl.IsRegistrationComplited)
                {
                    var isRegistration = MsgWindow.Show(Application.Current.MainWindow,
                        "Тестирование возможно только после регистрации участников.\nХотите перейти в режим регистрации?", "Тестирование", EMsgWindowType.Question);
                    // Answering yes opens registration. Either way the start stops here, and the
                    // user must press start again after registering.
                    if (isRegistration == true)
                    {
                        this.rcRegistrationButton_Click(this, null);
                    }

                    return;
                }
            }

            // A ticket with no questions stops the start before the lesson control gets a ticket.
            if (!(await this.QuestionFacade.GetQuestionListByTicketIdAsync(curTicket.Id, curTicket.IsCustom.Value)).Any())
            {
                MsgWindow.Show(Application.Current.MainWindow, "В выбранном тесте нет вопросов.", "", EMsgWindowType.Informaton);
                return;
            }

            // Выбранный тикет
            ltc.CurrentTicket = this.Mapper.Map<Dorleria.NetExam.Infrastructure.EF.Shared.Entities.Ticket>(curTicket);
            // The category is mapped from the selected pack; the "as" cast gives null when the
            // selected item is not a TransportCategoryPack.
            ltc.CurrentTicket.TicketCategory =
                this.Mapper.Map<Dorleria.NetExam.Infrastructure.EF.Shared.Entities.TicketCategory>(cbTicketsCategories.SelectedItem as Dorleria.NetExam.Infrastructure.Common.Data.TransportCategoryPack);

            var questionList = (await this.QuestionFacade.GetQuestionListByTicketIdAsync(curTicket.Id, curTicket.IsCustom.Value)).ToList();
            // "Перемешать вопросы" of the testing options: the lesson shows the questions in a random order.
            if (rbTestingOn.IsChecked.GetValueOrDefault() && m_studentsWindow.ShuffleQuestions)
            {
                var random = new Random();
                // Each question gets a random sort key, so sorting by it gives a random order,
                // applied only with testing on and shuffle enabled.
                questionList = questionList.OrderBy(x => random.Next()).ToList();
            }

            // The lesson control's list is emptied and refilled rather than replaced.
            ltc.QuestionsList.Clear();
            questionList.ForEach(x => ltc.QuestionsList.Add(x));

            ltc.TicketName = curTicket.Name;

            if (rbTestingOn.IsChecked.GetValueOrDefault())
            {
                ltc.IsTestingMode  = true;
                ltc.OnStepReportEnabled = stepReportBox.IsChecked.Value;


                if (ltc.SupportRegisterPersons)
                {
                    var registrator = m_studentsWindow.Registrator;
                    // Entries without a remote (Rcid -1) or whose code was entered on several
                    // remotes (Rcid -2) are left out, so only registrations that have a remote id
                    // are passed to the lesson.
                    ltc.RegisterPersons(registrator.RegistrationList.Where(x => x.Rcid >= 0));
                }

                ltc.OnStepReportEnabled = stepReportBox.IsChecked.Value;
                ltc.IsTimerUsed = byTimeBox.IsChecked.Value;
                if (ltc.IsTimerUsed)
                {
                    // Cannot fail, because the same byTimeBox check above already parsed the text
                    // and limited it to 5–600.
                    ltc.QuestionTimeout = int.Parse(byTimeIntervalBox.Text);
                }

                ltc.IsAnswersCompletedUsed = byAnswersBox.IsChecked.Value;
                // Always true inside this branch, since testing on is the condition for entering
                // it.
                ltc.IsRcUsed = rbTestingOn.IsChecked.Value;
            }
            else
            {
                // With testing off, every testing flag is cleared so nothing is left over from an
                // earlier testing run.
                ltc.IsTestingMode = false;
                ltc.OnStepReportEnabled = false;
                ltc.IsTimerUsed = false;
                ltc.IsAnswersCompletedUsed = false;
                ltc.IsRcUsed = false;
            }

            // Leaves registration mode, so the window shows the lesson.
            m_studentsWindow.IsRCRegistrationMode = false;
            // Lessons in anonymous mode or with testing off run without a group.
            ltc.CurrentGroup = anonymousModeButton.IsChecked.Value || rbTestingOff.IsChecked.Value ? null : groupSelectionBox.SelectedItem as Group;
            m_studentsWindow.CurrentGroup = ltc.CurrentGroup;

            // The lesson is started before the window shows it.
            ltc.StartLesson();
            m_studentsWindow.ShowLesson();

            m_studentsWindow.Focus();

            // With testing off and "by number" checked, the lesson jumps to the question selected
            // in the preview list.
            if (rbTestingOff.IsChecked.GetValueOrDefault())
            {
                if (chbByNumber.IsChecked.GetValueOrDefault())
                {
                    if (lvQuestions.SelectedItem != null)
                    {
                        var question = lvQuestions.SelectedItem as Question;
                        ltc.SwitchQuestion(question);
                    }
                }
            }
        }

        /// <summary>
        /// Заполнение регистрации для работы с пультами.
        /// </summary>
        private void FillNamedRegistration()
        {
            // The registration button is enabled only with a group selected (see
            // groupSelectionBox_SelectionChanged), so this cast normally has an item.
            m_studentsWindow.CurrentGroup = (Group)groupSelectionBox.SelectedItem;

            m_studentsWindow.ShowReportAtSteps = stepReportBox.IsChecked.Value;
            m_studentsWindow.ShuffleQuestions  = shuffleQuestionsBox.IsChecked.Value;

            m_studentsWindow.AfterAllAnwers = byAnswersBox.IsChecked.Value;
            m_studentsWindow.IsRCRegistrationMode = true;

            // Each registration begins with an empty list.
            m_studentsWindow.Registrator.ResetRegistrationList();

            m_studentsWindow.Show();
        }

        private void SetupStudentWindowForAnonymousTesting()
        {
            m_studentsWindow.CurrentGroup = null;

            m_studentsWindow.ShowReportAtSteps = stepReportBox.IsChecked.Value;
            m_studentsWindow.ShuffleQuestions  = shuffleQuestionsBox.IsChecked.Value;
            m_studentsWindow.AfterAllAnwers    = byAnswersBox.IsChecked.Value;
            // Registration mode is on only if anonymous mode is checked. startButton_Click also
            // calls this for strategies that do not register persons.
            m_studentsWindow.IsRCRegistrationMode = anonymousModeButton.IsChecked.Value;

            m_studentsWindow.Registrator.ResetRegistrationList();
        }

        private void FillAnonymousRegistration()
        {
            this.SetupStudentWindowForAnonymousTesting();
            m_studentsWindow.Show();
        }

        /// <summary>
        /// Remembers the selected ticket's name, then loads tickets by type: index 0 loads the
        /// catalog tickets of the chosen category's id. Other indexes load the instructor's own
        /// tickets, all of them when there is only one category, or else only those with the
        /// category's name. With forceUpdateQuestionList the ticket with the same name is selected
        /// again.
        /// </summary>
        public async Task UpdateTicketsAsync(Boolean forceUpdateQuestionList = false)
        {
            // Returns when the named elements are not yet assigned.
            if (cbTicketsCategories == null)
            {
                return;
            }

            // Matching later is done by name, not by reference.
            string currentTicketName = (lvTickets.SelectedItem as Ticket).Return(x => x.Name, null);

            var ticketCategory = (TransportCategoryPack)cbTicketsCategories.SelectedItem;

            var ticketList = (cbTicketsType.SelectedIndex == 0) ?
                (await this.TicketFacade.GetTicketListAsync(ticketCategory.Id)).ToList()
                : (
                    cbTicketsCategories.Items.Count == 1
                    ? (await this.TicketFacade.GetUserTicketListAsync(ClientContext.CurrentInstructorId)).ToList()
                    : (await this.TicketFacade.GetUserTicketListAsync(ticketCategory.Name, ClientContext.CurrentInstructorId)).ToList()
                  );

            // The list is bound straight to lvTickets.
            lvTickets.ItemsSource = ticketList;

            if (!forceUpdateQuestionList)
            {
                return;
            }

            // Clearing first means assigning the matching ticket is always a change of selection,
            // so ticketLvSelection_Changed refetches the questions even when the same ticket is
            // chosen again.
            lvTickets.SelectedItem = null;
            lvTickets.SelectedItem = currentTicketName == null ? null : ticketList.FirstOrDefault(x => x.Name == currentTicketName);
        }

        private void UpdateGroupSelectionBox()
        {
            // Only groups that have students are offered.
            var list = this.GroupService.GetGroupsByInstructor(ClientContext.CurrentInstructorId).Where(g => g.Students.Any()).ToList();
            groupSelectionBox.Items.Clear();
            list.ForEach(x => groupSelectionBox.Items.Add(x));
        }

        private void OnInputTypeChanged(Input.EInputType state)
        {
            // Invoke runs the update on the view's dispatcher thread and blocks the calling thread
            // until it finishes.
            Dispatcher.Invoke(() =>
            {
                // The answers-box label and registration depend on the input type being Rc.
                var canChangeMode = state == Input.EInputType.Rc;
                this.byAnswersBox.Content = canChangeMode ? ByAnswersBoxRcContent : ByAnswersBoxKeyboardContent;
                // Group mode needs a chosen group with students, as in
                // groupSelectionBox_SelectionChanged.
                rcRegistrationButton.IsEnabled = canChangeMode && (groupSelectionButton.IsChecked != true
                    || groupSelectionBox.SelectedItem is Group group && StudentService.SelectByGroupId(group.Id).Count > 0);
            });
        }
	}
}
