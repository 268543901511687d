/*
 * A WPF editor for one question and its answer options, working on the Question placed in its
 * DataContext. Each context change rebuilds a resource list of the question's answers, sorted and
 * ended by a placeholder item used to add options. Text and checkbox edits are collected as
 * binding expressions and pushed to the question only on save. Save then inserts new answers,
 * deletes queued ones and saves through the injected services. Pictures come from an image library
 * box or from a copied official question, with the chosen image id held until save; cancel drops
 * queued deletions, undoes a copy and rebuilds the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Dorleria.IA_Testing.Converters;
using Dorleria.IA_Testing.Modal_Windows;
using Dorleria.NetExam.Infrastructure.Collections;
using Dorleria.NetExam.Infrastructure.Common.Enums;
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using Dorleria.NetExam.Infrastructure.EF.Shared.Services;
using Dorleria.NetExam.Infrastructure.Facades.Image;
using Dorleria.NetExam.Infrastructure.LiteDB.Services.Catalogizer;
using Dorleria.NetExam.Infrastructure.LiteDB.Services.Catalogizer.Data;
using Dorleria.Toolkit.Extensions;
using Image = Dorleria.NetExam.Infrastructure.EF.Shared.Entities.Image;
using UnityAttribute = Unity.DependencyAttribute;

namespace Dorleria.IA_Testing.Tickets_processing.Questions_processing
{
	/// <summary>
	/// Interaction logic for QuestionEditor.xaml
	/// </summary>
	public partial class QuestionEditor : UserControl
	{
		private const string QuestionDefaultText = "Вопрос:";
		private const string AnswerDefaultText = "Новый вариант ответа";
		/// <summary>
		/// Last constructed editor, exposed through Current; each new instance replaces it.
		/// </summary>
		private static QuestionEditor s_thisEditior;
		private readonly AnswersList m_answersList;
		/// <summary>
		/// Answers removed by the user or replaced by a copy; they are deleted at save, and the
		/// queue is cleared on save and cancel.
		/// </summary>
		private readonly AnswersList m_delAnswerList;
		/// <summary>
		/// Bindings of answer text boxes and checkboxes that were edited, gathered by the change
		/// handlers so save can push them to the answers with UpdateSource.
		/// </summary>
		private readonly List<BindingExpression> m_bindingAnswers = new List<BindingExpression>();
		/// <summary>
		/// One shared placeholder item kept at the end of the answers list; it is skipped when
		/// numbering and inserting answers and when counting them for validation.
		/// </summary>
		private readonly FakeAnswer m_fakeAnswer;

		public QuestionEditor()
		{
			this.BuildUp();
			IsNewQuestion = false;
			m_fakeAnswer = new FakeAnswer();
			m_delAnswerList = new AnswersList();
			s_thisEditior = this;
			InitializeComponent();
			// The answers list is the instance declared in the XAML resources, so it can only be
			// fetched after InitializeComponent.
			m_answersList = (AnswersList)Resources["answersList"];
			AnswersTemplateSelector.FakeAnswerTemplate = (DataTemplate)Resources["fakeAnswerItemTemplate"];
			AnswersTemplateSelector.RealAnswerTemplate = (DataTemplate)Resources["answerItemTemplate"];
			NewSelectedImageId = Guid.Empty;
		}

		public static QuestionEditor Current
		{
			get { return s_thisEditior; }
		}

		private Guid NewSelectedImageId { get; set; }

		[Unity] public IQuestionService QuestionService { get; set; }

		[Unity] public IAnswerService AnswerService { get; set; }

		[Unity] public ITicketService TicketService { get; set; }

		[Unity] public IImagesService ImagesService { get; set; }

		[Unity] public IImageFacade ImageFacade { get; set; }

		[Unity] public ICatalogizer Catalogizer { get; set; }

		[Unity] public IQuestionCategoryService QuestionCategoryService { get; set; }

		public bool IsNewQuestion { get; set; }

		public Guid CurrentTicketId { get; set; }

		private void cancelButton_Click(object sender, RoutedEventArgs e)
		{
			// The copy is undone before ResetDataContext, which rebuilds the answers from the
			// restored question and also clears the undo action.
			Visibility = Visibility.Hidden;
			imageLibraryBox.IsImageSelected = false;
			m_delAnswerList.Clear();
			m_undoCopy?.Invoke();
			ResetDataContext();
		}

		private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// A null context, set first by ResetDataContext and by the copy, leaves the list as it
			// is; the flag keeps a copy's answers from being replaced.
			if (DataContext == null || m_ignoreDataContextChange) return;
			if (!(DataContext is Question)) return;
			// A newly loaded question loses any undo left by an earlier copy.
			m_undoCopy = null;
			// The question's own picture counts as chosen, so closing the library unused keeps it.
			NewSelectedImageId = ((Question)DataContext).ImageId ?? Guid.Empty;
			m_bindingAnswers.Clear();
			m_answersList.Clear();

			((Question)DataContext)
				.Answers.OrderBy(item => item.OrdinalNumber)
				.ToList()
				.ForEach(x => m_answersList.Add(x));

			// A question with no answers starts with two blank options, the fewest save accepts;
			// otherwise the placeholder follows the sorted answers.
			if (!m_answersList.Any())
			{
				AddAnswerAndFakeAnswer();
				AddAnswerAndFakeAnswer();
				return;
			}

			m_answersList.Add(m_fakeAnswer);
		}

		/// <summary>
		/// Finds the smallest non-negative ordinal no real answer uses, rescanning the list per
		/// candidate: ordinals 0, 1 and 3 give 2, and no answers give 0.
		/// </summary>
		private int GetAnswerNumber()
		{
			int result = 0;

			while (true)
			{
				bool flag = false;

				foreach (var item in m_answersList)
				{
					if (!(item is FakeAnswer))
						if (item.OrdinalNumber == result)
							flag = true;
				}

				if (!flag) return result;
				result++;
			}
		}

		private async void saveButton_Click(object sender, RoutedEventArgs e)
		{
			if (string.IsNullOrEmpty(questionBox.Text.Trim()) || questionBox.Text == QuestionDefaultText)
			{
				MsgWindow.Show(Application.Current.MainWindow, "Введите текст вопроса.", "Сохранение", EMsgWindowType.Informaton);
				return;
			}

			if (m_answersList.Count(answer => !(answer is FakeAnswer)) < 2)
			{
				MsgWindow.Show(Application.Current.MainWindow, "Допустимое количество вариантов ответа - не менее двух.", "Сохранение", EMsgWindowType.Informaton);
				return;
			}

			// Checkbox values are pushed to the answers first, since the check reads IsCorrect
			// from the answers, not from the controls.
			m_bindingAnswers.Where(b => string.Equals(b.ParentBinding.Path.Path, "isCorrect", StringComparison.CurrentCultureIgnoreCase))
				.ToList().ForEach(la => la.UpdateSource());
			if (!m_answersList.Any(a => a.IsCorrect))
			{
				MsgWindow.Show(Application.Current.MainWindow, "Допустимое количество правильных вариантов ответа - не менее одного.", "Сохранение", EMsgWindowType.Informaton);
				m_answersList.ToList().ForEach(a => a.IsCorrect = false);
				m_bindingAnswers.ForEach(b =>
				{
					if (string.Equals(b.ParentBinding.Path.Path, "isCorrect", StringComparison.CurrentCultureIgnoreCase))
						b.UpdateSource();
				});

				return;
			}

			var question = (Question)DataContext;

			// The service decides whether the stored question must be archived; this runs before
			// the edited values are pushed in by the next step.
			if (QuestionService.MustBeArchived(question.Id))
			{
				QuestionService.ArchiveQuestion(question);
			}

			// Every collected binding, text as well as checkboxes, is written only now, after
			// validation has passed.
			m_bindingAnswers.ForEach(b => b.UpdateSource());

			if (IsNewQuestion)
			{
				// A new question takes the first free number on its ticket and is inserted before
				// its image and answers are attached.
				question.OriginalNum = GetOrdinalNumber(CurrentTicketId);
				question.TicketId = CurrentTicketId;
				question.Ticket = TicketService.Get(CurrentTicketId);
				QuestionService.Insert(question, true);
			}

			// A library pick is taken from local storage when it exists there, otherwise built
			// from both sizes fetched through the facade; the pick is then cleared for the next
			// edit.
			if (imageLibraryBox.IsImageSelected)
			{
				question.Image = ImagesService.Exists(NewSelectedImageId)
						? ImagesService.Get(NewSelectedImageId)
						: new Image
						{
							Id = NewSelectedImageId,
							SmallImage = await ImageFacade.GetImageAsync(NewSelectedImageId, EImageType.Small),
							BigImage = await ImageFacade.GetImageAsync(NewSelectedImageId, EImageType.Big),
							IsUserOwner = false,
							Name = System.Guid.NewGuid().ToString(),
						};

				question.ImageId = NewSelectedImageId;
				imageLibraryBox.IsImageSelected = false;
				NewSelectedImageId = Guid.Empty;
			}
			else
			{
				// Without a new pick, showing the default picture means the image was cleared, so
				// the question loses it.
				if (imageBox.Source != null &&
				    (imageBox.Source as BitmapImage).UriSource != null
				    && (imageBox.Source as BitmapImage).UriSource.ToString() == App.DefaultImage.ToString())
				{
					question.Image = null;
					question.ImageId = null;
				}
			}

			// Answers the question already holds leave the list, so the next loop inserts only
			// options added in this session; the list is refilled later by ResetDataContext.
			foreach (var item in question.Answers)
			{
				if (m_answersList.Contains(item))
					m_answersList.Remove(item);
			}

			foreach (var answer in m_answersList)
			{
				if (answer is FakeAnswer) continue;
				answer.QuestionId = question.Id;
				AnswerService.Insert(answer, true);
				answer.Question = question;
			}

			// A failed deletion is swallowed so the remaining answers are still deleted and
			// changes still saved.
			foreach (var item in m_delAnswerList)
			{
				try
				{
					AnswerService.Delete(item, true);
				}
				catch
				{
					// ignored
				}
			}

			AnswerService.SaveChanges();
			m_delAnswerList.Clear();

			// The list is refilled from the saved question before the editor hides and the main
			// list is refreshed.
			ResetDataContext();
			MainWindow.Current.questionsList.SelectedItem = question;
			Visibility = Visibility.Hidden;
			MainWindow.Current.ForceQuestionListUpdate();
		}

		private void ResetDataContext()
		{
			// Setting null and then the same question makes DataContextChanged fire again, which
			// rebuilds the answers and clears the copy undo; the null step is skipped there.
			var tmp = DataContext as Question;
			DataContext = null;
			DataContext = tmp;
		}

		private int GetOrdinalNumber(Guid ticketId)
		{
			int result = 0;

			// Archived questions do not block a number: with 0, 1 and 2 used by live questions on
			// the ticket the result is 3.
			var ordinalNumbers = QuestionService.SelectAll().Where(item => item.TicketId == ticketId && !item.IsArchive).Select(item => item.OriginalNum).ToList();
			while (true)
			{
				if (!ordinalNumbers.Contains(result))
					return result;
				result++;
			}
		}

		private void selectImageButton_Click(object sender, RoutedEventArgs e)
		{
			// Clearing the flag first means closing the library without a choice is not taken as a
			// new pick.
			imageLibraryBox.IsImageSelected = false;
			imageLibraryBox.Visibility = System.Windows.Visibility.Visible;
		}

		private void imageLibraryBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Runs when the library closes: a pick is shown and its id remembered; without one,
			// the default picture is shown only if the remembered id is absent from local storage.
			if (imageLibraryBox.Visibility == Visibility.Hidden)
			{
				if (imageLibraryBox.IsImageSelected)
				{
					imageBox.BeginInit();
					ShowImage((BitmapImage)
						new ImageConverter().Convert(imageLibraryBox.SelectedImage, null, null, null));
					imageBox.EndInit();
					NewSelectedImageId = imageLibraryBox.SelectedImageId;
				}
				else
				{
					if (!ImagesService.Exists(NewSelectedImageId))
					{
						ShowImage(new BitmapImage((App.DefaultImage)));
						NewSelectedImageId = Guid.Empty;
					}
				}
			}
		}

		private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			var binding = (sender as TextBox).GetBindingExpression(TextBox.TextProperty);
			// Each binding is recorded once; checkbox bindings are recorded the same way below.
			if (!m_bindingAnswers.Contains(binding)) m_bindingAnswers.Add(binding);
		}

		private void CheckBox_Checked(object sender, RoutedEventArgs e)
		{
			var binding = (sender as CheckBox).GetBindingExpression(CheckBox.IsCheckedProperty);
			if (!m_bindingAnswers.Contains(binding)) m_bindingAnswers.Add(binding);
		}

		private void BtnDelAnswer_Click(object sender, RoutedEventArgs e)
		{
			var item = (sender as Button).DataContext as Answer;
			// The answer is queued for deletion at save, then every remaining item, placeholder
			// included, is renumbered from 0 in list order: deleting B from A0, B1, C2 leaves A0,
			// C1 and the placeholder at 2.
			m_delAnswerList.Add(item);
			m_answersList.Remove(item);
			var i = 0;
			m_answersList.ToList().ForEach(i1 => i1.OrdinalNumber = i++);
		}

		/// <summary>
		/// Shows a picture and keeps imageBox bound to the question's image, so the next question
		/// shown brings its own picture again.
		/// </summary>
		private void ShowImage(BitmapImage image)
		{
			imageBox.SetCurrentValue(System.Windows.Controls.Image.SourceProperty, image);
		}

		private void Btn_ClearImage_Click(object sender, RoutedEventArgs e)
		{
			// Only the display and chosen id are reset; with no library pick pending, save sees
			// the default picture and removes the question's image.
			ShowImage(new BitmapImage((App.DefaultImage)));
			NewSelectedImageId = Guid.Empty;
		}

		private async void BtnCopyFromOficial_Click(object sender, RoutedEventArgs e)
		{
			var (selQuestion, theme) = TicketQuestionsForm.SelectQuestion();

			// Nothing changes when the user picks no question.
			if (selQuestion == null) return;

			var thisQuestion = DataContext as Question;
			// While the question is rewritten the context stays null, so the answers built below
			// get no question and a default id until save sets QuestionId.
			DataContext = null;

			if (thisQuestion == null) return;

			// Cancel puts back what the copy overwrites; after a second copy, what the first found.
			var old = (thisQuestion.Text, thisQuestion.Comments, thisQuestion.ImageId, thisQuestion.Image, thisQuestion.IsReadOnly, thisQuestion.IsArchive);
			m_undoCopy ??= () => (thisQuestion.Text, thisQuestion.Comments, thisQuestion.ImageId, thisQuestion.Image, thisQuestion.IsReadOnly, thisQuestion.IsArchive) = old;

			thisQuestion.Text = selQuestion.Text;
			thisQuestion.Comments = selQuestion.Comments;
			thisQuestion.ImageId = selQuestion.ImageId;
			if (thisQuestion.ImageId != null)
			{
				// An image missing from local storage is fetched by id and filed under the
				// category whose name matches the official question's theme, if the user has one.
				if (!ImagesService.Any(image => image.Id == thisQuestion.ImageId))
				{
					var imageId = (Guid)thisQuestion.ImageId;
					CatalogLeafGroup theme_ = await Catalogizer.GetThemeByQuestionIdAsync(theme.Id, selQuestion.Id);
					string questionThemeName = theme_?.Name;
					thisQuestion.Image = new Image
					{
						Id = imageId,
						SmallImage = await ImageFacade.GetImageAsync(imageId, EImageType.Small),
						BigImage = await ImageFacade.GetImageAsync(imageId, EImageType.Big),
						IsUserOwner = false,
						Name = System.Guid.NewGuid().ToString(),
						QuestionCategory = QuestionCategoryService.FirstOrDefault(category => category.Name == questionThemeName)
					};
				}
				else
					thisQuestion.Image = ImagesService.Get((Guid)thisQuestion.ImageId);
			}

			// The copied picture is shown at its big size.
			if (thisQuestion.Image != null)
				ShowImage(ImageConverter.ConvertBytesToImage(thisQuestion.Image.BigImage));

			// The copy becomes editable and current whatever flags it had.
			thisQuestion.IsReadOnly = false;
			thisQuestion.IsArchive = false;

			// The old answers are queued for deletion and the list restarts with only the
			// placeholder, which each copied answer replaces in turn, keeping text, ordinal and
			// correctness under a new id.
			foreach (var answer in thisQuestion.Answers)
			{
				m_delAnswerList.Add(answer);
			}

			m_answersList.Clear();
			m_answersList.Add(m_fakeAnswer);

			foreach (var answer in selQuestion.Answers.OrderBy(a => a.OrdinalNumber))
			{
				AddAnswerAndFakeAnswer(null, answer.Text, answer.OrdinalNumber, answer.IsCorrect);
			}

			// The flag stops DataContextChanged from rebuilding the list out of the old answers
			// and from dropping the undo just recorded; finally clears it even if setting the
			// context throws.
			m_ignoreDataContextChange = true;
			try
			{
				DataContext = thisQuestion;
			}
			finally
			{
				m_ignoreDataContextChange = false;
			}
		}

		/// <summary>
		/// Set only while a copy puts back its own DataContext.
		/// </summary>
		private bool m_ignoreDataContextChange;
		/// <summary>
		/// Restores the fields overwritten by copying since the question was loaded; run by cancel.
		/// </summary>
		private Action m_undoCopy;
		private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// While shown, the main window's panel checkbox is unchecked and disabled; hiding only
			// enables it again and leaves it unchecked.
			if ((bool)e.NewValue)
			{
				if (imageBox.Source == null) ShowImage(new BitmapImage(App.DefaultImage));
				MainWindow.Current.chPanelVisible.IsChecked = false;
				MainWindow.Current.chPanelVisible.IsEnabled = false;
			}
			else
			{
				MainWindow.Current.chPanelVisible.IsEnabled = true;
			}
		}

		private void TextBox_GotFocus(object sender, RoutedEventArgs e)
		{
			// Placeholder answer text is cleared on focus so typing starts empty.
			if ((sender as TextBox).Text == AnswerDefaultText)
			{
				(sender as TextBox).Text = string.Empty;
				(sender as TextBox).Tag = 0;
			}
		}

		private void TextBox_LostFocus(object sender, RoutedEventArgs e)
		{
			// Blank or whitespace-only answer text returns to the placeholder; save counts such
			// answers as ordinary options.
			if ((sender as TextBox).Text.Trim() == string.Empty)
			{
				(sender as TextBox).Text = AnswerDefaultText;
			}
		}

		private void questionBox_GotFocus(object sender, RoutedEventArgs e)
		{
			if ((sender as TextBox).Text == QuestionDefaultText)
			{
				(sender as TextBox).Text = string.Empty;
			}
		}

		private void questionBox_LostFocus(object sender, RoutedEventArgs e)
		{
			// Only an exactly empty question box gets the placeholder back; whitespace stays,
			// though save rejects it after trimming.
			if ((sender as TextBox).Text == string.Empty)
			{
				(sender as TextBox).Text = QuestionDefaultText;
			}
		}

		private void BtnAddAnswer(object sender, RoutedEventArgs e)
		{
			AddAnswerAndFakeAnswer();
		}

		private void AddAnswerAndFakeAnswer(Guid? id = null, string text = null, int? ordinal = null, bool? isCorrect = null)
		{
			// The count includes the placeholder, so at most seven real answers fit: seven plus
			// the placeholder make 8 and the request is refused.
			if (m_answersList.Count > 7)
			{
				MsgWindow.Show(Application.Current.MainWindow, "Количество вариантов ответа не может быть более семи.", "", EMsgWindowType.Informaton);
				return;
			}

			var question = (Question)DataContext;
			// The new answer takes the placeholder's slot at the last index and the placeholder is
			// appended again, keeping it last; on an empty list the index is -1 and the answer is
			// simply added.
			var i = m_answersList.Count - 1;
			Answer answer = new Answer
				{
					Id = id ?? Guid.NewGuid(),
					QuestionId = question.Return(x => x.Id, default(Guid)),
					Text = string.IsNullOrWhiteSpace(text) ? AnswerDefaultText : text,
					OrdinalNumber = ordinal ?? GetAnswerNumber(),
					IsCorrect = isCorrect ?? false,
					Question = question
				};
			if (i == -1) m_answersList.Add(answer);
			else m_answersList[i] = answer;
			m_answersList.Add(m_fakeAnswer);
		}
	}
}
