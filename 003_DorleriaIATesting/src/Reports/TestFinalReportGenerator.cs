/*
 * Builds the final test report as a WPF grid with one header row, one body row per entry of the
 * person list, and three footer rows of per-question totals. Columns run from the name column
 * through one column per question to time, correct, wrong and missed columns. Each body row reads
 * its answers from QuestionAnswersSet by person Id and attempt index. The attempt index counts how
 * many times that Id has already appeared in the person list. Footer totals count answers over
 * every person and attempt for each answer set.
 */
using Dorleria.IA_Testing.Lesson_processing.Controls;
using Dorleria.IA_Testing.Lesson_processing.Data;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using Dorleria.Toolkit.Extensions;
using Dorleria.Toolkit.WPF.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TextBox = System.Windows.Controls.TextBox;

namespace Dorleria.IA_Testing.Reports
{
    /// <summary>
    /// All data is passed in up front, and ExecuteReport builds a fresh grid from the current
    /// property values on every call.
    /// </summary>
    internal class TestFinalReportGenerator : ReportBase
    {
        /// <summary>
        /// These counters hold the figures of the body row last built.
        /// </summary>
        private int m_correctAnswers;
        private int m_missingAnswers;
        private int m_wrongAnswers;

        public TestFinalReportGenerator(string ticketName,
            string ticketCategory,
            Ticket ticket,
            List<Question> questionsList,
            IEnumerable<IPerson> personsList,
            List<QuestionAnswersSet> questionAnswersSet)
        {
            TicketName = ticketName;
            TicketCategory = ticketCategory;
            Ticket = ticket;
            QuestionsList = questionsList;
            // ToList keeps every entry, including repeated Ids, because each repeat becomes its
            // own attempt row.
            PersonsList = personsList.ToList();
            QuestionAnswersSet = questionAnswersSet;
            CurrentFontSize = 17;
        }

        /// <summary>
        /// Название билета
        /// </summary>
        public string TicketName { get; set; }

        /// <summary>
        /// Категория билета
        /// </summary>
        public string TicketCategory { get; set; }

        public Ticket Ticket { get; set; }

        /// <summary>
        /// Название группы
        /// </summary>
        public string GroupName { get; set; }

        /// <summary>
        /// Категория группы
        /// </summary>
        public string GroupCategory { get; set; }

        public Group Group { get; set; }
        /// <summary>
        /// Дата и время начала урока
        /// </summary>
        public DateTime DtStart { get; set; }

        /// <summary>
        /// Список вопросов
        /// </summary>
        public List<Question> QuestionsList { get; set; }

        /// <summary>
        /// Список студентов/тестируемых
        /// </summary>
        public List<IPerson> PersonsList { get; set; }

        /// <summary>
        /// Количество тестируемых студентов
        /// </summary>
        public int PersonsListCount => PersonsList.LambdaDistinct((a, b) => a.Id == b.Id).Count();

        /// <summary>
        /// Массив ответов на вопросы
        /// </summary>
        public List<QuestionAnswersSet> QuestionAnswersSet { get; set; }

        /// <summary>
        /// The body grid is wrapped in an outer Grid because ExecuteReport must return a Panel.
        /// </summary>
        public override Panel ExecuteReport()
        {
            var result = new Grid
            {
                Children = { GetBodyControl() }
            };
            return result;
        }

        private Grid GetBodyControl()
        {
            var grid = new Grid();

            // The name column sizes to its content but is never narrower than 250.
            grid.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(1, GridUnitType.Auto),
                MinWidth = 250
            });
            foreach (var question in QuestionsList)
            {
                // One star column per question, so the question columns share the remaining width
                // equally.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            }
            // These four auto columns take total time, correct, wrong and missed, in the order
            // AddBodyRow writes them.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });

            // Row 0 is the 60-pixel header row.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
            AddHeaderRow(grid);

            foreach (var (person, attempt) in GetPersonEntry())
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(36) });
                // The row just added is the last one, so its index is Count - 1.
                AddBodyRow(grid, grid.RowDefinitions.Count - 1, person, attempt);
            }

            // The footer rows are appended after the last body row.
            AddFooterRows(grid, grid.RowDefinitions.Count - 1);

            // When no row has a miss, the missed column and the last footer row are squeezed to
            // one pixel.
            if (QuestionAnswersSet.SelectMany(q => q.QuestionAnswers.Values).All(a => a.All(x => !x.IsMissAnswer)))
            {
                // The last column is the missed column and the last row is the missed footer row,
                // as AddBodyRow and AddFooterRows place them.
                grid.ColumnDefinitions[grid.ColumnDefinitions.Count - 1].Width = new GridLength(1);
                grid.RowDefinitions[grid.RowDefinitions.Count - 1].Height = new GridLength(1);
            }

            return grid;
        }

        /// <summary>
        /// Attempt numbers come from a dictionary local to this call, which the lazy Select updates
        /// as it is enumerated: entries A, B, A yield (A,0), (B,0), (A,1).
        /// </summary>
        private IEnumerable<(IPerson person, int attempt)> GetPersonEntry()
        {
            var counters = new Dictionary<Guid, int>();
            return PersonsList.Select(person =>
            {
                if (!counters.ContainsKey(person.Id))
                {
                    counters[person.Id] = -1;
                }

                counters[person.Id]++;

                return (person, counters[person.Id]);
            });
        }

        /// <summary>
        /// Fills one body row: with three answer sets, the answers fill columns 1 to 3 and the time
        /// and counts fill columns 4 to 7. The counter fields are reset first so they hold only
        /// this row's figures.
        /// </summary>
        private void AddBodyRow(Grid bodyGrid, int row, IPerson person, int attempt)
        {
            AddStringToGrid(bodyGrid, row, 0, person.Name, new Thickness(2, 0.5, 2, 0.5));

            m_correctAnswers = 0;
            m_wrongAnswers = 0;
            m_missingAnswers = 0;

            var column = 1;
            var totalTime = 0;

            foreach (var questionAnswer in QuestionAnswersSet)
            {
                // Every answer set must hold this person's Id with at least attempt + 1 answers.
                var answer = questionAnswer.QuestionAnswers[person.Id][attempt];

                if (!answer.IsMissAnswer)
                {
                    // Seconds are truncated by the int cast: 12.9 s shows as "12 с." and adds 12
                    // to the total, and the cell brush follows IsRightAnswer.
                    AddStringToGrid(bodyGrid, row, column++, $"{(int)answer.AnswerTime.TotalSeconds} с.", new Thickness(0.5, 0.5, 0.5, 0.5), answer.IsRightAnswer ? GroupReportGrid.GetBrushTrueAnswer : GroupReportGrid.GetBrushFalseAnswer);
                    totalTime += (int)answer.AnswerTime.TotalSeconds;

                    if (answer.IsRightAnswer)
                    {
                        m_correctAnswers++;
                    }
                    else
                    {
                        m_wrongAnswers++;
                    }
                }
                else
                {
                    // A missed answer shows "-" with no brush and adds nothing to the time total.
                    AddStringToGrid(bodyGrid, row, column++, "-", new Thickness(0.5, 0.5, 0.5, 0.5));
                    m_missingAnswers++;
                }
            }

            AddStringToGrid(bodyGrid, row, column++, totalTime.ToString(), new Thickness(0.5, 0.5, 0.5, 0.5));
            AddStringToGrid(bodyGrid, row, column++, m_correctAnswers.ToString(), new Thickness(0.5, 0.5, 0.5, 0.5));
            AddStringToGrid(bodyGrid, row, column++, m_wrongAnswers.ToString(), new Thickness(0.5, 0.5, 0.5, 0.5));
            // The last cell gets a right border of 2 to close the table's right edge.
            AddStringToGrid(bodyGrid, row, column, m_missingAnswers.ToString(), new Thickness(0.5, 0.5, 2, 0.5));
        }

        /// <summary>
        /// Index of the most recently added row.
        /// </summary>
        private static int GetLastRow(Grid grid)
        {
            return grid.RowDefinitions.Count - 1;
        }

        /// <summary>
        /// Appends three footer rows (correct, incorrect, missed) and writes a label in column 0 of
        /// each. The missed row gets a bottom border of 2 as the table's lower edge.
        /// </summary>
        private void AddFooterRows(Grid bodyGrid, int row)
        {
            bodyGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(36) });
            var correctRow = GetLastRow(bodyGrid);
            bodyGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(36) });
            var incorrectRow = GetLastRow(bodyGrid);
            bodyGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(36) });
            var missedRow = GetLastRow(bodyGrid);

            AddStringToGrid(bodyGrid, correctRow, 0, Language.Instance.Get("Report.TotalCorrectCount", "Итого верно"), new Thickness(2, 0.5, 2, 0.5), GroupReportGrid.GetBrushTitle);
            AddStringToGrid(bodyGrid, incorrectRow, 0, Language.Instance.Get("Report.TotalInCorrectCount", "Итого неверно"), new Thickness(2, 0.5, 2, 0.5), GroupReportGrid.GetBrushTitle);
            AddStringToGrid(bodyGrid, missedRow, 0, Language.Instance.Get("Report.TotalMissedCount", "Итого пропущено"), new Thickness(2, 0.5, 2, 2), GroupReportGrid.GetBrushTitle);

            int column = 1;
            foreach (var questionAnswer in QuestionAnswersSet)
            {
                // Counts run over every attempt of every person: A answering Right then Error and
                // B answering Right give 2 correct and 1 incorrect.
                var correctCount = questionAnswer.QuestionAnswers.SelectMany(item => item.Value).Count(x => x.Answer == LessonAnswer.ENAnswer.Right);
                var incorrectCount = questionAnswer.QuestionAnswers.SelectMany(item => item.Value).Count(x => x.Answer == LessonAnswer.ENAnswer.Error);
                var missedCount = questionAnswer.QuestionAnswers.SelectMany(item => item.Value).Count(x => x.Answer == LessonAnswer.ENAnswer.Miss);

                AddStringToGrid(bodyGrid, correctRow, column, correctCount.ToString(), new Thickness(0.5, 0.5, 0.5, 0.5), GroupReportGrid.GetBrushTitle);
                AddStringToGrid(bodyGrid, incorrectRow, column, incorrectCount.ToString(), new Thickness(0.5, 0.5, 0.5, 0.5), GroupReportGrid.GetBrushTitle);
                AddStringToGrid(bodyGrid, missedRow, column, missedCount.ToString(), new Thickness(0.5, 0.5, 0.5, 2), GroupReportGrid.GetBrushTitle);

                column++;
            }

            // The time and count columns get empty cells with the title brush so the footer
            // background runs unbroken. The last column gets a thicker right border.
            for (; column < bodyGrid.ColumnDefinitions.Count; column++)
            {
                AddStringToGrid(bodyGrid, correctRow, column, string.Empty, new Thickness(0.5, 0.5, column == bodyGrid.ColumnDefinitions.Count - 1 ? 2 : 0.5, 0.5), GroupReportGrid.GetBrushTitle);
                AddStringToGrid(bodyGrid, incorrectRow, column, string.Empty, new Thickness(0.5, 0.5, column == bodyGrid.ColumnDefinitions.Count - 1 ? 2 : 0.5, 0.5), GroupReportGrid.GetBrushTitle);
                AddStringToGrid(bodyGrid, missedRow, column, string.Empty, new Thickness(0.5, 0.5, column == bodyGrid.ColumnDefinitions.Count - 1 ? 2 : 0.5, 2), GroupReportGrid.GetBrushTitle);
            }
        }

        private void AddHeaderRow(Grid bodyGrid)
        {
            // The top-left cell is split to label both the name column and the question-number
            // row.
            CreateTitleSplitter(bodyGrid, 0, 0, "ФИО", "Номер вопроса", new Thickness(2, 2, 2, 2), GroupReportGrid.GetBrushTitle);

            int column = 1;
            foreach (var question in QuestionsList)
            {
                // Question headers are numbered by their column index, 1 to n, not by any property
                // of the question.
                AddStringToGrid(bodyGrid, 0, column, column.ToString(), new Thickness(0.5, 2, 0.5, 2), GroupReportGrid.GetBrushTitle);
                column++;
            }
            AddStringToGrid(bodyGrid, 0, column++, Language.Instance.Get("Report.Time", "Время, c."), new Thickness(0.5, 2, 0.5, 2), GroupReportGrid.GetBrushTitle);
            AddStringToGrid(bodyGrid, 0, column++, Language.Instance.Get("Report.CorrectCount", "Верно"), new Thickness(0.5, 2, 0.5, 2), GroupReportGrid.GetBrushTitle);
            AddStringToGrid(bodyGrid, 0, column++, Language.Instance.Get("Report.IncorrectCount", "Неверно"), new Thickness(0.5, 2, 0.5, 2), GroupReportGrid.GetBrushTitle);
            // The missed header closes the header row with a right border of 2.
            AddStringToGrid(bodyGrid, 0, column, Language.Instance.Get("Report.MissedCount", "Пропущено"), new Thickness(0.5, 2, 2, 2), GroupReportGrid.GetBrushTitle);
        }
    }
}
