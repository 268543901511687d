/*
 * Code-behind for the instructor's groups and students view. On Loaded, LoadDb fills the
 * "groupsList" resource with a FakeGroup placeholder row followed by the current instructor's
 * groups. Selecting a group calls UpdateStudentsList, which refills "studentsList" the same way
 * with a FakeStudent row first and passes the group id to FakeStudentContainer. The constructor
 * writes templates into static fields of the two template selectors and subscribes to static
 * events of the placeholder containers: a new group reloads everything, and a new student reloads
 * only the students.
 */
using Dorleria.NetExam.Infrastructure.Collections;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using Dorleria.NetExam.Infrastructure.EF.Shared.Services;
using Dorleria.Toolkit.WPF.Extensions;
using Unity;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
namespace Dorleria.IA_Testing.Groups_processing
{
    public partial class GroupsProcessor
    {
        public GroupsProcessor()
        {
            // Injects the [Dependency] services before the XAML loads, so they are set by the time
            // Loaded runs LoadDb.
            this.BuildUp();
            this.InitializeComponent();
            this.Loaded += (sender, e) => this.LoadDb();
            // These are static slots: the selectors read these templates to tell placeholder rows
            // from real ones, and each new GroupsProcessor overwrites them.
            GroupListTemplateSelector.FakeGroupTemplate = (DataTemplate)(this.Resources["fakeGroupsListTemplate"]);
            GroupListTemplateSelector.RealGroupTemplate = (DataTemplate)(this.Resources["groupsListTemplate"]);
            StudentListTemplateSelector.FakeStudentTemplate = (DataTemplate)(this.Resources["fakeStudentsListTemplate"]);
            StudentListTemplateSelector.RealStudentTemplate = (DataTemplate)(this.Resources["studentsListTemplate"]);
            FakeGroupContainer.NewGroupAddedEvent += this.FakeGroupContainer_NewGroupAddedEvent;
            FakeStudentContainer.NewStudentAddedEvent += this.FakeStudentContainer_NewStudentAddedEvent;
        }

        [Dependency]
        public IStudentService StudentService { get; set; }
        [Dependency]
        public IGroupService GroupService { get; set; }

        private void FakeStudentContainer_NewStudentAddedEvent(Student student)
        {
            this.UpdateStudentsList();
        }

        private void FakeGroupContainer_NewGroupAddedEvent(Group newGroup)
        {
            this.LoadDb();
        }

        private void LoadDb()
        {
            if (this.IsInDesignMode()) return;
            // BeginInit and EndInit bracket the clear-and-refill so the list view handles it as
            // one batch.
            groupsListView.BeginInit();
            List<Group> groups = this.GroupService.GetGroupsByInstructor(ClientContext.CurrentInstructorId).ToList();
            GroupsList list = (GroupsList)this.Resources["groupsList"];
            list.Clear();
            // The first row is the placeholder that creates a new group.
            list.Add(new FakeGroup());
            groups.ForEach(list.Add);
            groupsListView.EndInit();
        }


        public void UpdateData()
        {
            this.LoadDb();
        }

        private void groupsListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.UpdateStudentsList();
        }

        public void UpdateStudentsList()
        {
            StudentsList studListView = (StudentsList)this.Resources["studentsList"];
            if (groupsListView.SelectedItem is Group group)
            {
                // Captured before Clear, which drops the selection. It is reselected only if
                // IndexOf finds an equal item in the reloaded list; a result of -1 leaves the
                // index alone.
                Student studentToSelect = studentsListView.SelectedItem as Student;
                studListView.Clear();
                // The first row is the placeholder that adds a student to this group.
                studListView.Add(new FakeStudent());
                this.StudentService.SelectByGroupId(group.Id).ForEach(studListView.Add);
                // Tells the student placeholder which group a new student belongs to.
                FakeStudentContainer.CurrentGroupId = group.Id;
                if (studentToSelect != null)
                {
                    var newIndex = studListView.IndexOf(studentToSelect);
                    if (newIndex != -1)
                    {
                        studentsListView.SelectedIndex = newIndex;
                    }

                    if (studentsListView.SelectedItem != null)
                    {
                        studentsListView.ScrollIntoView(studentsListView.SelectedItem);
                    }
                }
            }
            else
            {
                // With no group selected, the student list is emptied and gets no placeholder row.
                studentsListView.BeginInit();
                studListView.Clear();
                studentsListView.EndInit();
            }
        }

        #region Fake objects
        /// <summary>
        /// Empty subclasses that serve as the placeholder rows in the two lists.
        /// </summary>
        internal class FakeGroup : Group { }
        internal class FakeStudent : Student { }
        #endregion
    }
}
