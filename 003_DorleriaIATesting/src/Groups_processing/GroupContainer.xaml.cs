/*
 * Provides the inline editor for one group, bound through DataContext to a Group, with a category
 * combo box filled from the custom ticket categories. Checking editGroupButton copies the group
 * into the fields, and UpdateInterface enables Save only for a non-blank name and two dates later
 * than 1 January 1900. Saving rejects a missing category, another group of the current instructor
 * with the same name and category, or an end date not after the start. Otherwise it writes the
 * fields onto the group, saves through GroupService, refreshes the main window's group list and
 * raises the static UpdatedGroupEvent. The control also deletes the group after confirmation and
 * opens a group report when test results exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Unity;
using Dorleria.IA_Testing.Modal_Windows;
using Dorleria.IA_Testing.Reports;
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using Dorleria.NetExam.Infrastructure.EF.Shared.Services;
using Dorleria.Toolkit.Localization;

namespace Dorleria.IA_Testing.Groups_processing
{

	public partial class GroupContainer
	{

		public GroupContainer()
		{
			this.BuildUp();
			this.InitializeComponent();

			// Category loading errors are reported and the control still builds; the combo box is
			// then left empty. The message waits for the list's layout, which builds this row and
			// lets no dialog open.
			try
			{
				this.LoadCategories();
			}
			catch (Exception ex)
			{
				this.Dispatcher.BeginInvoke(new Action(() => MsgWindow.Show(Application.Current.MainWindow, ex.Message, "", EMsgWindowType.Informaton)));
			}
		}


		#region dependency properties

		[Dependency]
		public ITicketCategoryService TicketCategoryService { get; set; }

		[Dependency]
		public IStudentService StudentService { get; set; }

		[Dependency]
		public IGroupService GroupService { get; set; }

		[Dependency]
		public ITestResultService TestResultService { get; set; }

		#endregion


		private void LoadCategories()
		{
			List<TicketCategory> customCategories = this.TicketCategoryService.GetCustomCategoryList();

			this.cbCategories.ItemsSource = customCategories;
			if (customCategories.Any())
			{
				this.cbCategories.SelectedIndex = 0;
			}
		}


		private void groupNameBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			this.UpdateInterface();
		}

		private void fromBox_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
		{
			this.UpdateInterface();
		}

		private void toBox_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
		{
			this.UpdateInterface();
		}

		private void UpdateInterface()
		{
			// A cleared DatePicker gives null and disables Save, as does any date on or before
			// 1900-01-01.
			saveButton.IsEnabled = (groupNameBox.Text.Trim() != string.Empty &&
									fromBox.SelectedDate != null && fromBox.SelectedDate > new DateTime(1900, 1, 1) &&
									toBox.SelectedDate != null && toBox.SelectedDate > new DateTime(1900, 1, 1));
		}


		private void saveButton_Click(object sender, RoutedEventArgs e)
		{
			if (this.DataContext == null)
			{
				return;
			}

			var selectedCategory = this.cbCategories.SelectedItem as TicketCategory;
			if (selectedCategory == null)
			{
				MsgWindow.Show(Application.Current.MainWindow, "Выберите категорию группы.", "", EMsgWindowType.Informaton);
				return;
			}
			var curGroup = (Group)this.DataContext;

			var groupsWithSameNameAndCategory = this.GroupService.SelectByInstructorIdAndNameAndTicketCategoryId(ClientContext.CurrentInstructorId, groupNameBox.Text.Trim(), selectedCategory.Id);
			// The group being edited is excluded by Id, so saving it under its own name and
			// category is allowed.
			if (groupsWithSameNameAndCategory.Any(g => g.Id != curGroup.Id))
			{
				MsgWindow.Show(Application.Current.MainWindow, (string)LocalizableString.Create("FakeGroupContainer.GroupAlreadyExists", "Группа с таким названием и категорией уже существует."), "", EMsgWindowType.Informaton);
				return;
			}


			// The DateTime.Now fallbacks only apply if a date is null, which the enabled Save
			// button already rules out.
			var fromDate = fromBox.SelectedDate ?? DateTime.Now;
			var toDate = toBox.SelectedDate ?? DateTime.Now;
			// Strictly later: a group starting and ending on the same day is rejected.
			if (toDate <= fromDate)
			{
				MsgWindow.Show(Application.Current.MainWindow, (string)LocalizableString.Create("FakeGroupContainer.GroupFromToDatesAreInvalid", "Период обучения введен неверно."), "", EMsgWindowType.Informaton);
				return;
			}

			curGroup.Name = groupNameBox.Text.Trim();
			curGroup.FromDate = fromDate;
			curGroup.ToDate = toDate;
			// Both the navigation property and the foreign key id are set so they agree on the
			// chosen category.
			curGroup.TicketCategory = selectedCategory;
			curGroup.TicketCategoriesId = selectedCategory.Id;

			this.GroupService.SaveChanges();

			// The list is refreshed before the event is raised, and unchecking the toggle
			// afterwards ends editing.
			MainWindow.Current.groupProcessor.UpdateData();
			this.OnUpdatedGroup(curGroup);
			this.editGroupButton.IsChecked = false;
		}


		private void editGroupButton_Checked(object sender, RoutedEventArgs e)
		{
			if (this.DataContext == null)
			{
				return;
			}
			Group curGroup = (Group)this.DataContext;

			this.groupNameBox.Text = curGroup.Name;
			this.fromBox.SelectedDate = curGroup.FromDate;
			this.toBox.SelectedDate = curGroup.ToDate;
			this.cbCategories.SelectedItem = curGroup.TicketCategory;

			UiFunctions.SelectListViewItem(sender as FrameworkElement);

			// Setting the name above fires TextChanged, which calls UpdateInterface and can enable
			// Save; this keeps Save off until the user changes something.
			this.saveButton.IsEnabled = false;
		}


		public delegate void UpdatedGroupDelegate(Group group);

		/// <summary>
		/// Событие, возникающее когда группа была изменена
		/// </summary>
		public static event UpdatedGroupDelegate UpdatedGroupEvent;

		private void OnUpdatedGroup(Group group)
		{
			UpdatedGroupEvent?.Invoke(group);
		}


		private void deleteButton_Click(object sender, RoutedEventArgs e)
		{
			if (this.DataContext == null)
			{
				return;
			}

			try
			{
				// Only an explicit true from the question dialog deletes; any other result leaves
				// the group in place.
				if (MsgWindow.Show(Application.Current.MainWindow, "Вы действительно хотите удалить группу и все связанные с ней отчёты?", "Удаление группы", EMsgWindowType.Question) == true)
				{
					Group curGroup = (Group)this.DataContext;

					this.GroupService.DeleteSafe(curGroup);
					MainWindow.Current.groupProcessor.UpdateData();
					// Both the group list and the student list are refreshed after deletion.
					MainWindow.Current.groupProcessor.UpdateStudentsList();
				}
			}
			catch (Exception ex)
			{
				MsgWindow.Show(Application.Current.MainWindow, ex.Message, "", EMsgWindowType.Informaton);
			}
		}


		private void groupNameBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (sender is TextBox)
			{
				if ((sender as TextBox).Visibility == Visibility.Visible)
				{
					(sender as TextBox).Focus();
					(sender as TextBox).SelectAll();
				}
				// Runs on hiding as well as showing, so the Save state matches the current field
				// values each time the editor toggles.
				this.UpdateInterface();
			}
		}


		private void cancelButton_Click(object sender, RoutedEventArgs e)
		{
			editGroupButton.IsChecked = false;
		}


		private void btnGroupReport_Click(object sender, RoutedEventArgs e)
		{
			if (this.DataContext is Group curGroup)
			{
				// Looks for any test result whose student belongs to this group; with none there
				// is nothing to report, so no window opens.
				if(!TestResultService.Any(t => t.Student.Group.Id == curGroup.Id))
				{
					MsgWindow.Show(Application.Current.MainWindow, "Данная группа не участвовала в тестировании.", "", EMsgWindowType.Informaton);
					return;
				}

				// The report window is resolved from ObjectFactory, given the main window as owner
				// and shown modally for this group.
				var reportWindow = ObjectFactory.Resolve<GroupReport>();
				reportWindow.Owner = Application.Current.MainWindow;
				reportWindow.SelectGroup = curGroup;
				reportWindow.ShowDialog();
			}
		}

	}
}
