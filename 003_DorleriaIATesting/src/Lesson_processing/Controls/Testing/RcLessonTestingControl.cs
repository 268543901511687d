using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using Dorleria.IA_Testing.Lesson_processing.Data;
using Dorleria.IA_Testing.Modal_Windows;
using Dorleria.IA_Testing.RC_Controllers;
using Dorleria.NetExam.Infrastructure.Common.Data;

namespace Dorleria.IA_Testing.Lesson_processing.Controls.Testing
{
	/// <summary>
	/// РегЗанятие для работы с пультами
	/// </summary>
	public class RcLessonTestingControl : LessonTestingControlBase
	{
		/// <summary>
		/// Список зарегестрированных студентов
		/// </summary>
		public override IEnumerable<IPerson> PersonsList => m_personsList;

		/// <summary>
		/// По данной опции распознается, что режим вопрос-ответ, или же тестирование не использует виртуальные группы
		/// При тестировании нельзя использовать
		/// </summary>
		public override IEnumerable<IPerson> PersonsInGroup => throw new NotSupportedException();

		/// <summary>
		/// СПИСОК ВОПРОС-ОТВЕТ В РЕЖИМЕ ПРОВЕРОЧНОГО ТЕСТИРОВАНИЯ
		/// </summary>
		public override IEnumerable<object> PersonAnswers
		{
			get
			{
				var result = new List<object>();
				if (m_questionAnswersSet.Any() && IsTestingMode)
				{
					var curSet = m_questionAnswersSet[CurrentQuestionNumber];
					// A participant counts as registered for the current question only if their
					// latest answer entry is not a miss.
					result.AddRange(m_personsList.Select(pers => new { Name = pers.Rcid.ToString(), registered = curSet.QuestionAnswers.Keys.Contains(pers.Person.Id) && !curSet.QuestionAnswers[pers.Person.Id].Last().IsMissAnswer}));
				}
				// Returns the rows ordered by remote id as a number, so remote 10 sorts after
				// remote 9. It is empty when no answer sheets exist or outside testing mode. A
				// remote id that is not an integer would make int.Parse throw on enumeration.
				return result.OrderBy(r => int.Parse(((dynamic)r).Name));
			}
		}

		/// <summary>
		/// Группы пользователей в лекции
		/// </summary>
		private readonly List<RCPersonRegistration> m_personsList = new List<RCPersonRegistration>();

		/// <summary>
		/// Флаг: подключен ли занятие к пультам
		/// </summary>
		private bool m_isConnectedToRc;

		/// <summary>
		/// Установка состояний элементов интерфейса при инициализации
		/// </summary>
		protected override void SetupControlsInitialState()
		{
			NextStudentControl.Visibility = Visibility.Hidden;
			AnswerQuestionControl.Visibility = Visibility.Hidden;
			AnonymousStudentName.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// Подготовка к тестированию для всех элементов интерфейса
		/// </summary>
		protected override void ResetTestingState()
		{
			base.ResetTestingState();
			TestingState = ETestingState.Testing;
		}

		/// <summary>
		/// Подготовка всех данных для тестирования
		/// </summary>
		protected override void PrepareDataForTesting()
		{
			// Подготовка конструкции для сбора ответов
			foreach (var question in QuestionsList)
			{
				// Builds one sheet per question, in question order, so CurrentQuestionNumber
				// indexes both lists alike. Each participant starts with a Miss entry, which later
				// code relies on when it reads Last() and indexes by person id.
				m_questionAnswersSet.Add(new QuestionAnswersSet {QuestionId = question.Id});
				// Only participants registered at this moment get entries, so RegisterPersons must
				// run before this. Anyone added later has no key, and CanPersonAnswerQuestion
				// would throw for them.
				m_personsList.ForEach(
					person => m_questionAnswersSet.Last().Add(
						person.Person.Id,
						new LessonAnswer
						{
							Answer = LessonAnswer.ENAnswer.Miss,
							PersonId = person.Person.Id,
							QuestionId = question.Id
						}
					)
				);
			}
		}

		/// <summary>
		/// Регистрация устройства ввода
		/// </summary>
		protected override void RegisterInputDevice()
		{
			if (RCController.Instance.IsInitialized)
				ConnectToRc();
		}

		/// <summary>
		/// Автозапуск на тестирование в процессе прохождения тестирования 
		/// </summary>
		protected override void StartLessonForNextStudent()
		{
			throw new NotSupportedException("Тестирование с использованием пультов не поддерживает запуск тестирования для следующего участника");
		}

		/// <summary>
		/// Требуется ли закрыть урок при отключении RC
		/// </summary>
		public override bool ShouldClosedOnRcDisconnet => true;

		/// <summary>
		/// Поддержка возможности регистрации участников занятия
		/// </summary>
		public override bool SupportRegisterPersons => true;

		/// <summary>
		/// Какие-либо ответы на данный момнт выбраны
		/// </summary>
		public override bool AnyAnswerSelected => throw new NotSupportedException("Тестирования с использованием пультов не поддерживает подсветку выбранных ответов");

		/// <summary>
		/// Событие при остановке занятия
		/// </summary>
		protected override void OnLessonStopped()
		{
			DisconnectFromRc();
		}
		#region RC
		/// <summary>
		/// Присоединиться к пультам
		/// </summary>
		private void ConnectToRc()
		{
			// The guard keeps handlers from being attached twice, which would process every remote
			// event twice.
			if (m_isConnectedToRc)
				return;

			RCController.Instance.NewDataReceivedFrom += NewDataReceivedFrom;
			RCController.Instance.OnCommand += OnRCCommand;
			m_isConnectedToRc = true;
		}

		/// <summary>
		/// Отсоединиться от пультов
		/// </summary>
		public void DisconnectFromRc()
		{
			// The guard keeps repeated stop calls from detaching handlers that were never
			// attached.
			if (!m_isConnectedToRc)
				return;
			RCController.Instance.NewDataReceivedFrom -= NewDataReceivedFrom;
			RCController.Instance.OnCommand -= OnRCCommand;
			m_isConnectedToRc = false;
		}

		/// <summary>
		/// Обработка команды с RC
		/// </summary>
		/// <param name="rcId">Идентификатор пульта</param>
		/// <param name="rcControllerId">ID контроллера</param>
		/// <param name="code">Команда</param>
		private void OnRCCommand(int rcId, int rcControllerId, ConnectionClass.RCCodes code)
		{
			// Every navigation command is accepted only from an instructor remote. Participants'
			// button presses are ignored here.
			if (!RCController.Instance.InstructorRcids.Contains(rcId)) // команда пришла не от инструктора - не обрабатываем
				return;

			// Remote events may arrive off the UI thread, so each action is marshalled through the
			// Dispatcher before it touches controls.
			switch (code)
			{
				case ConnectionClass.RCCodes.rcButton1:
					// Назад
					Dispatcher.BeginInvoke(new Action(() =>
					{
						// While the step report is open, the back, next, show-answer, info and
						// stop buttons only close it and do nothing else.
						if (stepReport.Visibility == Visibility.Visible)
						{
							stepReport.Hide();
						}
						else
						{
							// Going back is allowed only outside testing mode.
							if (!IsTestingMode && backTestButton.IsEnabled)
								backTestButton_Click(this, new RoutedEventArgs());
						}
					}));
					break;
				case ConnectionClass.RCCodes.rcButton2:
					// Далее 
					Dispatcher.BeginInvoke(new Action(() =>
					{
						if (stepReport.Visibility == Visibility.Visible)
						{
							stepReport.Hide();
						}
						else
						{
							// Next moves to the following question while possible. On the last
							// step it stops the test instead, if stopping is enabled.
							if (nextQuestionButton.IsEnabled)
								nextQuestionButton_Click(this, new RoutedEventArgs());
							else if (StopTestButton.IsEnabled)
								stopTestButton_Click(this, new RoutedEventArgs());
						}
					}));
					break;
				case ConnectionClass.RCCodes.rcButtonYes:
					// Большой шрифт
					Dispatcher.BeginInvoke(new Action(() => { sFintSize.Value++; }));
					break;
				case ConnectionClass.RCCodes.rcButtonNo:
					// Маленький шрифт
					Dispatcher.BeginInvoke(new Action(() => { sFintSize.Value--; }));
					break;
				case ConnectionClass.RCCodes.rcButtonRing:
					// Показать ответ
					Dispatcher.BeginInvoke(new Action(() =>
					{
						if (stepReport.Visibility == Visibility.Visible)
						{
							stepReport.Hide();
						}
						else
						{
							if (!IsTestingMode)
								ShowTrueAnswer();
						}
					}));
					break;
				case ConnectionClass.RCCodes.rcButtonStart:
					// Старт = Пауза при тестировании
					Dispatcher.BeginInvoke(new Action(() =>
					{
						// Pause is handled only while the question timer is running. Info handles
						// the case where the timer has stopped.
						if (IsTestingMode && m_questionTimeoutTimer.Enabled)
							PauseLesson();
					}));
					break;
				case ConnectionClass.RCCodes.rcButtonInfo:
					// Инфо
					Dispatcher.BeginInvoke(new Action(() =>
					{
						if (stepReport.Visibility == Visibility.Visible)
						{
							stepReport.Hide();
						}
						else
						{
							if (IsTestingMode && !m_questionTimeoutTimer.Enabled &&
								pauseTestButton.IsEnabled)
								PauseLesson();
						}
					}));
					break;
				case ConnectionClass.RCCodes.rcButtonStop:
				case ConnectionClass.RCCodes.rcButtonMenu:
					// Стоп = Стоп тестирования
					new Thread(delegate ()
					{
						Dispatcher.BeginInvoke(new Action(() =>
						{
							if (stepReport.Visibility == Visibility.Visible)
							{
								stepReport.Hide();
							}
							else
							{
								StopLesson();
							}
						}));

					}).Start();
					break;
				default:
					// Buttons 5 and 6 scroll the question area one line left or right. Any other
					// code is ignored.
					if (code == ConnectionClass.RCCodes.rcButton5)
					{
						new Thread(
							delegate ()
							{
								Dispatcher.BeginInvoke(
									new Action(
										() =>
										{
											TicketContainer.scrollStudent.LineLeft();
										}));
							}).Start();
					}
					if (code == ConnectionClass.RCCodes.rcButton6)
					{
						new Thread(
							delegate ()
							{
								Dispatcher.BeginInvoke(
									new Action(
										() =>
										{
											TicketContainer.scrollStudent.LineRight();
										}));
							}).Start();
					}
					break;
			}
		}
		#endregion

		/// <summary>
		/// После окончания прохождения группой викторины
		/// </summary>
		protected override void OnAllQuestionsCompleted()
		{
			StopLesson();
		}

		/// <summary>
		/// Получение верного количества ответов для текущего вопроса
		/// </summary>
		protected override string GetAnswersCount()
		{
			// Shows answered over registered, for example 7/12 when seven of twelve participants
			// have a latest entry that is not a miss.
			return string.Format("{0}/{1}",
									 m_questionAnswersSet[CurrentQuestionNumber].QuestionAnswers.Count(
										 keyValuePair =>
										 keyValuePair.Value.Last().Answer !=
										 LessonAnswer.ENAnswer.Miss), m_personsList.Count);
		}

		/// <summary>
		/// Проверка, нарешал ли пользователь
		/// </summary>
		protected override bool IsAnswerSetCompleted()
		{
			// Returns true on an empty sheet, since All is true for no participants.
			return m_questionAnswersSet[CurrentQuestionNumber].QuestionAnswers.All(w => w.Value.Last().Answer != LessonAnswer.ENAnswer.Miss);
		}

		/// <summary>
		/// Проверка, может ли пользователь выбрать ответ
		/// </summary>
		/// <param name="rcId">его пульт</param>
		protected override bool CanPersonAnswerQuestion(int rcId)
		{
			// Проверка, может ли пользователь выбрать ответ
			var person = m_personsList.Find(item => item.Rcid == rcId);
			// A participant may answer only while their latest entry for the current question is
			// still a miss, so the first answer counts and later ones are refused.
			return person != null && m_questionAnswersSet[CurrentQuestionNumber].QuestionAnswers[person.Person.Id].Last().Answer == LessonAnswer.ENAnswer.Miss;
		}

		/// <summary>
		/// Получить ID пользователя по его пульту
		/// </summary>
		/// <param name="rcId"></param>
		/// <returns>ID пользователя</returns>
		protected override Guid GetPersonId(int rcId)
		{
			// Throws if no participant has this remote. Callers are expected to check
			// CanPersonAnswerQuestion first.
			return m_personsList.Find(item => item.Rcid == rcId).Person.Id;
		}

		/// <summary>
		/// Запись ответа пользователя в консрукцию m_questionAnswersSet
		/// </summary>
		protected override void ApplyAnswer()
		{
			throw new NotSupportedException("Тестирование с использованием пультов не поддерживает отправку ответов через UI");
		}

		/// <summary>
		/// Регистрация участников
		/// </summary>
		public override void RegisterPersons(IEnumerable<RCPersonRegistration> persons)
		{
			// Replaces the whole list. Remotes that were registered before but are not passed now
			// stop being recognised.
			m_personsList.Clear();
			m_personsList.AddRange(persons);
		}

		/// <summary>
		/// Валидация данных, полученных от RC
		/// </summary>
		protected override bool IsDataValid(int rcId, List<int> data)
		{
			// Instructor remotes send commands, not answers, so their data is never taken as an
			// answer.
			if (RCController.Instance.InstructorRcids.Contains(rcId))
				return false;

			// When a timer is used, answers count only while it runs, so a paused or expired
			// question refuses them.
			if (IsTimerUsed && !m_questionTimeoutTimer.Enabled)
				return false;

			if (stepReport.IsVisible)
				return false;

			// Only choices from 1 to 9 are accepted, and one value out of range rejects the whole
			// set.
			if (data.Any(i => i < 1 || i > 9))
				return false;

			// An empty set is rejected, because Any on an empty list passed the range check above.
			if (!data.Any())
				return false;

			return true;
		}

		/// <summary>
		/// Получить ответы пользователей по текущему вопросу
		/// </summary>
		/// <returns></returns>
		protected override Dictionary<Guid, List<LessonAnswer>> GetPersonsAnswers()
		{
			// Returns the live dictionary, not a copy, so changes made by the caller also change
			// the stored sheet.
			return m_questionAnswersSet[CurrentQuestionNumber].QuestionAnswers;
		}
	}
}
