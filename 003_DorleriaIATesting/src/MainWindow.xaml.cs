/*
 * Main window code-behind that fills three list resources from the category catalog and the ticket
 * and question services, and keeps the selected ticket and its question list in step. Setup waits
 * for the Loaded event: it subscribes to input-type and receiver-port events, connects the
 * receiver, starts the panel auto-hide timer and calls LoadDb. Selecting a ticket reloads its
 * non-archived questions ordered by OriginalNum. Moving a question swaps OriginalNum with its
 * neighbour, commits, reloads and sets a flag that the lessons view consumes on its next ticket
 * update. Timer and port callbacks reach the controls only through the Dispatcher, and closing
 * detaches the handlers, disconnects the receiver and shuts the application down.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Security.Permissions;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using AutoMapper;
using Dorleria.IA_Testing.Groups_processing;
using Dorleria.IA_Testing.Input;
using Dorleria.IA_Testing.Lesson_processing.Controls;
using Dorleria.IA_Testing.Modal_Windows;
using Dorleria.IA_Testing.RC_Controllers;
using Dorleria.IA_Testing.Tickets_processing;
using Dorleria.IA_Testing.Tickets_processing.ExportImport;
using Dorleria.IA_Testing.Tickets_processing.Questions_processing;
using Dorleria.IA_Testing.VirtualVotum;
using Dorleria.IA_Testing.ViewModels;
using Dorleria.NetExam.Common;
using Dorleria.NetExam.Infrastructure.Collections;
using Dorleria.NetExam.Infrastructure.Common.Data;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using Dorleria.NetExam.Infrastructure.EF.Shared.Services;
using Dorleria.NetExam.Infrastructure.Facades.Question;
using Dorleria.NetExam.Infrastructure.LiteDB.Services.Catalogizer;
using Dorleria.Toolkit;
using Dorleria.Toolkit.Extensions;
using Dorleria.Toolkit.Localization;
using Dorleria.Toolkit.MVVM;
using Dorleria.Toolkit.WPF;
using Dorleria.Toolkit.WPF.Extensions;
using Unity;
using Button = System.Windows.Controls.Button;
using SettingsForm = Dorleria.IA_Testing.Modal_Windows.SettingsForm;
using Question = Dorleria.NetExam.Infrastructure.EF.Shared.Entities.Question;
using Ticket = Dorleria.NetExam.Infrastructure.EF.Shared.Entities.Ticket;

namespace Dorleria.IA_Testing
{
    public partial class MainWindow : Window
    {
        #region dependencydoup system

        /// <summary>
        /// Unity fills these properties through property injection after the constructor has run,
        /// so they are still null inside the constructor; LoadDb, which runs from Loaded, is the
        /// first code here to use Catalogizer and Mapper.
        /// </summary>
        [Dependency]
        public ICatalogizer Catalogizer { get; set; }

        [Dependency]
        public IMapper Mapper { get; set; }

        [Dependency]
        public IQuestionFacade QuestionFacade { get; set; }

        #endregion dependencydoup system

        #region private fields

        /// <summary>
        /// The three lists are fetched from the window resources in the constructor and are
        /// refilled in place by LoadDb and ReloadQuestions rather than replaced.
        /// </summary>
        private readonly QuestionsList m_qList;

        private readonly IQuestionService m_questionService;
        private readonly ITicketCategoryService m_ticketCategoryService;
        private readonly ITicketService m_ticketService;
        /// <summary>
        /// Auto-hide timer for the panel with a 5000 ms interval. When it elapses it unchecks
        /// chPanelVisible and stops itself. Focus on the checkbox stops it, and losing focus
        /// restarts the full five-second count.
        /// </summary>
        private readonly Timer m_panelTimer = new Timer(5000);
        private readonly TicketsList m_tList;
        private readonly TicketCategoriesList m_tcList;

        /// <summary>
        /// Index of the tab shown before the latest selection change, so that tab refreshes run
        /// only on a real tab switch. It starts at 0, so the first return to tab 0 triggers no
        /// group update.
        /// </summary>
        private int m_lastPage;
        /// <summary>
        /// Nullable so that the first state report always counts as a change.
        /// </summary>
        private ERCControllerState? m_prevState;
        /// <summary>
        /// Set after a question is moved or through ForceQuestionListUpdate. It is passed to
        /// lessonsCategoryView.UpdateTicketsAsync and reset to false once that call has used it.
        /// </summary>
        private bool m_forceUpdateQuestionList;

        #endregion private fields

        /// <summary>
        /// A single view model, created once in the static constructor, is shared by every
        /// MainWindow instance and set as its DataContext.
        /// </summary>
        internal static MainWindowViewModel ViewModel { get; private set; }

        static MainWindow()
        {
            ViewModel = new MainWindowViewModel();
        }

        public MainWindow(ITicketCategoryService ticketCategoryService,
                          ITicketService ticketService,
                          IQuestionService questionService)
        {
            m_ticketCategoryService = ticketCategoryService;
            m_ticketService = ticketService;
            m_questionService = questionService;

            // Assigned here because the property has only a getter.
            OpenVirtualVotumCommand = new LambdaCommand(VirtualVotumWindow.TryOpen);

            // Runs before InitializeComponent so the merged "Logo" entry is already present when
            // the XAML is loaded.
            InitializeAdditionalResources();

            InitializeComponent();

            // The keys must match the XAML resources. The casts throw if a resource is missing or
            // has another type.
            m_tcList = (TicketCategoriesList)Resources["ticketCategoriesList"];
            m_tList = (TicketsList)Resources["currentTicketsList"];
            m_qList = (QuestionsList)Resources["questionsList"];
            DataContext = ViewModel;
            Loaded += MainWindow_Loaded;
            
        }

        #region main window_events

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing first makes the setup below run once, even if Loaded is raised again.
            Loaded -= MainWindow_Loaded;

            InputTypeService.Instance.InputTypeChanged += OnInputTypeChanged;

            RCController.Instance.OnPortStateChange += Instance_OnPortStateChange;

            // Connect is called only after the handler is attached, so the state changes it
            // triggers are not missed.
            RCController.Instance.Connect();

            m_panelTimer.Elapsed += panelTimer_Elapsed;
            m_panelTimer.Enabled = true;
            // The top row starts collapsed, and measureGrid_MouseDown later sets its height.
            topHeight.Height = new GridLength(0);

            // Any exception from the initial database load is reported, and the window still opens
            // with empty lists.
            try
            {
                LoadDb();
            }
            catch (Exception ex)
            {
                MsgWindow.Show(this, ex.Message, "", EMsgWindowType.Informaton);
            }
        }

        #endregion main window_events

        #region props

        /// <summary>
        /// The cast throws if the application's main window is not a MainWindow.
        /// </summary>
        public static MainWindow Current => (MainWindow)Application.Current.MainWindow;

        /// <summary>
        /// Null when nothing is selected or when the selected item is not a Ticket.
        /// </summary>
        internal Ticket CurrentTicket => ticketsList.SelectedItem as Ticket;

        public ICommand OpenVirtualVotumCommand { get; }

        #endregion props

        private void OnInputTypeChanged(EInputType state)
        {
            // The settings button is enabled only while the input type is Rc. Invoke blocks the
            // raising thread until the change is applied.
            this.Dispatcher.Invoke(() => BtnSettings.IsEnabled = (state == EInputType.Rc));
        }

        private void panelTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The timer disables itself, so the panel is hidden once and the count only starts
            // again after the checkbox loses focus.
            m_panelTimer.Enabled = false;
            Dispatcher.Invoke(() => { chPanelVisible.IsChecked = false; });
        }

        private void chPanelVisible_GotFocus(object sender, RoutedEventArgs e)
        {
            m_panelTimer.Enabled = false;
        }

        private void chPanelVisible_LostFocus(object sender, RoutedEventArgs e)
        {
            m_panelTimer.Enabled = true;
        }

        private void Instance_OnPortStateChange(object sender, ERCControllerState state)
        {
              this.Dispatcher.Invoke(() =>
                                     {
                                         // The message appears only on a transition into
                                         // LostConnect, so repeated LostConnect reports give one
                                         // message. Testing availability below is still updated on
                                         // every report and is enabled only while the state is
                                         // Open.
                                         if (m_prevState != state)
                                         {
                                            if (state == ERCControllerState.LostConnect)
                                            {
                                                string text = "Потеряна связь с ресивером.\n"; 
                                                MsgWindow.Show(Application.Current.MainWindow, text, "", EMsgWindowType.Informaton);
                                            }
                                         }

                                         lessonsCategoryView.IsTestingEnabled = (state == ERCControllerState.Open);
                                         m_prevState = state;
                                     });
        }

        public void ShowQuestionEditor(Question question, bool isNewQuestion)
        {
            // Clearing DataContext first makes the editor rebind even when the same question
            // object is passed again. Needs a selected ticket, because the ticket id is read by a
            // direct cast.
            questionEditor.DataContext = null;
            questionEditor.DataContext = question;
            questionEditor.Visibility = Visibility.Visible;
            questionEditor.IsNewQuestion = isNewQuestion;
            questionEditor.CurrentTicketId = ((Ticket)ticketsList.SelectedItem).Id;
        }

        /// <summary>
        /// Reloads categories and tickets, then tries to restore the previous ticket selection,
        /// which is lost when m_tList is cleared.
        /// </summary>
        public void LoadDb()
        {
            // запомнить выделенный тест чтобы восстановить после загрузки - там он сбросится в результате пересоздания элемента списка
            Guid curTicketId = System.Guid.Empty;
            string curTicketName = string.Empty;
            Guid curTicketCategId = System.Guid.Empty;
            if (ticketsList.SelectedItem != null)
            {
                curTicketId = ((Ticket)ticketsList.SelectedItem).Id;
                curTicketName = ((Ticket)ticketsList.SelectedItem)?.Name;
                curTicketCategId = ((Ticket)ticketsList.SelectedItem).CategoryId;
            }

            // Each category pack from the catalog is mapped into a TransportCategoryPack before it
            // is added to m_tcList.
            var categoryPackList = Catalogizer.GetCategoryPackList();

            m_tcList?.Clear();
            categoryPackList.ForEach(
                categoryPack =>
                {
                    m_tcList.Add(Mapper.Map<TransportCategoryPack>(categoryPack));
                });

            // Only non-archived tickets of the current instructor are listed.
            var query = m_ticketService.SelectByInstructorId(ClientContext.CurrentInstructorId).Where(x => x.IsArchive == false);
            
            m_tList?.Clear();
            query.ToList().ForEach(x => m_tList.Add(x));

            // The lookup runs first by id, then by name plus category. For example, a ticket "A"
            // in category C that has been archived and recreated under a new id fails the first
            // check, and the second query finds the new "A" in C.
            if (curTicketId != Guid.Empty)
            {
                var t = m_ticketService.Get(curTicketId);
                if (t != null && t.IsArchive == false)
                {
                    ticketsList.SelectedItem = t;
                }
                else
                {
                    // не нашли тест по идентификатору, ищем по теме и категории (пересоздание при обновлении)
                    t = m_ticketService.SelectByInstructorId(ClientContext.CurrentInstructorId).FirstOrDefault(x => x.Name == curTicketName && x.CategoryId == curTicketCategId && x.IsArchive == false);
                    if (t != null)
                    {
                        ticketsList.SelectedItem = t;
                    }
                }
                ticketsList.ScrollIntoView(ticketsList.SelectedItem);

                // When neither lookup finds a ticket, SelectedItem stays null and ReloadQuestions
                // leaves the question list empty.
                ReloadQuestions();
            }
            else
            {
                if (m_forceUpdateQuestionList)
                {
                    // With no previous selection, a pending forced refresh is applied here
                    // synchronously by blocking on the task, and the flag is then cleared.
                    lessonsCategoryView.UpdateTicketsAsync(m_forceUpdateQuestionList).Wait();
                    m_forceUpdateQuestionList = false;
                }
            }
        }

        /// <summary>
        /// Enters measuring mode. measureGrid is added last so it lies above mainGrid and Bottom
        /// and receives the next click.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            measureGrid.Visibility = Visibility.Visible;

            superGrid.Children.Clear();
            superGrid.Children.Add(mainGrid);
            superGrid.Children.Add(Bottom);
            Panel.SetZIndex(Bottom, 0);
            chPanelVisible.IsChecked = false;
            superGrid.Children.Add(measureGrid);
        }

        private void measureGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            measureGrid.Visibility = Visibility.Hidden;

            // The children are re-added with mainGrid last, and Bottom is raised to z-index 5 so
            // it draws above the default layer.
            superGrid.Children.Clear();
            superGrid.Children.Add(measureGrid);
            superGrid.Children.Add(Bottom);
            superGrid.Children.Add(mainGrid);

            double distance = e.GetPosition(measureGrid).Y;

            // The click's Y position becomes the top row height, capped at half of measureGrid.
            // With an ActualHeight of 800, a click at Y 550 gives 400 and a click at Y 300 gives
            // 300.
            if (distance > measureGrid.ActualHeight / 2)
                distance = measureGrid.ActualHeight / 2;

            Panel.SetZIndex(Bottom, 5);

            topHeight.Height = new GridLength(distance);
        }

        private void measureGrid_MouseMove(object sender, MouseEventArgs e)
        {
            var z = e.GetPosition(measureGrid);
            // Shows the pointer coordinates live while measuring.
            infoBlock.Text = string.Format("({0}, {1})", z.X, z.Y);
        }

        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            // The receiver is disconnected before the window closes and the application shuts
            // down.
            RCController.Instance.Disconnect();
            Close();

            Application.Current.Shutdown();
        }

        private void minButton_click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void ticketsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ReloadQuestions();
        }

        private void ReloadQuestions()
        {
            // The list is cleared in both branches, so deselecting a ticket empties the questions.
            if (ticketsList.SelectedItem == null)
            {
                m_qList.Clear();
                return;
            }
            m_qList.Clear();

            var selectedTicket = (Ticket)ticketsList.SelectedItem;

            // Keeps the selected ticket's non-archived questions and orders them by OriginalNum.
            // Questions numbered 3, 1 and 2 are listed as 1, 2, 3.
            m_questionService.SelectAll().Where(question => question.TicketId == selectedTicket.Id &&
                                                            question.IsArchive == false)
                .OrderBy(question => question.OriginalNum)
                .ToList()
                .ForEach(x => m_qList.Add(x));
        }

        /// <summary>
        /// The editor collapses itself on save and on cancel; the list is then reloaded, keeping the
        /// question the editor selected.
        /// </summary>
        private void questionEditor_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (questionEditor.Visibility != Visibility.Visible)
            {
                // The selection is captured before ReloadQuestions clears the list, and then
                // reapplied.
                var selected = questionsList.SelectedItem;
                ReloadQuestions();
                questionsList.SelectedItem = selected;
            }
        }

        /// <summary>
        /// SelectionChanged is a routed event and also bubbles up from lists inside the tabs. The
        /// m_lastPage comparison keeps those events from triggering refreshes when the tab has not
        /// changed.
        /// </summary>
        private async void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (tabControl1.SelectedIndex == 1 && m_lastPage != tabControl1.SelectedIndex)
            {
                // Tab 1 refreshes the lesson tickets, forcing a question update if a reorder
                // happened, and then clears the flag.
                await lessonsCategoryView.UpdateTicketsAsync(m_forceUpdateQuestionList);
                m_forceUpdateQuestionList = false;
            }

            if (tabControl1.SelectedIndex == 0 && m_lastPage != tabControl1.SelectedIndex)
            {
                groupProcessor.UpdateData();
            }
            m_lastPage = tabControl1.SelectedIndex;
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            // On activation, a visible students window is brought forward and then any open
            // import, export, settings or message window is focused, in that order, so the last
            // one found keeps focus. First() throws if no StudentsWindow exists.
            StudentsWindow w = Application.Current.Windows.OfType<StudentsWindow>().First();

            if (w.Visibility == Visibility.Visible)
                w.Activate();

            var importFormList =
                Application.Current.Windows.OfType<Window>().Where(w1 => w1 is ImportForm).ToList();
            if (importFormList.Count > 0)
                importFormList.First().Focus();

            var exportFormList =
                Application.Current.Windows.OfType<Window>().Where(w1 => w1 is ExportForm).ToList();
            if (exportFormList.Count > 0)
                exportFormList.First().Focus();

            var settingsFormList =
                Application.Current.Windows.OfType<Window>().Where(w1 => w1 is SettingsForm).ToList();
            if (settingsFormList.Count > 0)
                settingsFormList.First().Focus();

            var msgWindowList =
                Application.Current.Windows.OfType<Window>().Where(w1 => w1 is MsgWindow).ToList();
            if (msgWindowList.Count > 0)
                msgWindowList.First().Focus();
        }

        private void BtnExport_Click(object sender, RoutedEventArgs e)
        {
            chPanelVisible.IsChecked = false;
            // Export is offered if the instructor has any ticket at all, because this query does
            // not filter out archived tickets.
            if (m_ticketService.SelectByInstructorId(ClientContext.CurrentInstructorId).Any())
            {
                ExportForm.ShowExport();
            }
            else
            {
                MsgWindow.Show(this, "Нет тестов для экспорта.", "", EMsgWindowType.Informaton);
            }
        }


        private void BtnImport_Click(object sender, RoutedEventArgs e)
        {
            chPanelVisible.IsChecked = false;
            // Import is refused while the question editor is open.
            if (questionEditor.Visibility == Visibility.Visible)
            {
                MsgWindow.Show(this,
                               "Во время редактирования вопроса импорт тестов запрещен. Закройте окно редактирования вопроса и повторите попытку.",
                               "",
                               EMsgWindowType.Informaton);
                return;
            }

            // Replication is resolved from ObjectFactory. The success message is queued through
            // BeginInvokeInUIThread, so it is shown after this handler returns.
            if (ObjectFactory.Resolve<Replication>().Import())
            {
                this.BeginInvokeInUIThread(
                                           () => MsgWindow.Show(Application.Current.MainWindow,
                                                                (string)LocalizableString.Create("Import.TicketsImported", "Тесты успешно импортированы."),
                                                                "",
                                                                EMsgWindowType.Informaton));

            }
            // IsBusy is reset whatever Import returns.
            ViewModel.IsBusy = false;
        }

        private void BtnSettings_Click(object sender, RoutedEventArgs e)
        {
            chPanelVisible.IsChecked = false;
            SettingsForm.ShowSettings();
        }

        private void Btn_QuestionUp_Click(object sender, RoutedEventArgs e)
        {
            // Moves the selected question one place up by swapping its OriginalNum with the
            // previous item. For example, with the selection at index 2 numbered 3 and its
            // neighbour numbered 2, they become 2 and 3. Either question that has test results is
            // passed to ArchiveQuestion before its number changes.
            var selected = questionsList.SelectedItem as Question;
            var collection = questionsList.ItemsSource as QuestionsList;
            if (selected != null)
            {
                var index = collection.IndexOf(selected);
                if (index > 0)
                {
                    if (selected.TestResults.Count > 0)
                    {
                        m_questionService.ArchiveQuestion(selected);
                    }

                    selected.OriginalNum -= 1;

                    if (collection[index - 1].TestResults.Count > 0)
                    {
                        m_questionService.ArchiveQuestion(collection[index - 1]);
                    }

                    collection[index - 1].OriginalNum += 1;

                    // All changes are committed in one transaction before reloading, and the
                    // reload rebuilds the order from the stored numbers.
                    m_questionService.UnitOfWork.CommitTransaction();
                    ReloadQuestions();
                }

                questionsList.SelectedItem = selected;
                // The flag is set even when the question was already first and nothing moved.
                m_forceUpdateQuestionList = true;
           }
        }

        private void Btn_QuestionDown_Click(object sender, RoutedEventArgs e)
        {
            // Mirror of the up move. The selection takes OriginalNum + 1 and the next item takes
            // OriginalNum - 1, for example 3 and 4 become 4 and 3. Nothing moves when the
            // selection is the last item.
            var selected = questionsList.SelectedItem as Question;
            var collection = questionsList.ItemsSource as QuestionsList;
            if (selected != null)
            {
                var index = collection.IndexOf(selected);
                if (index < collection.Count() - 1)
                {
                    if (selected.TestResults.Count > 0)
                    {
                        m_questionService.ArchiveQuestion(selected);
                    }

                    selected.OriginalNum += 1;

                    if (collection[index + 1].TestResults.Count > 0)
                    {
                        m_questionService.ArchiveQuestion(collection[index + 1]);
                    }

                    collection[index + 1].OriginalNum -= 1;

                    m_questionService.UnitOfWork.CommitTransaction();
                    ReloadQuestions();
                }

                questionsList.SelectedItem = selected;
                m_forceUpdateQuestionList = true;
            }
        }

        /// <summary>
        /// Lets other code request that the next lessons-tab refresh, or a LoadDb run without a
        /// selected ticket, forces a question update.
        /// </summary>
        internal void ForceQuestionListUpdate()
        {
            m_forceUpdateQuestionList = true;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Detaching from the singleton services stops them from calling back into a closed
            // window.
            InputTypeService.Instance.InputTypeChanged -= OnInputTypeChanged;
            Dorleria.IA_Testing.RC_Controllers.RCController.Instance.OnPortStateChange -=
                this.Instance_OnPortStateChange;
            Dorleria.IA_Testing.RC_Controllers.RCController.Instance.Disconnect();
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Opens help.pdf from the current working directory with the shell's associated program.
        /// Any failure to start it is reported as a missing help file. Disposing the Process object
        /// does not close the opened viewer.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            using Process process = new Process();
            try
            {
                process.StartInfo.UseShellExecute = true;
                process.StartInfo.FileName = Environment.CurrentDirectory + "\\help.pdf";
                process.StartInfo.CreateNoWindow = true;
                process.Start();
            }
            catch
            {
                MsgWindow.Show(this, "Файл справки не найден", "", EMsgWindowType.Informaton);
            }
        }

        private void BtnImagesLibrary_Click(object sender, RoutedEventArgs e)
        {
            // Owned by this window and shown modally, so this handler waits until the library
            // closes.
            var wnd = new ImageLibraryForm();
            wnd.Owner = this;
            wnd.ShowDialog();
        }

        private void QuestionsList_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Keeps a selection that was set from code, such as after a reorder, in view.
            questionsList.ScrollIntoView(questionsList.SelectedItem);
        }

        private void InitializeAdditionalResources()
        {
            // Builds a relative URI as ".." + ThemedImgPath + "/logo.png". For example, a
            // ThemedImgPath of "/Img/Dark" gives "../Img/Dark/logo.png".
            Resources.MergedDictionaries.Add(
                                             new ResourceDictionary
                                             {
                                                 {
                                                     "Logo",
                                                     new BitmapImage(
                                                                     new Uri(
                                                                             ".." + CommonConfiguration
                                                                                        .ThemedImgPath +
                                                                             "/logo.png", UriKind.Relative))
                                                 }
                                             });
        }
    }
}
