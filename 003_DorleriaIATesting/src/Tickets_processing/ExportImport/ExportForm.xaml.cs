/*
 * Shows a modal dialog that lists the current instructor's non-archived tickets with check boxes
 * and exports the checked ones through Replication. The constructor is private, so ShowExport is
 * the only way to open it. Each ticket is wrapped in a TicketCheckabled entry, and the select and
 * unselect buttons flip all entries at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Dorleria.IA_Testing.Modal_Windows;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using Dorleria.NetExam.Infrastructure.EF.Shared.Services;
using Unity;

namespace Dorleria.IA_Testing.Tickets_processing.ExportImport
{
    /// <summary>
    /// Логика взаимодействия для ExportForm.xaml
    /// </summary>
    public partial class ExportForm : Window
    {
        [Dependency]
        public ITicketService TicketService { get; set; }

        private ExportForm()
        {
            // Must run before the query below, because TicketService is filled by injection
            // through its Dependency attribute and not by this constructor.
            this.BuildUp();

            InitializeComponent();

            lbTikets.ItemsSource = TicketService
                .SelectByInstructorId(ClientContext.CurrentInstructorId)
                .Where(x => !x.IsArchive)
                .Select(t => new TicketCheckabled {Ticket = t})
                .ToList();
        }

        public static void ShowExport()
        {
            new ExportForm().ShowDialog();
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            var tickets = lbTikets.ItemsSource.OfType<TicketCheckabled>().Where(t => t.IsChecked)
                .Select(t => t.Ticket).ToList();

            if (tickets.Any())
            {
                try
                {
                    // The window stays open after export. When Export returns false no message is
                    // shown, and any exception only produces the error message.
                    if (ObjectFactory.Resolve<Replication>().Export((tickets)))
                    {
                        MsgWindow.Show(this, "Тесты успешно экспортированы.", "", EMsgWindowType.Informaton);
                    }
                }
                catch (Exception)
                {
                    MsgWindow.Show(this, "Ошибка при экспорте тестов.", "", EMsgWindowType.Informaton);
                }
            }
            else
            {
                MsgWindow.Show(this, "Выберите тесты для экспорта.", "", EMsgWindowType.Informaton);
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window opened with ShowDialog closes it.
            DialogResult = false;
        }

        private void Btn_Select_Click(object sender, RoutedEventArgs e)
        {
            ItemSelecedAll(true);
        }

        private void ItemSelecedAll(bool value)
        {
            // The cast works because the constructor assigned a List built by ToList.
            var asd = lbTikets.ItemsSource as List<TicketCheckabled>;

            // Entries are plain properties with no change notification, so the list is refreshed
            // to show the new states.
            asd.ForEach(i => i.IsChecked = value);
            lbTikets.Items.Refresh();
        }

        private void Btn_Unselect_Click(object sender, RoutedEventArgs e)
        {
            ItemSelecedAll(false);
        }

        private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DragMove();
        }
    }

    /// <summary>
    /// IsChecked starts false, so the dialog opens with nothing selected.
    /// </summary>
    internal class TicketCheckabled
    {
        public Ticket Ticket { get; set; }

        public bool IsChecked { get; set; }
    }
}
