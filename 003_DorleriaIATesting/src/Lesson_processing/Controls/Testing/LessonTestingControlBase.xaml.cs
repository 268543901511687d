/*
 * Runs one interactive test session inside a WPF control. It shows questions one by one, counts
 * down a per-question timer, takes answers from input devices, grades them against the current
 * question's answers, and at the end stores the results and opens a final report. Subclasses
 * supply participants, answer storage and device registration through the abstract members.
 * StartLesson resets state, lets the subclass prepare data and register devices, then sets up the
 * buttons and draws the question at index 0. Timer ticks and device answers both come in off the
 * UI thread and are passed to it through the Dispatcher. SetAnswer indexes m_questionAnswersSet by
 * CurrentQuestionNumber, so an entry for the current question must exist before an answer arrives,
 * and ResetTestingState empties that list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Timers;
using System.Windows;
using Dorleria.IA_Testing.Lesson_processing.Data;
using Dorleria.IA_Testing.Modal_Windows;
using Dorleria.IA_Testing.Reports;
using Dorleria.NetExam.Infrastructure.Common.Enums;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using Dorleria.NetExam.Infrastructure.EF.Shared.Services;
using Dorleria.NetExam.Infrastructure.Facades.Image;
using Dorleria.NetExam.Infrastructure.Facades.Question;
using Dorleria.NetExam.Infrastructure.LiteDB.Services.Catalogizer;
using Dorleria.Toolkit.Annotations;
using Dorleria.Toolkit.Extensions;
using Unity;
using NLog;
using Application = System.Windows.Application;
using Image = Dorleria.NetExam.Infrastructure.EF.Shared.Entities.Image;
using Question = Dorleria.NetExam.Infrastructure.Common.Data.Question;

namespace Dorleria.IA_Testing.Lesson_processing.Controls.Testing
{
	public abstract partial class LessonTestingControlBase : INotifyPropertyChanged
	{
		protected static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Holds one entry per question position, read and written at CurrentQuestionNumber. Each
		/// entry's QuestionAnswers pairs a person id with that person's list of attempts, and the
		/// reports read the last attempt as the current one.
		/// </summary>
		protected readonly List<QuestionAnswersSet> m_questionAnswersSet = new List<QuestionAnswersSet>();

		/// <summary>
		/// Ticks every 1000 ms once SetupControlsForTesting sets its Interval. Pausing, the step
		/// report, ResetTicket and hiding the control all switch Enabled off.
		/// </summary>
		protected readonly Timer m_questionTimeoutTimer = new Timer();
		protected readonly List<Question> m_questionsList = new List<Question>();
		/// <summary>
		/// Label of the pause button while the timer runs. PauseLesson swaps it with StartTestText
		/// and flips the button Tag between "0" (running) and "1" (paused).
		/// </summary>
		private const string StopTestText = "Остановить тест";
		private const string StartTestText = "Продолжить тест";
		/// <summary>
		/// Start of the session, reset in ResetTestingState. It becomes the TestDt of every saved
		/// result and the DtStart of the final report.
		/// </summary>
		private DateTime m_startLesson = DateTime.Now;
		/// <summary>
		/// Start of the current question and the base of each answer's AnswerTime. It is reset when
		/// the question advances or the step report closes, and moved forward by the pause length
		/// on resume.
		/// </summary>
		protected DateTime m_startQuesting = DateTime.Now;
		/// <summary>
		/// Seconds left on the current question, counted down from QuestionTimeout by one per tick.
		/// </summary>
		private int m_timeRemain;
		/// <summary>
		/// Moment the timer was last paused, read back by PauseLesson on resume.
		/// </summary>
		private DateTime m_pauseTime;
		private ETestingState m_testingState;
		private bool m_testingControlsEnabled;
		private int m_currentStudentNumber;
		private bool m_isTestingMode;


		protected LessonTestingControlBase() {
			this.BuildUp();
			InitializeComponent();

			// Defaults are a 10-second timeout with the timer on, no auto-advance once all have
			// answered, and no remote-control status fields.
			QuestionTimeout = 10;
			IsTimerUsed = true;
			IsAnswersCompletedUsed = false;
			IsRcUsed = false;
			m_questionTimeoutTimer.Elapsed += questionTimeoutTimer_Elapsed;
			this.Unloaded += OnUnloaded;
			this.TicketContainer.AnswerToggled += OnAnswerToggled;

			// This virtual call runs a derived override before the derived constructor body has
			// run, so an override must not rely on fields that body sets.
			SetupControlsInitialState();
		}

		/// <summary>
		/// Used by the step report in per-person mode and by the final report.
		/// </summary>
		public abstract IEnumerable<IPerson> PersonsList { get; }

		[CanBeNull]
		public abstract IEnumerable<IPerson> PersonsInGroup { get; }

		public abstract bool AnyAnswerSelected { get; }

		public abstract IEnumerable<object> PersonAnswers { get; }

		public abstract bool ShouldClosedOnRcDisconnet { get; }

		public abstract bool SupportRegisterPersons { get; }

		/// <summary>
		/// Called from the answer button.
		/// </summary>
		protected abstract void ApplyAnswer();

		public abstract void RegisterPersons(IEnumerable<RCPersonRegistration> persons);

		/// <summary>
		/// Called by SwitchQuestion when it is already on the last question.
		/// </summary>
		protected abstract void OnAllQuestionsCompleted();

		protected abstract string GetAnswersCount();

		protected abstract void PrepareDataForTesting();

		protected abstract void RegisterInputDevice();

		protected abstract void StartLessonForNextStudent();

		/// <summary>
		/// Read only by the step report when the person list is dynamic; the last attempt of each
		/// entry decides its count.
		/// </summary>
		protected abstract Dictionary<Guid, List<LessonAnswer>> GetPersonsAnswers();

		/// <summary>
		/// Checked after each device answer. When IsAnswersCompletedUsed is set, a true result
		/// advances the question.
		/// </summary>
		protected abstract bool IsAnswerSetCompleted();

		/// <summary>
		/// ProcessAnswer calls IsDataValid first, then CanPersonAnswerQuestion, and GetPersonId
		/// only when both pass.
		/// </summary>
		protected abstract bool CanPersonAnswerQuestion(int rcId);

		protected abstract Guid GetPersonId(int rcId);

		protected abstract bool IsDataValid(int rcId, List<int> data);

		protected virtual void SetupControlsInitialState() {

		}

		protected virtual void OnUnloaded(object sender, RoutedEventArgs e) {

		}

		public bool TestingControlsEnabled {
			get => m_testingControlsEnabled;
			set {
				m_testingControlsEnabled = value;
				OnPropertyChanged(() => TestingControlsEnabled);
			}
		}

		/// <summary>
		/// The setter stores the state, switches panel visibility, and raises the change
		/// notification. A value other than Testing or Register only stores and notifies.
		/// </summary>
		public ETestingState TestingState {
			get => m_testingState;
			set {
				m_testingState = value;
				switch (m_testingState) {
					case ETestingState.Testing:
						CandidateSelection.Visibility = Visibility.Collapsed;
						TicketContainer.Visibility = Visibility.Visible;
						AnswersInfo.Visibility = Visibility.Visible;
						QuestionsInfo.Visibility = Visibility.Visible;
						timerTextBox.Visibility = Visibility.Visible;
						TestingControlsEnabled = true;
						// The hook runs after the panels are visible and TestingControlsEnabled is
						// true.
						OnStateChangedToTesting();
						break;
					case ETestingState.Register:
						CandidateSelection.Visibility = Visibility.Visible;
						TicketContainer.Visibility = Visibility.Collapsed;
						AnswersInfo.Visibility = Visibility.Collapsed;
						QuestionsInfo.Visibility = Visibility.Collapsed;
						AnonymousStudentName.Visibility = Visibility.Collapsed;
						KnownStudentName.Visibility = Visibility.Collapsed;
						// Hidden, unlike Collapsed, keeps the timer's layout space.
						timerTextBox.Visibility = Visibility.Hidden;
						TestingControlsEnabled = false;
						NextStudentControl.IsEnabled = false;
						break;
				}

				OnPropertyChanged(() => TestingState);
			}
		}

		[CanBeNull]
		public virtual IPerson CurrentStudent { get; set; }

		/// <summary>
		/// Index into both m_questionsList and m_questionAnswersSet. Setting it raises no
		/// notification, so callers follow it with UpdateQuestionInfo.
		/// </summary>
		public int CurrentQuestionNumber { get; set; }
		/// <summary>
		/// Rebuilt by UpdateQuestionInfo in ordinal order. Device answer numbers are 1-based
		/// positions in its lists.
		/// </summary>
		private AnswerDescriptor CurrentAnswerDescriptor { get; set; } = null;
		/// <summary>
		/// In seconds; also the Maximum of the progress bar set in ResetTestingState.
		/// </summary>
		public int QuestionTimeout { get; set; }

		/// <summary>
		/// Таймер в тесте
		/// </summary>
		public bool IsTimerUsed { get; set; }

		/// <summary>
		/// When true, ProcessAnswer advances once IsAnswerSetCompleted reports all answers in.
		/// </summary>
		public bool IsAnswersCompletedUsed { get; set; }

		/// <summary>
		/// UpdateStatusInfo fills the answer count and student number only when this and
		/// IsTestingMode are both true.
		/// </summary>
		public bool IsRcUsed { get; set; }

		/// <summary>
		/// When set, each question switch shows the step report, and StopLesson shows one last step
		/// report before ending.
		/// </summary>
		public bool OnStepReportEnabled { get; set; }

		[CanBeNull]
		public virtual Group CurrentGroup { get; set; }

		/// <summary>
		/// False is a browse mode: jumping to a question and the back button work, and the answer
		/// and comment toggles are shown. True hides them and shows the answer count.
		/// </summary>
		public bool IsTestingMode {
			get => m_isTestingMode;
			set {
				m_isTestingMode = value;
				OnPropertyChanged(() => IsTestingMode);
			}
		}

		public int CurrentStudentNumber {
			get => m_currentStudentNumber;
			set {
				m_currentStudentNumber = value;
				OnPropertyChanged(() => CurrentStudentNumber);
			}
		}

		public Ticket CurrentTicket { get; set; }
		public List<Question> QuestionsList => m_questionsList;

		public string TicketName {
			set => ticketName.Text = value;
		}

		private bool m_answerApplied = false;
		public bool AnswerApplied
		{
			get => m_answerApplied;
			set
			{
				// Raises the notification only on a real change.
				if (m_answerApplied == value) return;

				m_answerApplied = value;
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AnswerApplied)));
			}
		}

		#region Dependencies
		// ReSharper disable UnusedAutoPropertyAccessor.Local
		[Dependency]
		[PublicAPI]
		public ITestResultService TestResultService { get; set; }

		[Dependency]
		[PublicAPI]
		public IStudentService StudentService { get; set; }

		[Dependency] public AutoMapper.IMapper Mapper { get; set; }

		[Dependency] public ITicketCategoryService TicketCategoryService { get; set; }

		[Dependency] public IQuestionService QuestionService { get; set; }

		[Dependency] public ITicketService TicketService { get; set; }

		[Dependency] public IQuestionFacade QuestionFacade { get; set; }

		[Dependency] public IImagesService ImagesService { get; set; }

		[Dependency] public IImageFacade ImageFacade { get; set; }
		[Dependency] public IAnswerService AnswerService { get; set; }

		[Dependency] public IQuestionCategoryService QuestionCategoryService { get; set; }

		[Dependency] public ICatalogizer Catalogizer { get; set; }
		// ReSharper restore UnusedAutoPropertyAccessor.Local
		#endregion

		private void questionTimeoutTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			// Invoke is synchronous, so the timer thread waits while the UI thread handles the
			// tick.
			Dispatcher.Invoke(DoTimerElapsed);
		}

		private void DoTimerElapsed()
		{
			// While a per-question summary is shown, or while the next participant is being chosen,
			// the countdown freezes; the tick is dropped and not queued for later.
			if ((OnStepReportEnabled && stepReport.IsVisible) || TestingState == ETestingState.Register)
			{
				return;
			}
			// For example, with QuestionTimeout 10 the first tick leaves 9 and the bar at 1. The
			// tenth tick reaches 0, resets the count to 10 and switches the question.
			m_timeRemain--;
			timeProgressBar.Value = QuestionTimeout - m_timeRemain;
			if (m_timeRemain <= 0)
			{
				m_timeRemain = QuestionTimeout;
				SwitchQuestion();
			}
			else
				UpdateStatusInfo();
		}

		private void SetAnswer(Guid id, LessonAnswer la)
		{
			// Needs an entry at CurrentQuestionNumber, otherwise the List indexer throws.
			m_questionAnswersSet[CurrentQuestionNumber].Update(id, la);
		}

		/// <summary>
		/// The step report is shown before the index increments, so it reports the question just
		/// finished. ShowOnStepReport also stops the timer until the report is hidden.
		/// </summary>
		protected virtual void SwitchQuestion()
		{
			timeProgressBar.Value = 0;
			// Only moves dorleria while a later question exists; on the last question it ends the
			// run through OnAllQuestionsCompleted.
			if (CurrentQuestionNumber < m_questionsList.Count - 1)
			{
				AnswerApplied = false;
				m_startQuesting = DateTime.Now;
				if(OnStepReportEnabled) {
					ShowOnStepReport(false);
				}
				CurrentQuestionNumber++;
				// Without the timer, m_timeRemain is left as it was.
				if (IsTimerUsed)
					m_timeRemain = QuestionTimeout;

				UpdateQuestionInfo();
			}
			else
				OnAllQuestionsCompleted();
		}

		protected virtual void OnStateChangedToTesting() {
			// do nothing by default;
		}

		/// <summary>
		/// Works only in browse mode. The target must match both Id and Text; with no match nothing
		/// changes. The timer and m_startQuesting are not touched.
		/// </summary>
		public void SwitchQuestion(Question questionToFind)
		{
			if (IsTestingMode)
				return;

			var searchFor = m_questionsList.FirstOrDefault(q => q.Id == questionToFind.Id && q.Text == questionToFind.Text);
			var index = searchFor != null ? m_questionsList.IndexOf(searchFor) : -1;

			if (index == -1)
				return;

			CurrentQuestionNumber = index;
			UpdateQuestionInfo();
		}

		protected void UpdateQuestionInfo()
		{
			UpdateStatusInfo();
			//Перерисовываем вопрос
			var q = m_questionsList[CurrentQuestionNumber];
			// Clearing DataContext first forces a rebind even when the same question object is set
			// again, for example after an answer.
			this.TicketContainer.DataContext = null;
			this.TicketContainer.DataContext = q;

			CurrentAnswerDescriptor = new AnswerDescriptor();
			// Sorting by OrdinalNumber makes device answer n refer to the nth answer in ordinal
			// order.
			foreach (var answer in q.Answers.ToList().OrderBy(a=>a.OrdinalNumber)) {
				CurrentAnswerDescriptor.AnswerList.Add(answer.Text);
				CurrentAnswerDescriptor.IsRightAnswer.Add(answer.IsCorrect);
			}

			// Next is disabled on the last question.
			nextQuestionButton.IsEnabled = CurrentQuestionNumber < m_questionsList.Count - 1;
			this.TicketContainer.HighlightCorrectAnswer = false;
			showAnswer.Visibility = IsTestingMode ? Visibility.Hidden : Visibility.Visible;
			showComments.Visibility = IsTestingMode ? Visibility.Hidden : Visibility.Visible;
			answersCountBox.Visibility = !IsTestingMode ? Visibility.Hidden : Visibility.Visible;
			// Back works only in browse mode and past the first question.
			backTestButton.IsEnabled = !IsTestingMode && CurrentQuestionNumber > 0;

			OnPropertyChanged(() => PersonAnswers);
		}

		private void UpdateStatusInfo()
		{
			// For example, index 2 of 15 questions shows "3/15".
			questionProgressText.Text = $"{CurrentQuestionNumber + 1}/{m_questionsList.Count}";
			timerTextBox.Text = IsTimerUsed ? $"{m_timeRemain}/{QuestionTimeout} сек." : "";

			if (!IsRcUsed || !IsTestingMode)
				return;

			// Guards GetAnswersCount and keeps the fields unchanged while the answer set has no
			// entry for this question.
			if (CurrentQuestionNumber >= m_questionAnswersSet.Count)
				return;

			answersCountBox.Text = GetAnswersCount();
			studentNumberBox.Text = CurrentStudentNumber.ToString();
		}

		/// <summary>
		/// With OnStepReportEnabled in Testing state, the first call only shows a closing step
		/// report and clears the flag. Hiding that report calls StopLesson again, and that call
		/// saves and reports. In browse mode the method only stops the timer.
		/// </summary>
		protected void StopLesson()
		{
			if (m_questionTimeoutTimer.Enabled)
				m_questionTimeoutTimer.Enabled = false;

			if (!IsTestingMode)
				return;
			if (OnStepReportEnabled && TestingState == ETestingState.Testing)
			{
				ShowOnStepReport(true);
				OnStepReportEnabled = false;
				return;
			}

			OnLessonStopped();

			// Results are saved before the report opens; if saving throws, the report is not
			// shown.
			SaveDataToDb();
			ShowFinalReport();
		}

		/// <summary>
		/// The answer set is cleared before PrepareDataForTesting, so the subclass fills it afresh.
		/// UpdateQuestionInfo runs last and reads question 0, so m_questionsList must not be empty
		/// by then.
		/// </summary>
		public virtual void StartLesson()
		{
			ResetTestingState();
			PrepareDataForTesting();
			RegisterInputDevice();
			SetupControlsForTesting();
			UpdateQuestionInfo();
		}

		protected void SetupControlsForTesting()
		{
			// The next and back settings in this branch are recomputed by UpdateQuestionInfo,
			// which StartLesson calls right afterwards.
			if (IsTimerUsed)
			{
				// One tick per second matches the seconds shown in the timer text.
				m_questionTimeoutTimer.Interval = 1000;
				m_timeRemain = QuestionTimeout;
				m_questionTimeoutTimer.Start();
				startTestButton.IsEnabled = true;
				pauseTestButton.IsEnabled = true;
				nextQuestionButton.IsEnabled = false;
				backTestButton.IsEnabled = false;
			}
			else
			{
				startTestButton.IsEnabled = false;
				backTestButton.IsEnabled = true;
				pauseTestButton.IsEnabled = false;
				nextQuestionButton.IsEnabled = true;
			}

			if (IsTestingMode)
			{
				test_off.Visibility = Visibility.Collapsed;
				test_on.Visibility = Visibility.Visible;
				StopTestButton.IsEnabled = true;
				// NextStudentControl follows TestingControlsEnabled, which the TestingState setter
				// sets.
				if (TestingControlsEnabled)
				{
					NextStudentControl.IsEnabled = true;
				}
				else
				{
					NextStudentControl.IsEnabled = false;
				}

				return;
			}

			StopTestButton.IsEnabled = false;
			NextStudentControl.IsEnabled = false;
			test_off.Visibility = Visibility.Visible;
			test_on.Visibility = Visibility.Collapsed;
			AnswersInfo.Visibility = Visibility.Collapsed;
			AnonymousStudentName.Visibility = Visibility.Collapsed;
			KnownStudentName.Visibility = Visibility.Collapsed;
		}

		protected virtual void ResetTestingState()
		{
			// Tag "0" means running; stepReport_OnHideReport resumes the timer only when it reads
			// "0".
			pauseTestButton.Tag = 0.ToString();
			play_pause_txt.Text = StopTestText;
			showComments.IsChecked = false;
			m_startLesson = DateTime.Now;
			m_startQuesting = DateTime.Now;
			timeProgressBar.Minimum = 0;
			// The bar spans 0 to QuestionTimeout, which DoTimerElapsed fills as seconds pass.
			timeProgressBar.Maximum = QuestionTimeout;
			timeProgressBar.Value = 0;
			CurrentQuestionNumber = 0;
			m_questionAnswersSet.Clear();
			CurrentStudentNumber = 1;
			AnswerApplied = false;
		}

		protected void PauseLesson()
		{
			// Tag and label are computed from the state before the toggle below.
			pauseTestButton.Tag = m_questionTimeoutTimer.Enabled ? 1.ToString() : 0.ToString();
			play_pause_txt.Text = m_questionTimeoutTimer.Enabled ? StartTestText : StopTestText;
			m_questionTimeoutTimer.Enabled ^= true;
			// A 30-second pause moves m_startQuesting 30 seconds later, so answer times leave the
			// pause out.
			if (!m_questionTimeoutTimer.Enabled)
				m_pauseTime = DateTime.Now;
			else
				m_startQuesting += DateTime.Now - m_pauseTime;
		}

		protected virtual void OnLessonStopped()
		{
			// do nothing by default
		}

		/// <summary>
		/// Empties the questions and answers and stops the timer; buttons and m_timeRemain are left
		/// as they were.
		/// </summary>
		public void ResetTicket()
		{
			m_questionsList.Clear();
			m_questionAnswersSet.Clear();
			m_questionTimeoutTimer.Enabled = false;
			CurrentQuestionNumber = 0;
			stepReport.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// The report of the session: a row for each attempt of each participant, a column for each
		/// question. Its start time is the TestDt the results are saved under.
		/// </summary>
		protected ReportBase GenerateFinalReportGrid()
		{
			// CurrentTicket must be set. A missing TicketCategory passes a null category name.
			// Questions are mapped to the entity type the report takes.
			return new TestFinalReportGenerator(CurrentTicket.Name, CurrentTicket.TicketCategory?.Name, CurrentTicket,
				Mapper.Map<List<Dorleria.NetExam.Infrastructure.EF.Shared.Entities.Question>>(m_questionsList), PersonsList, m_questionAnswersSet)
			{
				DtStart = m_startLesson,
				Group = CurrentGroup
			};
		}

		private void ShowFinalReport()
		{
			var reportWindow = new ReportWindow {
				Owner = Application.Current.MainWindow,
				Title = "Результаты теста",
				Report = GenerateFinalReportGrid() as TestFinalReportGenerator,
				WindowState = WindowState.Maximized
			};
			// ShowDialog blocks until the window closes, so StopLesson returns only after the user
			// has seen the report.
			reportWindow.ShowDialog();
		}

		protected void ShowOnStepReport(bool stopAfterClose)
		{
			if(IsTimerUsed) {
				m_questionTimeoutTimer.Enabled = false;
			}
			// Stored on the report itself and read back by stepReport_OnHideReport.
			stepReport.StopTestingAfterClose = stopAfterClose;

			List<StepReport.Students> reportWindowItemsSource = new List<StepReport.Students>();

			// A dynamic person list gets three summary rows that count persons by the result of
			// their last attempt. A fixed list gets one row per person.
			if (StudentsWindow.Current.Registrator.IsDynamicPersonList) {
				reportWindowItemsSource.Add(new StepReport.Students() {
					Name = "Ответили правильно",
					Value = GetPersonsAnswers().Count(q => q.Value.Last().Answer == LessonAnswer.ENAnswer.Right).ToString(),
					ShowColor = true,
					IsRightAnswer = true
				});

				reportWindowItemsSource.Add(new StepReport.Students() {
					Name = "Ответили неправильно",
					ShowColor = true,
					IsRightAnswer = false,
					Value = GetPersonsAnswers().Count(q => q.Value.Last().Answer == LessonAnswer.ENAnswer.Error).ToString()
				});

				reportWindowItemsSource.Add(new StepReport.Students() {
					ShowColor = false,
					Name = "Пропустили вопрос",
					Value = GetPersonsAnswers().Count(q => q.Value.Last().Answer == LessonAnswer.ENAnswer.Miss).ToString()
				});

			} else {
				// Persons are made distinct by Id. A Miss shows as skipped; otherwise the
				// truncated whole seconds of the last attempt are shown, so 7.9 s shows "7 сек.".
				reportWindowItemsSource = PersonsList.LambdaDistinct((a, b) => a.Id == b.Id).Select(p => {
					var stundet = new StepReport.Students { Name = p.Name };

					var answerEntry = m_questionAnswersSet[CurrentQuestionNumber].QuestionAnswers.FirstOrDefault(q => q.Key == p.Id);

					stundet.Value = answerEntry.Value.Last().Answer == LessonAnswer.ENAnswer.Miss ?
									"пропущено." :
									$"{(int)answerEntry.Value.Last().AnswerTime.TotalSeconds} сек.";

					stundet.IsRightAnswer = m_questionAnswersSet[CurrentQuestionNumber].QuestionAnswers
						.Any(q => q.Key == p.Id) && m_questionAnswersSet[CurrentQuestionNumber].QuestionAnswers.First(q => q.Key == p.Id).Value.Last()
						.Answer == LessonAnswer.ENAnswer.Right;

					// Color is shown for answered persons only, green or red by IsRightAnswer.
					stundet.ShowColor = m_questionAnswersSet[CurrentQuestionNumber].QuestionAnswers.FirstOrDefault(q => q.Key == p.Id).Value.Last().Answer != LessonAnswer.ENAnswer.Miss;
					return stundet;
				}).ToList();
			}

			stepReport.ItemsSource = reportWindowItemsSource;
			stepReport.Show();
		}

		private void stepReport_OnHideReport(object sender, EventArgs e)
		{
			if(((StepReport)sender).StopTestingAfterClose) {
				StopLesson();
				return;
			}

			// Without the timer there is nothing to resume. With it, the timer restarts only if
			// not paused, and the question clock restarts so time spent on the report is not
			// counted.
			if(IsTimerUsed) {
				if(pauseTestButton.Tag.ToString() == 0.ToString()) {
					m_questionTimeoutTimer.Enabled = true;
					m_startQuesting = DateTime.Now;
				}
				return;
			}
		}

		/// <summary>
		/// Nothing is written for a dynamic person list. Every insert defers saving, so all rows go
		/// in one transaction that commits at the end, or rolls back and rethrows.
		/// </summary>
		private void SaveDataToDb()
		{
			if (StudentsWindow.Current.Registrator.IsDynamicPersonList) {
				return;
			}

			var transactionProvider = QuestionService.UnitOfWork;

			transactionProvider.StartTransaction();

			try {
				// Collects the question ids already in the database, so only missing questions are
				// copied in.
				var allQuestionIds = m_questionAnswersSet
					.Where(q => q.QuestionId != Guid.Empty).Select(q => q.QuestionId)
				.Distinct().ToList();
				HashSet<Guid> existingQuestions = QuestionService.Where(q => allQuestionIds.Contains(q.Id)).Select(q => q.Id).ToList().ToHashSet();

				foreach (var q in m_questionAnswersSet) {
					if (q.QuestionId == Guid.Empty) {
						Logger.Trace("question id is empty");
						continue;
					}
					if (existingQuestions.Contains(q.QuestionId))
						continue;
					// A missing question is fetched from the ticket's question list and inserted
					// with its answers and, when absent, its image.
					var facadeQuestion = QuestionFacade.GetQuestionListByTicketId(CurrentTicket.Id, false).FirstOrDefault(x => x.Id == q.QuestionId);
					if (facadeQuestion == null) {
						Logger.Trace($"Question {q.QuestionId} not found in facade.");
						continue;
					}
					var question = Mapper.Map<Dorleria.NetExam.Infrastructure.EF.Shared.Entities.Question>(facadeQuestion);
					foreach (var answer in question.Answers) {
						AnswerService.Insert(answer, saveAutomatically: false);
					}

					if (question.ImageId.HasValue) {
						var imageId = question.ImageId.Value;
						if (!ImagesService.Any(img => img.Id == imageId)) {
							// The image's category is looked up by the theme name of the question
							// and created when no category has that name.
							string themeName = Catalogizer.GetThemeByQuestionId(CurrentTicket.TicketCategory.Id, question.Id)?.Name;
							var questionCategory =
								QuestionCategoryService.FirstOrDefault(cat => cat.Name == themeName);
							if (questionCategory == null) {
								questionCategory = new QuestionCategory {Id = Guid.NewGuid(), Name = themeName};
								QuestionCategoryService.Insert(questionCategory, saveAutomatically: false);
							}

							Image imageToAdd = new Image {Id = imageId, SmallImage = ImageFacade.GetImage(imageId, EImageType.SmallImage), BigImage = ImageFacade.GetImage(imageId, EImageType.BigImage), IsUserOwner = false};
							imageToAdd.Name = Guid.NewGuid().ToString();
							imageToAdd.QuestionCategory = questionCategory;

							ImagesService.Insert(imageToAdd, saveAutomatically: false);
						}
					}

					QuestionService.Insert(question, saveAutomatically: false);
				}


				// Each save makes a new archived copy of the ticket, and the results are attached
				// to that copy.
				var ticketToUse = new Ticket {Id = Guid.NewGuid(), Name = this.CurrentTicket.Name, IsArchive = true, IsReadOnly = this.CurrentTicket.IsReadOnly };
				// With more than one category, First needs one whose name matches the current
				// ticket's category. With zero or one, FirstOrDefault takes whatever is there, or
				// null.
				ticketToUse.TicketCategory = TicketCategoryService.Count() > 1 ? TicketCategoryService.First(i => i.Name == this.CurrentTicket.TicketCategory.Name) : TicketCategoryService.FirstOrDefault();

				TicketService.Insert(ticketToUse, saveAutomatically: false);

				// One row per attempt not yet flagged as saved. AttemptNumber is the zero-based
				// position in the person's list, and the answer enum is stored as an int.
				var testResultsToInsert = (from q in m_questionAnswersSet
										   where q.QuestionId != Guid.Empty
										   from answers in q.QuestionAnswers
										   from answerEntry in answers.Value.Select((answer, j) => (answer: answer, attempt: j))
										   where !answerEntry.answer.IsSaved
										   select new TestResult() {
											   Id = Guid.NewGuid(),
											   Ticket = ticketToUse,
											   QuestionId = q.QuestionId,
											   StudentId = answerEntry.answer.PersonId,
											   IsRightAnswer = (int)answerEntry.answer.Answer,
											   TestDt = m_startLesson,
											   AnwserNumber = answerEntry.answer.AnswerNumber,
											   AnswerTime = (int)answerEntry.answer.AnswerTime.TotalSeconds,
											   AttemptNumber = answerEntry.attempt
										   }).ToList();

				foreach (var testReslultToInsert in testResultsToInsert)
					TestResultService.Insert(testReslultToInsert, saveAutomatically: false);

				// Every attempt of every person is flagged as saved, and this happens before
				// commit. If the commit fails the flags stay set and the exception is rethrown
				// after rollback.
				foreach (var answer in m_questionAnswersSet.SelectMany(q => q.QuestionAnswers).SelectMany(a => a.Value))
					answer.IsSaved = true;

				transactionProvider.CommitTransaction();
			} catch (Exception e) {
				Logger.Error("SaveDataToDb failed: " + e);
				transactionProvider.RollbackTransaction();
				throw;
			}
		}

		protected void NewDataReceivedFrom(int rcId, int rcControllerId, List<int> data) {
			//Обработка только уникальных ответов.
			data = data.Distinct().ToList();
			// BeginInvoke queues the work on the UI thread without making the device thread wait.
			Dispatcher.BeginInvoke(new ProcessReceivedDataDelegate(ProcessAnswer), rcId, rcControllerId, data);
		}

		private void ProcessAnswer(int rcId, int rcControllerId, List<int> data)
		{
			if (!IsDataValid(rcId, data))
				return;
			if (!CanPersonAnswerQuestion(rcId))
				return;
			//Сохранить данные

			int answerNumber = SequenceToInt(data);

			// Set as soon as the input passes both checks, before the answer is stored.
			AnswerApplied = true;
			Guid id = GetPersonId(rcId);
			LessonAnswer la = GetLessonAnswer(data, answerNumber, id);

			SetAnswer(id, la);

			// The display is refreshed before the completion check, which may advance or, on the
			// last question, end the run.
			UpdateQuestionInfo();
			bool answersCompleted = IsAnswerSetCompleted();
			if (IsAnswersCompletedUsed & answersCompleted)
				SwitchQuestion();
			OnPropertyChanged(() => PersonAnswers);
		}

		/// <summary>
		/// Data holds 1-based answer positions. With correct flags [true, false, true, false],
		/// input [1, 3] keeps the answer right and counts 2, matching the 2 correct answers, so it
		/// is right. Input [1] counts 1 of 2 and is wrong. Any position past the answer count makes
		/// it wrong.
		/// </summary>
		private LessonAnswer GetLessonAnswer(List<int> data, int answerNumber, Guid id) {
			LessonAnswer la = new LessonAnswer() { AnswerNumber = answerNumber };
			var countCorrectChoosen = 0;
			for (var i = 0; i < data.Count; i++) {
				if (data[i] <= CurrentAnswerDescriptor.AnswerList.Count()) {
					if (i == 0)
						la.IsRightAnswer = CurrentAnswerDescriptor.IsRightAnswer[data[i]-1];
					else
						la.IsRightAnswer = CurrentAnswerDescriptor.IsRightAnswer[data[i] - 1] && la.IsRightAnswer;
				}
				else
					la.IsRightAnswer = false;
				// Counting continues only while every choice so far is correct.
				if(la.IsRightAnswer)
					countCorrectChoosen++;
			}

			//Защита от случая, когда выбраны не все правильные ответы
			if (la.IsRightAnswer) {
				la.IsRightAnswer =
				countCorrectChoosen == CurrentAnswerDescriptor.IsRightAnswer.Count(r => r) ;
			}

			// Answer time is measured from m_startQuesting, which PauseLesson shifts dorleria by
			// the pause length, so time spent paused is left out.
			la.AnswerTime = DateTime.Now - m_startQuesting;
			la.PersonId = id;
			// Tags the answer with the question shown when the input is processed.
			la.QuestionId = m_questionsList[CurrentQuestionNumber].Id;
			return la;
		}

		protected virtual void OnAnswerToggled(int toggledAnswerNumber) {
			// do nothing by default
		}

		private void startTestButton_Click(object sender, RoutedEventArgs e)
		{
			StartLesson();
		}

		private void pauseTestButton_Click(object sender, RoutedEventArgs e)
		{
			PauseLesson();
		}

		private void answerTestButton_Click(object sender, RoutedEventArgs e)
		{
			ApplyAnswer();
		}

		private void nextStudentButton_Click(object sender, RoutedEventArgs e)
		{
			StartLessonForNextStudent();
		}

		protected void stopTestButton_Click(object sender, RoutedEventArgs e)
		{
			// While the step report is visible, the button only hides it.
			if(stepReport.Visibility == Visibility.Visible) {
				stepReport.Hide();
				return;
			}

			StopLesson();
		}

		protected void nextQuestionButton_Click(object sender, RoutedEventArgs e)
		{
			SwitchQuestion();
		}

		protected void backTestButton_Click(object sender, RoutedEventArgs e)
		{
			// Keeps the index from going below zero.
			if (CurrentQuestionNumber <= 0)
				return;
			CurrentQuestionNumber--;
			UpdateQuestionInfo();
		}

		private void showAnswer_Click(object sender, RoutedEventArgs e)
		{
			ShowTrueAnswer();
		}

		protected void ShowTrueAnswer()
		{
			TicketContainer.HighlightCorrectAnswer = true;
		}

		private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Stops the timer when the control becomes invisible; becoming visible again does not
			// restart it.
			if (e.NewValue.Equals(false))
				m_questionTimeoutTimer.Enabled = false;
		}

		private delegate void ProcessReceivedDataDelegate(int rcId, int rcControllerId, List<int> data);

		/// <summary>
		/// Joins the digits into a number and makes it zero-based, so [2, 3] gives 23 - 1 = 22 and
		/// [1] gives 0.
		/// </summary>
		private static int SequenceToInt(List<int> data)
		{
			var result = data.Aggregate(0, (current, i) => current * 10 + i);
			return result - 1;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged([NotNull] Expression<Func<object>> selector)
		{
			var handler = PropertyChanged;
			if (handler == null)
				return;

			var propertyName = selector.Return(Property.GetName, null);
			handler(this, new PropertyChangedEventArgs(propertyName));
		}

		protected virtual void CandidateSelection_OnStartTestingRequested(object sender, IPerson person) { }
	}
}
