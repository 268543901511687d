/*
 * Provides the inline editor for adding a student to the group held in the static CurrentGroupId.
 * The toggle editStudentButton drives the editor: clicking the control checks it and clears the
 * fields, while saving or pressing delete unchecks it. Saving inserts the student with a code one
 * above the group's highest, raises the static NewStudentAddedEvent, then selects and scrolls to
 * the student in the main window's list. Typed text is screened before it reaches the text boxes,
 * and a tooltip warning is shown for three seconds when the screen rewrites it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Unity;
using Dorleria.IA_Testing.Modal_Windows;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using Dorleria.NetExam.Infrastructure.EF.Shared.Services;
using Dorleria.Toolkit.WPF.Localization;

namespace Dorleria.IA_Testing.Groups_processing
{
	// Логика взаимодействия для FakeStudentContainer.xaml
	public partial class FakeStudentContainer
	{

		public FakeStudentContainer()
		{
			// BuildUp comes before InitializeComponent, so it has run before any XAML handler here
			// can reach StudentService.
			this.BuildUp();
			this.InitializeComponent();
		}

		/// <summary>
		/// Setter of TextComposition.Text, fetched by reflection with non-public access allowed, so
		/// the preview handler can overwrite the text about to be typed.
		/// </summary>
		public static readonly MethodInfo TextCompositionTextProperty = typeof(TextComposition).GetProperty("Text", BindingFlags.Public | BindingFlags.Instance).GetSetMethod(true);

		[Dependency]
		public IStudentService StudentService { get; set; }

		/// <summary>
		/// Static, so every instance adds to the same group; Guid.Empty means no group is chosen
		/// and saving is refused.
		/// </summary>
		public static Guid CurrentGroupId { get; set; }

		public delegate void NewStudentAddedDelegate(Student student);

		/// <summary>
		/// Событие, возникающее когда был добавлен новый курсант
		/// </summary>
		public static event NewStudentAddedDelegate NewStudentAddedEvent;

		private void OnStudentAdded(Student student)
		{
			NewStudentAddedEvent?.Invoke(student);
		}


		private void saveButton_Click(object sender, RoutedEventArgs e)
		{
			if (CurrentGroupId == Guid.Empty)
			{
				MsgWindow.Show(Application.Current.MainWindow, "Выберите группу в которую будет добавлен курсант.", "", EMsgWindowType.Informaton);
				return;
			}

			var newStudent = new Student
			{
				Id = Guid.NewGuid(),
				Name = studentNameBox.Text,
				Code = this.GetUniqStudentCode(CurrentGroupId),
				GroupId = CurrentGroupId
			};

			this.StudentService.Insert(newStudent, true);
			this.OnStudentAdded(newStudent);
			// The event is raised before this selection, which gives subscribers the chance to
			// update the list view being selected and scrolled.
			MainWindow.Current.groupProcessor.studentsListView.SelectedItem = newStudent;
			MainWindow.Current.groupProcessor.studentsListView.ScrollIntoView(MainWindow.Current.groupProcessor.studentsListView.SelectedItem);
			
			this.editStudentButton.IsChecked = false;
		}


		private int GetUniqStudentCode(Guid groupId)
		{
			List<int> codesList = this.StudentService.GetStudentCodesByGroupId(groupId);
			// Gaps are not reused: codes 1, 2 and 5 give 6, and a group with no students gives 1.
			return (codesList.Any()) ? codesList.Max() + 1 : 1;
		}


		private void editStudentButton_Checked(object sender, RoutedEventArgs e)
		{
			this.studentNameBox.Text = "";
			this.ageBox.Text = "";
			this.codeBox.Text = "";
		}


		private void studentNameBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			this.CheckSaveButtonState();
		}


		private void CheckSaveButtonState()
		{
			// Only the name decides this, so a change in codeBox re-checks the name alone; a
			// whitespace-only name keeps Save disabled.
			this.saveButton.IsEnabled = this.studentNameBox.Text.Trim().Length > 0;
		}


		private void deleteButton_Click(object sender, RoutedEventArgs e)
		{
			// Unchecking the toggle acts as cancel here; nothing is deleted.
			this.editStudentButton.IsChecked = false;
		}


		private void codeBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			this.CheckSaveButtonState();
		}


		private void UserControl_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			this.editStudentButton.IsChecked = true;
		}


		private void studentNameBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Focuses and selects the name whenever the box appears, so a fresh entry can be typed
			// straight away.
			if (sender is TextBox && (sender as TextBox).Visibility == Visibility.Visible)
			{
				(sender as TextBox).Focus();
				(sender as TextBox).SelectAll();
			}
		}


		private void UIElement_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			var text = e.Text;
			// PreventCheeting may change the text through ref; when it returns true, that changed
			// text replaces what the composition will insert.
			if (TextValidator.PreventCheeting(ref text))
			{
				TextCompositionTextProperty.Invoke(e.TextComposition, new object[] { text });

				if (sender is TextBox textBox && textBox.ToolTip != null && textBox.ToolTip is ToolTip)
				{
					ToolTip castToolTip = (ToolTip)textBox.ToolTip;
					castToolTip.PlacementTarget = (sender as Control);
					castToolTip.IsOpen = true;

					castToolTip.Content = LocalizationService.Instance.GetValueOrDefault("StudentContainer.Text", "Используйте кириллическую или латинскую раскладки клавиатуры!");

					// A new timer is created for each rejected keystroke, and each one closes the
					// same tooltip three seconds after it starts.
					var timer = new System.Windows.Threading.DispatcherTimer();
					timer.Interval = TimeSpan.FromSeconds(3);
					timer.Tick += (o, args) =>
					{
						castToolTip.IsOpen = false;
						timer.Stop();
					};

					timer.Start();
				}

				// Returning here keeps the warning open; accepted input falls through and closes
				// it.
				return;
			}

			if (sender is TextBox textBox_ && textBox_.ToolTip != null && textBox_.ToolTip is ToolTip)
			{
				((ToolTip)textBox_.ToolTip).IsOpen = false;
			}
		}

	}
}
