/*
 * Edits or deletes one existing test shown as a row. After injection, the constructor fills the
 * tcList resource with category packs, and it refills whenever DataContext becomes a Ticket.
 * Opening the editor re-reads the name and category from the test. Save rejects a name and
 * category already used by another test of the instructor, resolves the category, commits the edit
 * grid and saves through TicketService. It then rebinds the row and reloads the main window's
 * list. Delete asks for confirmation first.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Dorleria.IA_Testing.Modal_Windows;
using Dorleria.NetExam.Infrastructure.Collections;
using Dorleria.NetExam.Infrastructure.Common.Data;
using Dorleria.NetExam.Infrastructure.Common.Enums;
using Dorleria.NetExam.Infrastructure.EF.Shared;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using Dorleria.NetExam.Infrastructure.EF.Shared.Services;
using Dorleria.NetExam.Infrastructure.LiteDB.Services.Catalogizer;
using Dorleria.NetExam.Infrastructure.LiteDB.Services.Catalogizer.Data;
using Dorleria.Toolkit;
using AutoMapper;
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Unity;
using Ticket = Dorleria.NetExam.Infrastructure.EF.Shared.Entities.Ticket;

namespace Dorleria.IA_Testing.Tickets_processing
{
    /// <summary>
    /// Логика взаимодействия для TicketContainer.xaml
    /// </summary>
    public partial class TicketContainer : UserControl
    {
        /// <summary>
        /// Registered under the name "Ticket", the same name as the CLR property that wraps it.
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(nameof(Ticket),
            typeof(Ticket), typeof(TicketContainer));

        private readonly TicketCategoriesList m_tcList = null;

        public TicketContainer()
        {
            this.BuildUp();
            InitializeComponent();

            // The list comes from XAML, so this must follow InitializeComponent.
            m_tcList = Resources["tcList"] as TicketCategoriesList;

            UpdateCategories();
        }

        [Dependency]
        public ICatalogizer Catalogizer { get; set; }

        [Dependency]
        public ITicketService TicketService { get; set; }

        [Dependency]
        public IMapper Mapper { get; set; }

        [Dependency]
        public ITicketCategoryService TicketCategoryService { get; set; }

        /// <summary>
        /// The test this row edits; the list template binds it to the row's item.
        /// </summary>
        public Ticket Ticket
        {
            get => GetValue(SourceProperty) as Ticket;
            set => SetValue(SourceProperty, value);
        }

        internal static TicketCategoriesList TicketCategoriesList { get; set; }

        private void UpdateCategories()
        {
            m_tcList.Clear();

            Catalogizer.GetCategoryPackList().ToList().ForEach(category =>
            {
                m_tcList.Add(Mapper.Map<TransportCategoryPack>(category));
            });

            // A single pack is preselected, matching what toggleButton_Checked does when editing
            // starts.
            if (m_tcList.Count == 1)
            {
                categoryBox.SelectedItem = m_tcList.First();
            }
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A row reused for another test reloads the packs, so the single-pack selection also
            // applies to the new item.
            if (DataContext != null && DataContext is Ticket)
            {
                UpdateCategories();
            }
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            // With no pack selected, as when none matches the ticket's category, that category stays.
            string selectedCategory = (categoryBox.SelectedItem as TransportCategoryPack)?.Name ?? Ticket.TicketCategory?.Name;

            // The test being edited is excluded by id, so saving it with an unchanged name and
            // category is not a clash.
            if (TicketService.SelectByInstructorIdAndTicketNameAndCategoryName(ClientContext.CurrentInstructorId, nameBox.Text, selectedCategory)
                .Any(t => t.Id != Ticket.Id))
            {
                MsgWindow.Show(Application.Current.MainWindow, "Тест с таким названием и категорией уже существует.", "", EMsgWindowType.Informaton);
                return;
            }

            // With one pack, the id is set directly and no name lookup is made.
            if (m_tcList.Count == 1)
            {
                Ticket.CategoryId = Guid.Empty;
            }
            // Otherwise the chosen pack is stored as the category of the same name, as
            // FakeTicketContainer stores the category of a new test.
            else if (TicketCategoryService.FirstOrDefault(category => category.Name == selectedCategory) is TicketCategory stored)
            {
                Ticket.TicketCategory = stored;
                Ticket.CategoryId = stored.Id;
            }

            // Committing writes the edited fields into Ticket before SaveChanges persists them;
            // the reverse order would save the old values.
            editGrid.BindingGroup.CommitEdit();
            TicketService.SaveChanges();
            UpdateDataContext();

            editTets.IsChecked = false;
            MainWindow.Current.LoadDb();
        }

        private void UpdateInterface()
        {
            BtnSave.IsEnabled = nameBox.Text.Trim() != string.Empty;
        }

        private void UpdateDataContext()
        {
            // Setting null and then restoring the same object makes every binding in the row read
            // the saved values again.
            var context = DataContext;
            DataContext = null;
            DataContext = context;
        }

        private void editGrid_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The handler runs both when the grid appears and when it hides.
            nameBox.Focus();
            nameBox.SelectAll();
        }

        private void toggleButton_Checked(object sender, RoutedEventArgs e)
        {
            // Reloading from the source discards any text or choice left over from an earlier,
            // cancelled edit.
            nameBox.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
            categoryBox.GetBindingExpression(Selector.SelectedValueProperty).UpdateTarget();
            UiFunctions.SelectListViewItem(sender as FrameworkElement);
            if (m_tcList.Count == 1)
            {
                categoryBox.SelectedItem = m_tcList.First();
            }
        }

        private void nameBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateInterface();
        }

        private void BtnDel_Click(object sender, RoutedEventArgs e)
        {
            // Deletion needs a Ticket as DataContext and an explicit confirmation (true) from the
            // dialog.
            var ticket = DataContext as Ticket;
            if (ticket == null) return;

            if (MsgWindow.Show(Application.Current.MainWindow, "Вы действительно хотите удалить этот тест?", "Подтверждение удаления теста", EMsgWindowType.Question) == true)
            {
                TicketService.DeleteSafe(ticket);
                MainWindow.Current.LoadDb();
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            editTets.IsChecked = false;
        }
    }
}
