/*
 * Implements lesson testing where participants answer one at a time at the keyboard. Keys are
 * caught at the parent window: digits 1 to 9 toggle the answers of the current question and Enter
 * submits them, while the registration state lets keys through. Each new participant is appended
 * to a list whose last entry is the current one, and gets a Miss answer on every question until it
 * answers. Start-of-lesson and start-of-testing steps go to an anonymous or a group strategy,
 * chosen by CurrentGroup.
 */
using Dorleria.IA_Testing.Lesson_processing.Data;
using Dorleria.IA_Testing.Lesson_processing.Services;
using Dorleria.IA_Testing.Modal_Windows;
using Dorleria.NetExam.Infrastructure.Common.Data;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using Dorleria.NetExam.Infrastructure.EF.Shared.Services;
using Dorleria.Toolkit.Annotations;
using Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Dorleria.IA_Testing.Lesson_processing.Controls.Testing
{
    /// <summary>
    /// Control implementing keyboard input mode
    /// </summary>
    internal class KeyboardLessonTestingControl : LessonTestingControlBase
    {
        /// <summary>
        /// Guards AttachToKeyboard so the key handler is subscribed to the window at most once.
        /// DetachFromKeyboard clears it.
        /// </summary>
        private bool m_attachedToKeyboard;

        /// <summary>
        /// The window the key handler was attached to. Once unloaded, the control is no longer in
        /// it, so GetWindow cannot find it again.
        /// </summary>
        private Window m_keyboardWindow;

        /// <summary>
        /// Participants in order of arrival. A retaking student is appended again, and the last
        /// entry is always the current participant.
        /// </summary>
        private readonly List<Person> m_personsList = new List<Person>();
        /// <summary>
        /// Holds the 1-based numbers of the answers selected for the current question.
        /// TryToggleAnswer keeps it in step with each answer's IsSelected.
        /// </summary>
        private readonly HashSet<int> m_answers = new HashSet<int>();

        private IKeyboardTestingStrategy m_currentTestingStrategy;
        private Group m_currentGroup;

        private readonly KeyboardAnonymousTestingStrategy m_keyboardAnonymousTestingStrategy =
            new KeyboardAnonymousTestingStrategy();

        private readonly KeyboardGroupTestingStrategy m_keyboardGroupTestingStrategy = new KeyboardGroupTestingStrategy();

        /// <summary>
        /// Constructor
        /// </summary>
        public KeyboardLessonTestingControl()
        {
            // Anonymous until a group is set.
            m_currentTestingStrategy = m_keyboardAnonymousTestingStrategy;
        }

        public override Group CurrentGroup
        {
            get => m_currentGroup;

            // A group switches to the group strategy and null switches back to anonymous. The
            // strategy is read at each later call, so changing the group affects the next lesson
            // step.
            set
            {
                if (value == null)
                {
                    m_currentTestingStrategy = m_keyboardAnonymousTestingStrategy;
                }
                else
                {
                    m_currentTestingStrategy = m_keyboardGroupTestingStrategy;
                }

                m_currentGroup = value;
            }
        }

        /// <summary>
        /// <see cref="Person"/> чей ответ вносился последним.
        /// null -- если ни один участник ещё не ответил.
        /// </summary>
        public override IPerson CurrentStudent => m_personsList.LastOrDefault();

        public override IEnumerable<object> PersonAnswers => Array.Empty<object>();

        public override IEnumerable<IPerson> PersonsList => m_personsList;

        /// <summary>
        /// Null rather than empty when no group is set. Each read builds new Person objects sorted
        /// by name.
        /// </summary>
        public override IEnumerable<IPerson> PersonsInGroup => CurrentGroup?.Students.OrderBy(student => student.Name)
                                                                      .Select(student => new Person
                                                                      {
                                                                          Id = student.Id, Name = student.Name
                                                                      });


        /// <summary>
        /// Был ли выбран хотя бы один ответ
        /// </summary>
        public override bool AnyAnswerSelected => m_answers.Count > 0;

        /// <summary>
        /// Keyboard input does not go through the receiver, so this mode reports that it need not
        /// close when the receiver disconnects.
        /// </summary>
        public override bool ShouldClosedOnRcDisconnet => false;

        /// <summary>
        /// Обработчик выгрузки контрола
        /// Отключается от клавиатуры
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void OnUnloaded(object sender, RoutedEventArgs e)
        {
            DetachFromKeyboard();
        }

        /// <summary>
        /// Вызывается при регистрации устройства ввода
        /// Регистрирует клавиатуру
        /// </summary>
        protected override void RegisterInputDevice()
        {
            AttachToKeyboard();
        }

        /// <summary>
        /// Обработчик переключения ответа
        /// </summary>
        /// <param name="toggledAnswerNumber">Номер переключенного ответа</param>
        protected override void OnAnswerToggled(int toggledAnswerNumber)
        {
            // Uses the same 0-based index and the same checks as the number keys.
            TryToggleAnswer(toggledAnswerNumber);
        }

        /// <summary>
        /// Подключает обработчик нажатия клавиш
        /// </summary>
        private void AttachToKeyboard()
        {
            if (m_attachedToKeyboard)
            {
                return;
            }

            // Keys are taken from the whole window's PreviewKeyDown, so digits are seen before a
            // focused child control handles them. The window is kept so the handler can be
            // detached later.
            var parentWindow = Window.GetWindow(this);
            parentWindow.PreviewKeyDown += OnPreviewKeyDown;
            m_keyboardWindow = parentWindow;
            m_attachedToKeyboard = true;
        }

        /// <summary>
        /// Обраюотчик нажатия клавиши
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // During registration keys pass through to other controls. In any other state every
            // key is marked handled, even keys HandleKey ignores.
            if (TestingState == ETestingState.Register)
            {
                return;
            }

            e.Handled = true;
            HandleKey(e.Key);
        }

        /// <summary>
        /// Отключает обработчик нажатия клавиш
        /// </summary>
        private void DetachFromKeyboard()
        {
            var parentWindow = m_keyboardWindow;
            if (parentWindow != null)
            {
                parentWindow.PreviewKeyDown -= OnPreviewKeyDown;
            }
            m_keyboardWindow = null;
            // Reset so a later RegisterInputDevice attaches again.
            m_attachedToKeyboard = false;
        }

        /// <summary>
        /// Обработка нажатой клавиши
        /// </summary>
        /// <param name="key">Клавиша</param>
        private void HandleKey(Key key)
        {
            // Keys are ignored outside testing mode and while the step report is shown.
            if (!IsTestingMode || stepReport.IsVisible)
            {
                return;
            }

            if (key >= Key.NumPad1 && key <= Key.NumPad9)
            {
                // Key enum values are consecutive, so NumPad3 minus NumPad1 gives the 0-based
                // index 2, which TryToggleAnswer turns back into answer number 3.
                var answerNumber = key - Key.NumPad1;
                TryToggleAnswer(answerNumber);
                return;
            }

            if (key >= Key.D1 && key <= Key.D9)
            {
                var answerNumber = key - Key.D1;
                TryToggleAnswer(answerNumber);
                return;
            }

            // Enter submits the current selection, even when it is empty.
            if (key == Key.Return)
            {
                ApplyAnswers();
            }
        }

        protected override void OnStateChangedToTesting()
        {
            m_currentTestingStrategy.OnStateChangedToTesting(this);
        }

        protected override void OnAllQuestionsCompleted()
        {
            StartLessonForNextStudent();
        }

        protected override void StartLessonForNextStudent()
        {
            if (OnStepReportEnabled)
            {
                ShowOnStepReport(false);
            }

            // The number is advanced before returning to registration, so the next automatically
            // named participant receives it.
            CurrentStudentNumber++;
            ToRegisterState();
        }

        protected override void CandidateSelection_OnStartTestingRequested(object sender, IPerson person)
        {
            m_currentTestingStrategy.OnStartTestingRequested(this, person);
        }

        /// <summary>
        /// Производит инициализацию перехода к следующему участнику
        /// </summary>
        public void ProcessStartingLessonForNextStudent([CanBeNull] Person nextStudent = null)
        {
            StopTestButtonPanel.IsEnabled = true;
            TestingState = ETestingState.Testing;
            pauseTestButton.Tag = 0.ToString();

            showComments.IsChecked = false;
            timeProgressBar.Minimum = 0;
            timeProgressBar.Maximum = QuestionTimeout;
            timeProgressBar.Value = 0;

            AnswerApplied = false;
            CurrentQuestionNumber = 0;

            m_startQuesting = DateTime.Now;

            // Without a given person, an anonymous one is made from CurrentStudentNumber: number 3
            // gives the name "Участник 3".
            if (nextStudent == null)
            {
                nextStudent = new Person
                {
                    Id = Guid.NewGuid(), SequenceNumber = CurrentStudentNumber, Name = $"Участник {CurrentStudentNumber}"
                };
            }

            // Adding the person makes it CurrentStudent, and the notification refreshes bindings
            // to it.
            m_personsList.Add(nextStudent);
            OnPropertyChanged(() => CurrentStudent);


            // m_questionAnswersSet is indexed in step with m_questionsList, because
            // PrepareDataForTesting builds it in question order. Each question has its selections
            // cleared and gets a Miss entry for this participant, so an unanswered question counts
            // as missed.
            for (var i = 0; i < m_questionsList.Count; i++)
            {
                m_questionsList[i].Answers.ForEach(answer => answer.IsSelected = false);

                m_questionAnswersSet[i].Add(nextStudent.Id, new LessonAnswer
                {
                    Answer = LessonAnswer.ENAnswer.Miss, PersonId = nextStudent.Id, QuestionId = m_questionsList[i].Id
                });
            }

            SetupControlsForTesting();
            UpdateQuestionInfo();
        }

        protected override void SwitchQuestion()
        {
            base.SwitchQuestion();

            // The previous question's selections are dropped so they are not submitted with the
            // next one.
            ClearAnswers();
        }

        public override void StartLesson()
        {
            m_currentTestingStrategy.StartLesson(this);
            base.StartLesson();
        }

        protected override void ResetTestingState()
        {
            base.ResetTestingState();

            StopTestButtonPanel.IsEnabled = false;
            // Participants and selections are dropped. The control returns to registration only in
            // testing mode.
            m_personsList.Clear();
            ClearAnswers();

            if (IsTestingMode)
            {
                ToRegisterState();
            }
        }

        /// <summary>
        /// Переключает состояние на регистрацию
        /// </summary>
        public void ToRegisterState()
        {
            ClearAnswers();
            TestingState = ETestingState.Register;
            // PersonsInGroup is rebuilt on each read, so notifying it reloads anything bound to
            // it.
            OnPropertyChanged(() => PersonsInGroup);
        }

        /// <summary>
        /// Очищает ответы
        /// </summary>
        private void ClearAnswers()
        {
            m_answers.Clear();
            OnPropertyChanged(() => AnyAnswerSelected);
        }

        protected override void PrepareDataForTesting()
        {
            foreach (var question in m_questionsList)
            {
                // Builds one answer set per question, in question order, which the index-based
                // lookups rely on. A Miss entry is added only if a participant already exists.
                m_questionAnswersSet.Add(new QuestionAnswersSet {QuestionId = question.Id});

                if (CurrentStudent != null)
                {
                    m_questionAnswersSet.Last().Add(CurrentStudent.Id, new LessonAnswer
                    {
                        Answer = LessonAnswer.ENAnswer.Miss, PersonId = CurrentStudent.Id, QuestionId = question.Id
                    });
                }
            }
        }

        private void ApplyAnswers()
        {
            // GetPersonId ignores the id passed, so the data is filed under the current
            // participant. The selection is then cleared.
            NewDataReceivedFrom(CurrentStudentNumber, 0, m_answers.ToList());
            ClearAnswers();
        }


        protected override string GetAnswersCount()
        {
            // Before any participant exists, an empty string is shown.
            if (CurrentStudent == null)
            {
                return String.Empty;
            }

            //По сокращенному тесту неверным может быть только ответ который был дан
            var errors =
                m_questionAnswersSet[CurrentQuestionNumber].QuestionAnswers[CurrentStudent.Id].Last().Answer !=
                LessonAnswer.ENAnswer.Miss
                    ? 1
                    : 0;

            // Gives "1/1" once the current participant's latest answer is no longer Miss, and
            // "0/1" otherwise.
            return $"{errors}/1";
        }


        protected override Dictionary<Guid, List<LessonAnswer>> GetPersonsAnswers()
        {
            // Only the current participant's answers are reported.
            return new Dictionary<Guid, List<LessonAnswer>>
            {
                [CurrentStudent.Id] = m_questionAnswersSet[CurrentQuestionNumber].QuestionAnswers[CurrentStudent.Id]
            };
        }

        /// <summary>
        /// Переключает ответ
        /// </summary>
        /// <param name="answerNumber">Номер ответа</param>
        private void TryToggleAnswer(int answerNumber)
        {
            // No toggling after the answer has been applied.
            if (AnswerApplied)
            {
                return;
            }

            // Turns the index into a 1-based number. For example, with three answers, index 3 (key
            // 4) gives 4, which is greater than 3, so it is ignored.
            answerNumber += 1;

            if (answerNumber > m_questionsList[CurrentQuestionNumber].Answers.Count)
            {
                return;
            }

            var answer = m_questionsList[CurrentQuestionNumber].Answers[answerNumber - 1];

            answer.IsSelected = !answer.IsSelected;
            // Answer does not notify, so the answers on screen are rebuilt to show the change.
            TicketContainer.AnswersControl.Items.Refresh();

            // Add returns false when the number is already present, which means the answer was
            // just deselected, so the number is removed.
            if (!m_answers.Add(answerNumber))
            {
                m_answers.Remove(answerNumber);
            }

            OnPropertyChanged(() => AnyAnswerSelected);
        }

        protected override bool IsDataValid(int rcId, List<int> data)
        {
            // Data is refused while the step report is shown. When the timer is used, the question
            // timer must also be running.
            if (!IsTimerUsed)
            {
                return !stepReport.IsVisible;
            }

            return m_questionTimeoutTimer.Enabled && !stepReport.IsVisible;
        }

        protected override void ApplyAnswer()
        {
            NewDataReceivedFrom(CurrentStudentNumber, 0, m_answers.ToList());
            ClearAnswers();
        }

        protected override Guid GetPersonId(int rcId)
        {
            // Keyboard input has no per-device participants, so every rcId maps to the last added
            // participant, or to Guid.Empty before anyone is added.
            return CurrentStudent?.Id ?? Guid.Empty;
        }

        protected override bool IsAnswerSetCompleted()
        {
            // The set counts as complete once the current participant's latest answer is no longer
            // Miss. A student who retakes keeps the place of the first attempt among the answers,
            // so the participant is found by id, not by position.
            return m_questionAnswersSet[CurrentQuestionNumber].QuestionAnswers[CurrentStudent.Id]
                                                              .Last().Answer !=
                   LessonAnswer.ENAnswer.Miss;
        }

        protected override bool CanPersonAnswerQuestion(int rcId)
        {
            // True only while the latest entry is still Miss, so each attempt can answer a
            // question once.
            return m_questionAnswersSet[CurrentQuestionNumber].QuestionAnswers[GetPersonId(rcId)].Last().Answer ==
                   LessonAnswer.ENAnswer.Miss;
        }

        public override void RegisterPersons(IEnumerable<RCPersonRegistration> persons)
        {
            // Matches SupportRegisterPersons returning false. Participants are added one at a time
            // through ProcessStartingLessonForNextStudent instead.
            throw new NotSupportedException("Клавиатурный режим тестирования не поддерживает регистрацию участников");
        }

        public override bool SupportRegisterPersons => false;
    }
}
