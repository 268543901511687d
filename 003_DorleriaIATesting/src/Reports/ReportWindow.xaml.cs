/*
 * Shows a report in a window and regroups the final test report's answers per question for the
 * ViewErrors dialog. Assigning Report builds the report's panel and places it in the window, and
 * the errors button then reads the report's question list, person list and answer sets. The
 * handler makes one entry per person per attempt for each question, where a person's attempt count
 * is the highest number of answers that person has to any one question. Once the content is
 * rendered, the StudentsWindow singleton is hidden.
 */
using Dorleria.IA_Testing.Lesson_processing.Controls;
using Dorleria.IA_Testing.Lesson_processing.Data;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using Dorleria.Toolkit.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;


namespace Dorleria.IA_Testing.Reports
{
    /// <summary>
    /// Класс отчета по прохождению/результатам лекции
    /// </summary>
    public partial class ReportWindow : Window
    {
        /// <summary>
        /// Backing field for Report; only the Report setter writes it.
        /// </summary>
        private ReportBase m_report;

        /// <summary>
        /// Конструктор
        /// </summary>
        public ReportWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Установить выводимый отчет
        /// </summary>
        public ReportBase Report
        {
            get => m_report;
            set
            {
                // The report becomes the DataContext, so bindings in the window's XAML resolve
                // against its properties.
                DataContext = value;
                // ExecuteReport runs at assignment time and its panel is appended to
                // presenterGrid, so the assigned value must not be null.
                presenterGrid.Children.Add(value.ExecuteReport());
                m_report = value;
            }
        }

        /// <summary>
        /// Заголовок окна отобразения
        /// </summary>
        public string ReportTitle { set => Title = value; }

        /// <summary>
        /// Обработчик нажатия кнопки "Закрыть" - закрытие окна
        /// </summary>
        /// <param name="sender">отправитель сообщения</param>
        /// <param name="e">объект информации о событии</param>
        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BtnShowErrors_Click(object sender, RoutedEventArgs e)
        {
            var quesionErrors = new Dictionary<Guid, List<PersonAnswer>>();
            // The handler only works with a TestFinalReportGenerator, so the cast needs Report to
            // be one.
            var _report = (TestFinalReportGenerator)Report;

            // максимальное кол-во попыток по каждому человеку за всё время
            var max_attemps = _report.QuestionAnswersSet
                .SelectMany(q => q.QuestionAnswers)
                .GroupBy(x => x.Key)
                .ToDictionary(g => g.Key, g => g.Max(x => x.Value.Count));

            // Entries with a repeated Id are dropped so each person is visited once per question;
            // repeated attempts are covered by the inner loop instead.
            var personnlist = _report.PersonsList.ToList()
                .LambdaDistinct((a, b) => a.Id == b.Id)
                .ToList();

            foreach (var quest in _report.QuestionsList)
            {
                // A question listed twice reuses the same list, so its entries build up in one
                // place.
                if (!quesionErrors.Keys.Contains(quest.Id))
                {
                    quesionErrors[quest.Id] = new List<PersonAnswer>();
                }

                // Null when no answer set matches the question; the question then keeps an empty
                // list.
                var question = _report.QuestionAnswersSet.FirstOrDefault(q => q.QuestionId == quest.Id);

                foreach (var person in personnlist)
                {
                    // attemps is this person's highest answer count on any question: with two
                    // answers to one question and three to another it is 3.
                    if (max_attemps.TryGetValue(person.Id, out var attemps))
                    {
                        for (int attemp = 0; attemp < attemps; attemp++)
                        {
                            var q = new PersonAnswer
                            {
                                Name = person.Name
                            };
                            // An entry is added only when this question holds answers from this
                            // person; c is indexed by attempt number.
                            if (question != null && question.QuestionAnswers.TryGetValue(person.Id, out var c))
                            {
                                // Error maps to false, Right to true, and any other value, such as
                                // a miss, to null.
                                switch (c[attemp].Answer)
                                {
                                    case LessonAnswer.ENAnswer.Error:
                                        q.IsCorrect = false;
                                        break;
                                    case LessonAnswer.ENAnswer.Right:
                                        q.IsCorrect = true;
                                        break;
                                    default:
                                        q.IsCorrect = null;
                                        break;
                                }
                                quesionErrors[quest.Id].Add(q);
                            }
                        }
                    }
                }
            }

            ((TestFinalReportGenerator)Report).Ticket.Questions = _report.QuestionsList;
            ViewErrors.Show(this, ((TestFinalReportGenerator)Report).Ticket, quesionErrors, _report.DtStart);
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // скрываем окно подключенных студентов
            StudentsWindow.Current.Hide();
        }
    }
}
