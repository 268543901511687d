/*
 * Code-behind for a WPF control that shows a question ticket. Five dependency properties let XAML
 * bind the display switches and the list of person answers. Clicks on answer buttons become the
 * AnswerToggled event, which carries the answer's ordinal number. The control keeps no state
 * beyond those properties.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Dorleria.IA_Testing.Lesson_processing.Controls
{
	/// <summary>
	/// <para>
	/// Represents the container that decorates the question text
	/// </para>
	/// </summary>
	public partial class TicketContainer
	{
		public TicketContainer()
		{
			InitializeComponent();
		}

		/// <summary>
		/// All the boolean flags default to false, so highlighting, comments, the student list and
		/// read-only mode stay off until a binding or setter turns them on.
		/// </summary>
		public static readonly DependencyProperty HighlightCorrectAnswerProperty = DependencyProperty.Register("HighlightCorrectAnswer", typeof(bool), typeof(TicketContainer), new UIPropertyMetadata(false));

		public bool HighlightCorrectAnswer
		{
			get { return (bool)GetValue(HighlightCorrectAnswerProperty); }
			set { SetValue(HighlightCorrectAnswerProperty, value); }
		}

		public static readonly DependencyProperty ShowCommentsProperty = DependencyProperty.Register("ShowComments", typeof(bool), typeof(TicketContainer), new UIPropertyMetadata(false));

		public bool ShowComments
		{
			get { return (bool)GetValue(ShowCommentsProperty); }
			set { SetValue(ShowCommentsProperty, value); }
		}

		public static readonly DependencyProperty ShowListOfStudentsProperty = DependencyProperty.Register("ShowListOfStudents", typeof(bool), typeof(TicketContainer), new UIPropertyMetadata(false));

		public bool ShowListOfStudents
		{
			get { return (bool)GetValue(ShowListOfStudentsProperty); }
			set { SetValue(ShowListOfStudentsProperty, value); }
		}

		/// <summary>
		/// Typed as IEnumerable&lt;object&gt; so any sequence can be bound; defaults to null.
		/// </summary>
		public static readonly DependencyProperty PersonAnswersProperty = DependencyProperty.Register("PersonAnswers", typeof(IEnumerable<object>), typeof(TicketContainer), new UIPropertyMetadata(null));

		public IEnumerable<object> PersonAnswers
		{
			get => (IEnumerable<object>)GetValue(PersonAnswersProperty);
			set => SetValue(PersonAnswersProperty, value);
		}

		public static readonly DependencyProperty ReadOnlyProperty = DependencyProperty.Register("ReadOnly", typeof(bool), typeof(TicketContainer), new UIPropertyMetadata(false));

		public bool ReadOnly
		{
			get => (bool)GetValue(ReadOnlyProperty);
			set => SetValue(ReadOnlyProperty, value);
		}

		/// <summary>
		/// Each guard returns silently: clicks are ignored in read-only mode, when the routed
		/// source is not a Button, or when that button's DataContext is not an Answer.
		/// </summary>
		private void AnswerButton_OnClick(object sender, RoutedEventArgs e)
		{
			if (ReadOnly)
			{
				return;
			}

			if (!(e.Source is Button button))
			{
				return;
			}

			var answer = button.DataContext as NetExam.Infrastructure.Common.Data.Answer;
			if (answer == null)
			{
				return;
			}

			// Nothing is raised when no handler is attached; subscribers get the ordinal number,
			// not the Answer itself.
			AnswerToggled?.Invoke(answer.OrdinalNumber);
		}

		/// <summary>
		/// <para>
		/// Occurs when the selection of the answer to question is changed
		/// </para>
		/// </summary>
		public event Action<int> AnswerToggled;
	}
}
