/*
 * Shows one question taken from DataContext, with buttons to open it in the main window's editor
 * or to remove it. Removal archives a question that has test results; otherwise it deletes the
 * question's answers and then the question. It then renumbers the ticket's remaining non-archived
 * questions, saves, and reloads the main window's data so the list redraws.
 */
using Dorleria.IA_Testing.Modal_Windows;
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using Dorleria.NetExam.Infrastructure.EF.Shared.Extensions;
using Dorleria.NetExam.Infrastructure.EF.Shared.Services;
using Dorleria.Toolkit.WPF;
using Dorleria.Toolkit.WPF.Controls;
using Unity;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Dorleria.IA_Testing.Tickets_processing.Questions_processing
{
    /// <summary>
    /// Логика взаимодействия для QuestionContainer.xaml
    /// </summary>
    public partial class QuestionContainer : UserControl
    {
        [Dependency]
        public IQuestionService QuestionService { get; set; }
        [Dependency]
        public IAnswerService AnswerService { get; set; }

        public QuestionContainer()
        {
            // Fills the [Dependency]-marked service properties that the delete handler relies on.
            this.BuildUp();

         

            InitializeComponent();
        }


        private void expandButton_Click(object sender, RoutedEventArgs e)
        {
            Question q = this.DataContext as Question;
            MainWindow.Current.ShowQuestionEditor(q, false);
        }

       

        private void Btn_Del_Click(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is Question question)
            {
                 var res = MsgWindow.Show(System.Windows.Application.Current.MainWindow, "Вы действительно хотите удалить вопрос?", "Удаление вопроса", EMsgWindowType.Question);
                if (res == true)
                {
                    // The ticket is read before deletion so the sibling questions can still be
                    // reached for renumbering.
                    Ticket ticket = question.Ticket;

                    // Only questions without test results are actually deleted.
                    if (question.TestResults.Count > 0)
                    {
                        question.IsArchive = true;
                    }
                    else
                    {
                        // Loops over a snapshot, since deleting an answer may change
                        // question.Answers during the loop.
                        foreach (var answer in question.Answers.ToList())
                        {
                            AnswerService.Delete(answer, saveAutomatically: true);
                        }

                        QuestionService.Delete(question, saveAutomatically: true);
                    }

                    //Перенумировка
                    var questions =  ticket.GetQuestionsWithoutArchived().OrderBy(q=>q.OriginalNum);

                    // Starts at -1 so the first ++i yields 0. For example, remaining numbers 0,2,3
                    // become 0,1,2, and only the last two are changed.
                    int i = -1;

                    questions.ToList().ForEach(q => {
                        if (q.OriginalNum != (++i))
                        {
                            // A question that has test results is archived through the service
                            // before its number is rewritten.
                            if (q.TestResults.Count > 0)
                            {
                                QuestionService.ArchiveQuestion(q);
                            }

                            q.OriginalNum = i;
                        }
                    });

                    // A single save commits the archive flag and the new numbers together.
                    QuestionService.SaveChanges();

                    //Чтобы обновить UI
                    MainWindow.Current.LoadDb();
                }
            }
        }
    }
}
