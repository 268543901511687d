/*
 * Lets the user create a group in place. Checking the edit toggle fills in a generated name and
 * today's dates. The create button is enabled only when the name is not blank, both dates are set
 * and a category is selected. Categories load once, on the first Loaded event, through the
 * injected services. On create, the period is checked, the name and category are checked for
 * uniqueness for the current instructor, and the group is inserted with a link to that instructor.
 * The static NewGroupAddedEvent is then raised, and the new group is selected in the main window's
 * group list.
 */
using Dorleria.IA_Testing.Modal_Windows;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using Dorleria.NetExam.Infrastructure.EF.Shared.Services;
using Dorleria.Toolkit.Annotations;
using Dorleria.Toolkit.Extensions;
using Unity;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Dorleria.Toolkit.Localization;

namespace Dorleria.IA_Testing.Groups_processing
{
    public partial class FakeGroupContainer
    {
        public delegate void NewGroupAddedDelegate(Group newGroup);

        /// <summary>
        /// ЗАГЛУШКА
        /// Регистрация стороннего наблюдателя за добавлением новой группы.
        /// Событие происходит при сохранении в БД новой группы и его подписчики получают эту группу в качестве аргумента.
        /// Формального механизма дерегистрации слушателей нет, так что надо быть осторожным.
        /// </summary>
        public static event NewGroupAddedDelegate NewGroupAddedEvent;

        /// <summary>
        /// Read-only dependency property that only OnSelectedCategoryPropertyChanged sets: it is
        /// true exactly when SelectedCategory is not null. The getter reads through the key's
        /// DependencyProperty, and the private setter needs the key itself.
        /// </summary>
        public bool CanSave
        {
            get => (bool)GetValue(CanSaveProperty.DependencyProperty);
            private set => SetValue(CanSaveProperty, value);
        }

        public static readonly DependencyPropertyKey CanSaveProperty = DependencyProperty.RegisterReadOnly("CanSave",
                                                                                                           typeof(bool),
                                                                                                           typeof(FakeGroupContainer),
                                                                                                           new
                                                                                                               UIPropertyMetadata(false));

        public TicketCategory SelectedCategory
        {
            get => (TicketCategory)GetValue(SelectedCategoryProperty);
            set => SetValue(SelectedCategoryProperty, value);
        }

        /// <summary>
        /// The change callback keeps CanSave and the create button in step with the selected
        /// category.
        /// </summary>
        public static readonly DependencyProperty SelectedCategoryProperty = DependencyProperty.Register("SelectedCategory",
                                                                                                         typeof(TicketCategory),
                                                                                                         typeof(FakeGroupContainer),
                                                                                                         new
                                                                                                             UIPropertyMetadata(null,
                                                                                                                                OnSelectedCategoryPropertyChanged));

        

        public FakeGroupContainer()
        {
            InitializeComponent();

            Loaded += FakeGroupContainer_Loaded;
        }

        private void FakeGroupContainer_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribed first so categories load only on the first Loaded, even if the control
            // is unloaded and loaded again.
            Loaded -= FakeGroupContainer_Loaded;
            // BuildUp runs before LoadCategories, which reads TicketCategoryService, one of the
            // [Dependency] properties below.
            this.BuildUp();

            // Load failures are reported. CanSave then stays false and the create button stays
            // disabled.
            try
            {
                LoadCategories();
            }
            catch (Exception ex)
            {
                MsgWindow.Show(Application.Current.MainWindow, ex.Message, "", EMsgWindowType.Informaton);
            }
        }

        [Dependency][PublicAPI] public ITicketCategoryService TicketCategoryService { get; set; }
        [Dependency][PublicAPI] public IInstructorService InstructorService { get; set; }
        [Dependency][PublicAPI] public IGroupService GroupService { get; set; }

        private void LoadCategories()
        {
            var categories = TicketCategoryService.GetCustomCategoryList();

            cbCategories.ItemsSource = categories;

            // With two or more categories the user must choose, so the selection is cleared. With
            // exactly one category it is preselected. With none, the current selection is kept.
            cbCategories.SelectedItem = categories.Count > 1
                                            ? null
                                            : categories.Count == 1
                                                ? categories.First()
                                                : cbCategories.SelectedItem;

            // Called directly because the property callback fires only when SelectedCategory's
            // value actually changes, so this refreshes CanSave and the button in every case.
            OnSelectedCategoryPropertyChanged();
        }

        private static void OnSelectedCategoryPropertyChanged(DependencyObject obj,
                                                              DependencyPropertyChangedEventArgs e)
        {
            obj.IfIsOfType<FakeGroupContainer>(x => x.OnSelectedCategoryPropertyChanged());
        }

        private void OnSelectedCategoryPropertyChanged()
        {
            CanSave = SelectedCategory != null;
            UpdateInterface();
        }

        private void groupNameBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateInterface();
        }

        private void Box_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateInterface();
        }

        private void UpdateInterface()
        {
            // The button also depends on CanSave, so each input handler and the category callback
            // call this to recompute it.
            createButton.IsEnabled = !string.IsNullOrWhiteSpace(groupNameBox.Text) && fromBox.SelectedDate.HasValue && toBox.SelectedDate.HasValue && CanSave;
        }

        private void createButton_Click(object sender, RoutedEventArgs e)
        {
            var from = fromBox.SelectedDate ?? DateTime.Now;
            var to = toBox.SelectedDate ?? DateTime.Now;

            // Equal dates are rejected too, so the period must end strictly after it starts.
            if (to <= from)
            {
                MsgWindow.Show(Application.Current.MainWindow,
                               (string)LocalizableString.Create("FakeGroupContainer.GroupFromToDatesAreInvalid", "Период обучения введен неверно."), "",
                               EMsgWindowType.Informaton);

                return;
            }

            var ticketCategoryId = ((TicketCategory)cbCategories.SelectedItem).Id;

            // Uniqueness is per current instructor, trimmed name and category, so the same name
            // may exist under another category or another instructor.
            if (GroupService.SelectByInstructorIdAndNameAndTicketCategoryId(
                                ClientContext.CurrentInstructorId,
                                groupNameBox.Text.Trim(),
                                ticketCategoryId)
                            .Any())
            {
                MsgWindow.Show(Application.Current.MainWindow,
                               (string)LocalizableString.Create("FakeGroupContainer.GroupAlreadyExists", "Группа с таким названием и категорией уже существует."), "",
                               EMsgWindowType.Informaton);

                return;
            }

            // The trimmed name is stored, matching the name used in the duplicate check.
            var newGroup = new Group
            {
                Id = Guid.NewGuid(),
                Name = groupNameBox.Text.Trim(),
                FromDate = fromBox.SelectedDate,
                ToDate = toBox.SelectedDate,
                Created = DateTime.Now,
                TicketCategory = cbCategories.SelectedItem as TicketCategory,
                TicketCategoriesId = ticketCategoryId
            };

            // Links the group to the current instructor by navigation and by id on both sides, so
            // a single insert saves the group and its link together.
            newGroup.InstructorsToGroupsLinks.Add(new InstructorsToGroupsLink
            {
                Id = Guid.NewGuid(),
                Group = newGroup,
                GroupsId = newGroup.Id,
                Instructor = InstructorService.Get(ClientContext.CurrentInstructorId),
                InstructorsId = ClientContext.CurrentInstructorId
            });


            GroupService.Insert(newGroup, true);

            // Subscribers are notified only after the insert returns, so they receive a group that
            // is already saved.
            OnNewGroupAdded(newGroup);

            MainWindow.Current.groupProcessor.groupsListView.SelectedItem = newGroup;
            MainWindow.Current.groupProcessor.groupsListView.ScrollIntoView(MainWindow.Current.groupProcessor.groupsListView.SelectedItem);
            editGroupButton.IsChecked = false;
        }

        /// <summary>
        /// Each check of the toggle resets the form: a free name is generated from the prefix and
        /// both dates are set to now.
        /// </summary>
        private void editGroupButton_Checked(object sender, RoutedEventArgs e)
        {
            //### находим незанятое название группы
            groupNameBox.Text = GroupService.GenerateGroupName("Группа №");

            fromBox.SelectedDate = DateTime.Now;
            toBox.SelectedDate = DateTime.Now;
            //### если категория имеется в единственном экземпляре - введена недавно, то показываем ее вместе с сегодняшней датой
            if (cbCategories.Items.Count > 1)
            {
                // Setting SelectedCategory runs its callback, which sets CanSave to false and
                // disables the button until a category is chosen.
                SelectedCategory = null;
            }

            UpdateInterface();
        }

        #region --- handlers ---

        /// <summary>
        /// Если есть подписчики, то зовем обработчик.
        /// </summary>
        /// <param name="newGroup">Добавленная в БД группа.</param>
        private static void OnNewGroupAdded(Group newGroup)
        {
            NewGroupAddedEvent.InvokeSafe(newGroup);
        }

        #endregion

        private void deleteButton_Click(object sender, RoutedEventArgs e)
        {
            editGroupButton.IsChecked = false;
        }

        /// <summary>
        /// A mouse-up anywhere in the control checks the edit toggle, and deleteButton_Click
        /// unchecks it.
        /// </summary>
        private void UserControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            editGroupButton.IsChecked = true;
        }

        private void groupNameBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Reacts only when the box becomes visible. Focusing it and selecting all lets typing
            // replace the generated name at once.
            if (sender is TextBox && (sender as TextBox).Visibility == Visibility.Visible)
            {
                (sender as TextBox).Focus();
                (sender as TextBox).SelectAll();
            }
        }
    }
}
