/*
 * Shows imported tests in a modal window, lets the user tick which to import and checks the
 * alternative names of ticked tests whose name clashes with an existing one. ShowImportData binds
 * the caller's tickets to the list box. The OK, select-all and unselect handlers read that list
 * back and change the same objects. So the caller sees the ticks and names the user set, and
 * learns from the returned flag whether the user confirmed with valid input.
 */
using Dorleria.IA_Testing.Modal_Windows;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using Dorleria.NetExam.Infrastructure.EF.Shared.Services;
using Unity;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Dorleria.IA_Testing.Tickets_processing.ExportImport
{
    /// <summary>
    /// Interaction logic for ImportForm.xaml
    /// </summary>
    public partial class ImportForm : Window
    {
        #region Constructors

        /// <summary>
        /// The form is only created through ShowImportData, which supplies the rows to show.
        /// </summary>
        private ImportForm()
        {
            this.BuildUp();

            this.InitializeComponent();
        }

        #endregion

        #region Dependencies

        /// <summary>
        /// Used only by the OK handler, to find tests the current instructor already has.
        /// </summary>
        [Dependency]
        public ITicketService TicketService { get; set; }

        #endregion

        #region Static methods

        /// <summary>
        /// Показать окно импорта
        /// </summary>
        internal static bool ShowImportData(IEnumerable<ImportTicket> importTickets)
        {
            // The handlers cast ItemsSource back to List<ImportTicket>, so the caller must pass a
            // List for them to find the rows.
            var form = new ImportForm { lbTickets = { ItemsSource = importTickets } };
            // ShowDialog returns a nullable bool; a closed window with no result counts as false,
            // like Cancel.
            bool result = form.ShowDialog() == true;

            return result;
        }

        #endregion

        #region EventHandlers

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Assigning DialogResult closes the modal window and makes ShowImportData return
            // false.
            this.DialogResult = false;
        }

        /// <summary>
        /// For each flagged ticket the whole filtered sequence is scanned again, so the cost grows
        /// with the square of the ticket count.
        /// </summary>
        private bool IsCurrectAnlogNames(IEnumerable<ImportTicket> tickets)
        {
            var tmpTickets = tickets.Where(t => t.UseAnalogName);

            // Returns true when duplicates exist. Each trimmed name, as the import stores it, is
            // counted against all others, so for "A", "A ", "B" the counts are 2, 2, 1 and the
            // result is true.
            var result = tmpTickets.Select(t => new { name = t.AnalogName, count = tmpTickets.Count(tt => tt.AnalogName.Trim() == t.AnalogName.Trim()) })
                .Any(r => r.count > 1);

            return result;
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            var source = (this.lbTickets.ItemsSource as List<ImportTicket>);
            // Only ticked tests are validated; unticked rows are ignored even if their names
            // clash.
            List<ImportTicket> tickets = source.Where(t => t.IsChecked).ToList();
            if (!tickets.Any())
            {
                MsgWindow.Show(this, "Выберите тесты для импорта.", "", EMsgWindowType.Informaton);
                return;
            }

            foreach (var ticket in tickets)
            {
                // Only clashing tests are checked; one with UseAnalogName cleared passes without a
                // check.
                if (ticket.Action == ImportTicketAction.ErrorName)
                {
                    if (ticket.UseAnalogName)
                    {
                        // AnalogName starts as an empty string, so a ticket the user never edited
                        // fails here rather than passing.
                        if (string.IsNullOrEmpty(ticket.AnalogName.Trim()))
                        {
                            MsgWindow.Show(this, "Задайте альтернативное имя для теста \"" + ticket.TicketName + "\" .", "", EMsgWindowType.Informaton);
                            return;
                        }

                        // A clash needs the same trimmed name and the same category ordinal among
                        // the instructor's tests, so one name may repeat across categories. The
                        // service is queried again for each ticket.
                        if (this.TicketService.SelectByInstructorId(ClientContext.CurrentInstructorId).Any(t => t.Name == ticket.AnalogName.Trim() && t.TicketCategory.OrdinalNum == ticket.TicketsRow.category_orginal_num))
                        {
                            MsgWindow.Show(this, "У теста \"" + ticket.TicketName + "\" альтернативное имя уже существует в базе данных.", "", EMsgWindowType.Informaton);
                            return;
                        }
                    }
                }
            }

            // Runs after the per-ticket checks and covers every ticked ticket with UseAnalogName
            // set, not only clashing ones.
            if (IsCurrectAnlogNames(tickets))
            {
                MsgWindow.Show(this, "Вы ввели повторяющиеся альтернативные имена.", "", EMsgWindowType.Informaton);
                return;
            }

            // Reached only when every check passed; the window closes and ShowImportData returns
            // true.
            this.DialogResult = true;
        }

        private void ItemSelecedAll(bool value)
        {
            var source = (this.lbTickets.ItemsSource as List<ImportTicket>);
            // Tests whose category is missing stay unticked. The rows do not notify changes, so
            // the list is refreshed to show the new states.
            source.Where(i => i.Action != ImportTicketAction.MissingCategory).ToList().ForEach(i => i.IsChecked = value);
            this.lbTickets.Items.Refresh();
        }

        private void Btn_SenectAll_Click(object sender, RoutedEventArgs e)
        {
            ItemSelecedAll(true);
        }

        private void Btn_Unselect_Click(object sender, RoutedEventArgs e)
        {
            ItemSelecedAll(false);
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        #endregion
    }

    class ImportTicket
    {
        /// <summary>
        /// Backing field that lets the Action setter switch on UseAnalogName at the same time.
        /// </summary>
        private ImportTicketAction m_action;

        public ImportTicket()
        {
            // Keeps AnalogName non-null so the Trim calls in the form do not fail on a new ticket.
            this.AnalogName = string.Empty;
        }

        public TicketFile.TicketsRow TicketsRow { get; set; }

        public bool IsChecked { get; set; }

        public string TicketName { get; set; }

        public string CategoryName { get; set; }

        public int QuestionsCount { get; set; }

        public ImportTicketAction Action
        {
            get { return m_action; }
            set
            {
                // Setting ErrorName turns on UseAnalogName; any other value leaves the flag as it
                // was. Setting UseAnalogName after Action overrides this default.
                if (ImportTicketAction.ErrorName == value)
                {
                    this.UseAnalogName = true;
                }
                m_action = value;
            }
        }

        public string AnalogName { get; set; }

        /// <summary>
        /// Display text for the row; MissingCategory and any other value show an empty string.
        /// </summary>
        public string ActionName
        {
            get
            {
                switch (this.Action)
                {
                    case ImportTicketAction.Add:
                        return "Добавление";
                    case ImportTicketAction.ErrorName:
                        return "Заменить существующий тест.";
                    default:
                        return string.Empty;
                }
            }
        }

        public bool UseAnalogName { get; set; }

        public Ticket UpdateTicket { get; set; }
    }
}
