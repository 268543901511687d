/*
 * Modal WPF window that steps through a ticket's questions after a test, showing each question's
 * text, answers, comments, image id and recorded person answers. Show sets the ticket, test time
 * and answer dictionary, runs LoadData once and opens the dialog. Every later change goes through
 * LoadData again. Questions are paged ten at a time through First10Index, and the number list, the
 * Back/Next buttons and instructor remote-control commands all move CurrentQuestionNumber or
 * First10Index and then reload.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Dorleria.Toolkit.WPF;
using Dorleria.NetExam.Infrastructure.EF.Shared.Services;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using Unity;
using Dorleria.Toolkit.Extensions;
using Dorleria.IA_Testing.RC_Controllers;
using ConnectionClass;

namespace Dorleria.IA_Testing.Lesson_processing.Controls
{
	public partial class ViewErrors : INotifyPropertyChanged
	{
		private Guid m_currentImageId;

		/// <summary>
		/// Private, so the window can only be built through Show, which supplies the data LoadData
		/// needs.
		/// </summary>
		private ViewErrors() 
		{
			// Runs before InitializeComponent and before any LoadData call, which reads the
			// [Dependency] TestResultService.
			this.BuildUp();

			InitializeComponent();

			// A value of -1 matches no question's OriginalNum, so the first LoadData shows no
			// question until the number list selects one.
			this.CurrentQuestionNumber = -1;
		}

		public Guid CurrentImageId
		{
			get { return m_currentImageId; }
			set
			{
				if (m_currentImageId != value)
				{
					this.m_currentImageId = value;
					OnPropertyChanged("CurrentImageId");
				}
			}
		}

		/// <summary>
		/// Server Api for Ticket and Test results
		/// </summary>
		[Dependency]
		public ITestResultService TestResultService { get; set; }

		private DateTime? TestingDt { get; set; }

		private Ticket CurrentTicket { get; set; }

		private Dictionary<Guid, List<PersonAnswer>> PersonAnswers { get; set; }

		private int CurrentQuestionNumber { get; set; }

		/// <summary>
		/// Zero-based OriginalNum of the first question on the current page; it moves in steps of
		/// 10.
		/// </summary>
		private int First10Index { get; set; }

		private void LoadData()
		{
			Question resultQuestion = null;
			var testResults = TestResultService.SelectWithQuestion().Where(t => t.TestDt == TestingDt);

			if (testResults.Any())
			{
				CurrentTicket = testResults.Select(x => x.Ticket).Distinct().FirstOrDefault();
				var firstTestResult = testResults.FirstOrDefault(t => t.Question.OriginalNum == this.CurrentQuestionNumber && t.QuestionId == t.Question.Id);

				if (firstTestResult != null)
				{
					resultQuestion = firstTestResult.Question;
				}
			}
			else
			{
				resultQuestion = CurrentTicket.Questions.FirstOrDefault(q => q.OriginalNum == this.CurrentQuestionNumber);
			}

			if (resultQuestion != null)
			{
				this.tbName.Text = CurrentTicket?.Name;
				this.tbQuestionText.Text = resultQuestion.Text;
				this.lbAnswers.ItemsSource = GetOldQuestionAnswers(resultQuestion);
				this.tbComments.Text = resultQuestion.Comments;
				this.CurrentImageId = resultQuestion.ImageId ?? Guid.Empty;
				// The dictionary indexer throws if PersonAnswers has no entry for the shown
				// question's Id.
				var personAnswers = PersonAnswers[resultQuestion.Id];
				this.lbPersonAnswers.ItemsSource = personAnswers;
			}

			var list = new List<NavigIndex>();
			// The number list is rebuilt only when it is missing or lacks the current page's first
			// number, which happens after paging. Setting SelectedItem below raises
			// SelectionChanged, and that calls LoadData again. The inner call finds the page
			// already listed and skips the rebuild.
			if (!(this.lbQuestionsNumbers.ItemsSource is List<NavigIndex> listModel) || listModel.All(i => i.Number != First10Index + 1))
			{
				// Lists up to ten 1-based numbers and stops at the first OriginalNum with no
				// question. For example, First10Index 10 with questions 0 to 14 lists 11 to 15.
				for (int curIndex = First10Index; curIndex < First10Index + 10; curIndex++)
				{
					Question quest = null;

					if (testResults.Any())
					{
						var firstTestResult = testResults.FirstOrDefault(t => t.Question.OriginalNum == curIndex);
						if (firstTestResult != null)
						{
							quest = firstTestResult.Question;
						}
					}
					else if (CurrentTicket != null)
					{
						quest = CurrentTicket.Questions.FirstOrDefault(q => q.OriginalNum == curIndex);
					}

					CurrentImageId = quest?.ImageId ?? Guid.Empty;
					if (quest == null)
					{
						break;
					}

					list.Add(new NavigIndex {Number = curIndex + 1});
				}

				lbQuestionsNumbers.ItemsSource = list;
				lbQuestionsNumbers.SelectedItem = list.FirstOrDefault();
			}

			BtnBack.IsEnabled = First10Index > 0;
			if (testResults.Any())
			{
				// Next stays enabled while another page exists. With 25 distinct questions,
				// First10Index 10 gives 10 < 15, so it is enabled; First10Index 20 gives 20 < 15,
				// so it is disabled.
				BtnNext.IsEnabled = First10Index < testResults.Select(w => w.Question.OriginalNum).Distinct().Count() - 10;
			}
			else if (CurrentTicket != null)
			{
				BtnNext.IsEnabled = First10Index < CurrentTicket.Questions.Count - 10;
			}

			var firstStudentId = testResults.FirstOrDefault()?.StudentId;
			// Counts the distinct questions answered by the first result's student. The count is
			// zero when there are no results, and then the ticket's question count is used as the
			// total.
			var count = firstStudentId != null ?
				testResults.Where(testResult => testResult.StudentId == firstStudentId.Value).ToList().LambdaDistinct((a, b) => a.QuestionId == b.QuestionId).Count()
				: 0;

			if (CurrentTicket != null)
			{
				// For example, CurrentQuestionNumber 4 with 20 questions shows "5 из 20".
				this.tbQuestionInfo.Text = $"{this.CurrentQuestionNumber + 1} из {(count == 0 ? CurrentTicket.Questions.Count : count)}";
			}
		}

		/// <summary>
		/// Copies the answers into new Answer objects ordered by OrdinalNumber.
		/// </summary>
		private static IEnumerable<Answer> GetOldQuestionAnswers(Question curQuest)
		{
			return curQuest.Answers.OrderBy(a => a.OrdinalNumber).Select(x => new Answer
			{
				Id = x.Id,
				OrdinalNumber = x.OrdinalNumber,
				Question = x.Question,
				QuestionId = x.QuestionId,
				Text = x.Text,
				IsCorrect = x.IsCorrect
			});
		}

		internal static void Show(Window parent, Ticket ticket, Dictionary<Guid, List<PersonAnswer>> personAnswers, DateTime? testDt)
		{
			var window = new ViewErrors
			{
				Owner = parent,
				CurrentTicket = ticket,
				TestingDt = testDt,
				PersonAnswers = personAnswers
			};

			window.LoadData();

			window.ShowDialog();
		}

		/// <summary>
		/// The selected NavigIndex number is 1-based and becomes the zero-based
		/// CurrentQuestionNumber. With nothing selected, the question fields are cleared and the
		/// info text shows 0 out of the distinct question count.
		/// </summary>
		private void lbQuestionsNumbers_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			if (lbQuestionsNumbers.SelectedItem != null)
			{
				this.CurrentQuestionNumber = (lbQuestionsNumbers.SelectedItem as NavigIndex).Number - 1;
				this.LoadData();
			}
			else
			{
				this.tbName.Text = CurrentTicket.Name;
				this.tbQuestionText.Text = string.Empty;
				this.lbAnswers.ItemsSource = null;
				this.tbQuestionInfo.Text = $"{"0"} из {TestResultService.Where(t => t.TestDt == TestingDt).Select(s => s.Question.OriginalNum).Distinct().Count()}";
				this.tbComments.Text = string.Empty;
				this.CurrentImageId = Guid.Empty;
			}
		}

		private void BtnBack_Click(object sender, RoutedEventArgs e)
		{
			if (First10Index == 0)
			{
				return;
			}

			First10Index -= 10;

			LoadData();
			// After paging back, selects the highest number on the new page, so stepping back
			// lands on that page's last question.
			var modelForBack = this.lbQuestionsNumbers.ItemsSource as List<NavigIndex>;
			this.lbQuestionsNumbers.SelectedItem = modelForBack.OrderByDescending(i => i.Number).FirstOrDefault();
		}

		private void BtnNext_Click(object sender, RoutedEventArgs e)
		{
			//<!-- постраничная навигация -->
			var testResults = TestResultService.Where(t => t.TestDt == TestingDt);
			// Uses the same total as LoadData's Next rule: distinct result questions, or the
			// ticket's questions when there are no results. With a total of 25 and First10Index
			// 20, 30 >= 25, so nothing happens.
			var count = testResults.Any() ? testResults.Select(s => s.Question.OriginalNum).Distinct().Count() : this.CurrentTicket.Questions.Count;
			if (First10Index + 10 >= count)
			{
				return;
			}

			First10Index += 10;

			LoadData();
		}

		private void BtnClose_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
		}


		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// The handler stays on the shared RCController only while the window is open;
			// Window_Closed removes it so a closed window stops reacting.
			RCController.Instance.OnCommand += OnRCCommand;
		}

		private void Window_Closed(object sender, EventArgs e)
		{
			RCController.Instance.OnCommand -= OnRCCommand;
		}

		private void OnRCCommand(int rcId, int rcControllerId, RCCodes code)
		{
			if (!RCController.Instance.InstructorRcids.Contains(rcId))
			{
				// Команда подана не инструктором.
				return;
			}

			var navigIndexes = this.lbQuestionsNumbers.ItemsSource as List<NavigIndex>;
			switch (code)
			{
				case RCCodes.RIGHT:
					// Dispatcher.Invoke runs the work on the window's UI thread, which WPF
					// requires for touching controls, whatever thread raised OnCommand.
					Dispatcher.Invoke(() =>
					{
						if (lbQuestionsNumbers.SelectedIndex != 0)
						{
							// The threshold is the selected item's 1-based number, SelectedIndex +
							// 1 + First10Index. RIGHT selects the highest listed number below it:
							// index 3 on the page starting at 10 gives 14 and selects 13. On the
							// first item it pages back instead.
							if (navigIndexes.Any(i => i.Number < lbQuestionsNumbers.SelectedIndex + 1 + First10Index))
							{
								var nextItem = navigIndexes.OrderByDescending(i => i.Number).FirstOrDefault(i => i.Number < lbQuestionsNumbers.SelectedIndex + 1 + First10Index);

								if (nextItem != null)
								{
									lbQuestionsNumbers.SelectedItem = nextItem;
								}

								return;
							}
						}

						if (BtnBack.IsEnabled)
						{
							BtnBack_Click(this, new RoutedEventArgs());
						}
					});
					break;
				case RCCodes.LEFT:
					Dispatcher.Invoke(() =>
					{
						// Targets the lowest listed number above the same value; at the last item,
						// or when none is listed, pages dorleria if BtnNext is enabled.
						if (lbQuestionsNumbers.SelectedIndex != lbQuestionsNumbers.Items.Count - 1)
						{
							if (navigIndexes.Any(i => i.Number > lbQuestionsNumbers.SelectedIndex + 1 + First10Index))
							{
								var prevItem = navigIndexes.OrderBy(i => i.Number).FirstOrDefault(i => i.Number > lbQuestionsNumbers.SelectedIndex + 1 + First10Index);

								if (prevItem != null)
								{
									lbQuestionsNumbers.SelectedItem = prevItem;
								}

								return;
							}
						}

						if (BtnNext.IsEnabled)
						{
							BtnNext_Click(this, new RoutedEventArgs());
						}
					});
					break;
				case RCCodes.UP:
					// UP and DOWN move the font size slider by one.
					Dispatcher.Invoke(() => { sliderFontSize.Value++; });
					break;
				case RCCodes.DOWN:
					Dispatcher.Invoke(() => { sliderFontSize.Value--; return; });
					break;
				case RCCodes.BUTTON_OK:
					Dispatcher.Invoke(() => { });
					break;
				case RCCodes.BUTTON_YELLOW:
					Dispatcher.Invoke(() => { });
					break;
				case RCCodes.FAST_BACK:
					Dispatcher.Invoke(() => { });
					break;
				// The service and help buttons both close the window.
				case RCCodes.BUTTON_SERVICE:
				case RCCodes.HELP:
					Dispatcher.Invoke(() => { Close(); });
					break;
			}
		}

		#region INotifyPropertyChanged members

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string propertyName)
		{
			this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion
	}

	/// <summary>
	/// One person's answer to a question, listed in lbPersonAnswers; IsCorrect may be null.
	/// </summary>
	public class PersonAnswer
	{
		public string Name { get; set; }

		public bool? IsCorrect { get; set; }
	}

	/// <summary>
	/// One entry in the page's number list; Number is the question's OriginalNum plus one.
	/// </summary>
	public class NavigIndex
	{
		public int Number { get; set; }
	}
}
