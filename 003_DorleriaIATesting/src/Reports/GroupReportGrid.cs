/*
 * Builds a WPF Grid of test results for the date, group and student given to the constructor. It
 * has a header row of question numbers and one row per attempt index for each student, where each
 * answer's time is coloured right or wrong. Each row also gets time and count columns, and three
 * closing rows hold per-question totals across all rows. TestResultService supplies the data and
 * has to be set before ExecuteReport runs. Every cell goes through ReportBase's AddStringToGrid or
 * CreateTitleSplitter, so the same values are also recorded in LastReportTable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Dorleria.IA_Testing.Modal_Windows;
using Dorleria.IA_Testing.Resources.Report;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using Dorleria.NetExam.Infrastructure.EF.Shared.Services;
using Dorleria.Toolkit.Localization;
using Unity;

namespace Dorleria.IA_Testing.Reports
{
    /// <summary>
    ///     Заумный отчет
    /// </summary>
    public class GroupReportGrid : ReportBase
    {
        /// <summary>
        /// The date, group and student are kept only to be passed unchanged to the service query.
        /// </summary>
        private readonly DateTime m_dt;
        private readonly Group m_group;
        private readonly Student m_student;

        public GroupReportGrid(DateTime dtReport, Group group, Student student)
        {
            // BuildUp runs first so that TestResultService, marked [Dependency], is populated
            // before ExecuteReport queries it.
            this.BuildUp();
            m_dt = dtReport;
            m_student = student;
            m_group = group;

            // Replaces the base constructor's 14, which has already run; AddContentToGrid applies
            // this size to every cell.
            CurrentFontSize = 15.0;
        }

        [Dependency]
        public ITestResultService TestResultService { get; set; }

        /// <summary>
        /// Title brush colours the corner, the header cells, the totals labels and the totals
        /// cells; the answer brushes colour answered cells.
        /// </summary>
        public static SolidColorBrush GetBrushTitle => KnownReportResources.TitleBrush;

        public static SolidColorBrush GetBrushTrueAnswer => KnownReportResources.TrueAnswerBrush;

        public static SolidColorBrush GetBrushFalseAnswer => KnownReportResources.FalseAnswerBrush;

        public static SolidColorBrush GetBrushNewQuestion => KnownReportResources.NewQuestionBrush;

        public static SolidColorBrush GetBrushUpdateQuestion => KnownReportResources.UpdateQuestionBrush;

        public override Panel ExecuteReport()
        {
            try
            {
                return GenerateResultByNumber();
            }
            catch (Exception ex)
            {
                // Any failure in the query or the layout is shown in a message box over the main
                // window, and execution falls through to return null, as the base default does.
                MsgWindow.Show(Application.Current.MainWindow, ex.Message, "", EMsgWindowType.Informaton);
            }
            return null;
        }

        ///<summary>Отчет для резульатовв  тестирования</summary>
        private Panel GenerateResultByNumber()
        {
            var bodyGrid = new Grid();
            // получаем данные для отчета
            var allTestResults = TestResultService
                .SelectByDateAndGroupAndStudent(m_dt, m_group, m_student);
            // With no results the grid gets no row or column definitions, only one centered label,
            // and none of the layout or totals code runs.
            if (!allTestResults.Any())
            {
                var lblTestWasAbsent = new Label
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Content = LocalizableString.Create("GroupReport.CadetWasАbsent", "Курсант на тесте отсутствовал"),
                    FontSize = 20
                };
                bodyGrid.Children.Add(lblTestWasAbsent);
                return bodyGrid;
            }

            // Distinct question numbers plus 5; this counter is used only to size the columns
            // below.
            var uniqueQuestionsCount = allTestResults.Select(s => s.Question.OriginalNum).Distinct().Count() + 5;
            //===============================================
            // создаем строку с заголовком колонок
            //===============================================
            bodyGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(46) });
            // These three reserved rows keep RowDefinitions.Count at data rows plus 4, so Count-3
            // to Count-1 always land on the three rows after the last data row, which become the
            // totals. With 2 data rows Count is 6: data goes in rows 1 and 2, totals in 3, 4 and
            // 5.
            for (var i = 0; i < 3; i++)
            {
                bodyGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(36) });
            }

            uniqueQuestionsCount -= 1;
            bodyGrid.ColumnDefinitions.Add(new ColumnDefinition { MinWidth = 250, Width = new GridLength(1, GridUnitType.Auto) });
            // The counter is compared before it decrements, so the loop runs counter+3 times. With
            // 10 distinct question numbers the counter is 14, and 17 auto-width columns follow the
            // name column, covering the 10 question columns and 4 summary columns.
            while (uniqueQuestionsCount-- > -3)
            {
                bodyGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            }
            // Corner cell: a diagonal splitter with the name caption at lower left and the
            // question-number caption at upper right.
            CreateTitleSplitter(bodyGrid, 0, 0, "ФИО", "Номер вопроса",
                new Thickness(0.5), GetBrushTitle);

            //===============================================
            // создаем колонки с номерами вопросов
            //===============================================
            var columnIndex = 1;
            // Headers show OriginalNum plus one, so a stored 0 appears as question 1. Columns
            // follow ascending OriginalNum, the same order the student rows and totals use.
            foreach (var question in allTestResults.Select(q => q.Question)
                .Distinct().OrderBy(q => q.OriginalNum))
            {
                //создаем ячейки с заголовками
                AddStringToGrid(bodyGrid, 0, columnIndex,
                    (question.OriginalNum + 1).ToString(), new Thickness(0.5), GetBrushTitle);
                columnIndex += 1;
            }

            // создаем колонку со временем
            AddStringToGrid(bodyGrid, 0, columnIndex++,
                Language.Instance.Get("Report.Time", "Время, c."),
                new Thickness(0.5), GetBrushTitle);
            // создаем колонку с верно 
            AddStringToGrid(bodyGrid, 0, columnIndex++,
                Language.Instance.Get("Report.CorrectCount", "Верно"),
                new Thickness(0.5), GetBrushTitle);
            // создаем колонку с неверно
            AddStringToGrid(bodyGrid, 0, columnIndex++,
                Language.Instance.Get("Report.IncorrectCount", "Неверно"),
                new Thickness(0.5), GetBrushTitle);
            // создаем колонку с пропуск
            AddStringToGrid(bodyGrid, 0, columnIndex++,
                Language.Instance.Get("Report.MissedCount", "Пропущено"),
                new Thickness(0.5), GetBrushTitle);

            // Data rows start right below the header row.
            var currentRow = 1;
            // очередной вопрос, вопрос, ответ на него
            var rightCountDictionary = new Dictionary<int?, int>();
            // These dictionaries count right, missed and wrong answers per OriginalNum across all
            // students and attempt rows; they feed only the totals rows.
            var missedCountDictionary = new Dictionary<int?, int>();
            var falseCountDictionary = new Dictionary<int?, int>();
            // Students are ordered by name, and each group holds all of that student's results.
            foreach (var tr in allTestResults
                .GroupBy(x => x.Student).OrderBy(x => x.Key.Name).Distinct())
            {
                // Sorting before GroupBy matters: groups come out in order of first appearance, so
                // question groups follow OriginalNum and each group's attempts follow
                // AttemptNumber, letting Skip(answerIndex) pick the answerIndex-th attempt.
                var allAnswers = tr.OrderBy(tr_ => tr_.Question.OriginalNum).ThenBy(tr_ => tr_.AttemptNumber)
                    .GroupBy(tr_ => tr_.QuestionId).ToList();
                // One row per attempt of the question with the most attempts; a question with
                // fewer attempts shows "-" in the extra rows and counts as missed there.
                for (var answerIndex = 0; answerIndex < allAnswers.Max(a => a.Count()); answerIndex++)
                {
                    // очередная попытка
                    bodyGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(36) });
                    // The student's name is repeated in column 0 on every attempt row of that
                    // student.
                    AddStringToGrid(bodyGrid, currentRow, 0, tr.Key.Name,
                        new Thickness(0.5));
                    //ответ пользователя
                    columnIndex = 1;
                    // Row totals restart for each attempt row, so time and counts describe that
                    // attempt index only.
                    var durationAnswerTotal = 0;
                    var rights = 0;
                    var mistakes = 0;
                    var misses = 0;
                    foreach (var answers in allAnswers)
                    {
                        // Null when this question has fewer than answerIndex+1 attempts; its time
                        // then counts as 0.
                        var answer = answers.Skip(answerIndex).FirstOrDefault();
                        var durationAnswer = answer?.AnswerTime ?? 0;
                        durationAnswerTotal += durationAnswer;
                        // Only IsRightAnswer values 1 and 0 count as right or wrong; a missing
                        // attempt or any other value falls to the missed branch.
                        if (answer?.IsRightAnswer == 1)
                        {
                            AddStringToGrid(bodyGrid, currentRow, columnIndex,
                                durationAnswer + " c.",
                                new Thickness(0.5), GetBrushTrueAnswer);
                            // Insert-or-increment: the first right answer for a question number
                            // stores 1, and later ones add to it.
                            if (rightCountDictionary.Keys.Any(k => k == answer.Question.OriginalNum))
                            {
                                rightCountDictionary[answer.Question.OriginalNum]++;
                            }
                            else
                            {
                                rightCountDictionary[answer.Question.OriginalNum] = 1;
                            }
                            rights++;
                        }
                        else if (answer?.IsRightAnswer == 0)
                        {
                            AddStringToGrid(bodyGrid, currentRow, columnIndex,
                                durationAnswer + " c.",
                                new Thickness(0.5), GetBrushFalseAnswer);
                            if (falseCountDictionary.Keys.Any(k => k == answer.Question.OriginalNum))
                            {
                                falseCountDictionary[answer.Question.OriginalNum]++;
                            }
                            else
                            {
                                falseCountDictionary[answer.Question.OriginalNum] = 1;
                            }
                            mistakes++;
                        }
                        else
                        {
                            AddStringToGrid(bodyGrid, currentRow, columnIndex,
                                "-", new Thickness(0.5));
                            // The attempt may be null here, so the question number comes from the
                            // group's first entry instead.
                            if (missedCountDictionary.Keys.Any(k => k == answers.First().Question.OriginalNum))
                            {
                                missedCountDictionary[answers.First().Question.OriginalNum]++;
                            }
                            else
                            {
                                missedCountDictionary[answers.First().Question.OriginalNum] = 1;
                            }
                            misses++;
                        }
                        // After the last question, columnIndex points just past this student's
                        // question columns, where the time and the three count cells go.
                        columnIndex += 1;
                    }
                    // создаем колонку со временем
                    AddStringToGrid(bodyGrid, currentRow, columnIndex++, durationAnswerTotal.ToString(),
                        new Thickness(0, 0.5, 0.5, 0.5));
                    // создаем колонку с верно 
                    AddStringToGrid(bodyGrid, currentRow, columnIndex++, rights.ToString(),
                        new Thickness(0.5));
                    // создаем колонку с неверно
                    AddStringToGrid(bodyGrid, currentRow, columnIndex++, mistakes.ToString(),
                        new Thickness(0.5));
                    // создаем колонку с пропуск
                    AddStringToGrid(bodyGrid, currentRow, columnIndex++, misses.ToString(),
                        new Thickness(0.5));

                    // Each attempt row takes the next index; its row definition was added at the
                    // top of this loop, so the reserved totals rows keep shifting down.
                    currentRow++;
                }
            }

            //===============================================
            // создаем строки с итогами
            //===============================================
            AddStringToGrid(bodyGrid, bodyGrid.RowDefinitions.Count - 3, 0, Language.Instance.Get("Report.TotalCorrectCount", "Итого верно"),
                new Thickness(0.5), GetBrushTitle);
            AddStringToGrid(bodyGrid, bodyGrid.RowDefinitions.Count - 2, 0, Language.Instance.Get("Report.TotalInCorrectCount", "Итого неверно"),
                new Thickness(0.5), GetBrushTitle);
            AddStringToGrid(bodyGrid, bodyGrid.RowDefinitions.Count - 1, 0, Language.Instance.Get("Report.TotalMissedCount", "Итого пропущено"),
                new Thickness(0.5), GetBrushTitle);

            // Totals columns repeat the header's ascending distinct OriginalNum order, so each
            // count sits under its question; a question missing from a dictionary shows 0.
            columnIndex = 1;
            foreach (var item in allTestResults
                .OrderBy(o => o.Question.OriginalNum).Select(s => s.Question.OriginalNum).Distinct())
            {
                //создаем ячейки с итогами по вопросу
                AddStringToGrid(bodyGrid, bodyGrid.RowDefinitions.Count - 3, columnIndex,
                    rightCountDictionary.Keys.Any(k => k == item) ? rightCountDictionary[item].ToString() : 0.ToString(),
                    new Thickness(0.5), GetBrushTitle);
                AddStringToGrid(bodyGrid, bodyGrid.RowDefinitions.Count - 2, columnIndex,
                    falseCountDictionary.Keys.Any(k => k == item) ? falseCountDictionary[item].ToString() : 0.ToString(),
                    new Thickness(0.5), GetBrushTitle);
                AddStringToGrid(bodyGrid, bodyGrid.RowDefinitions.Count - 1, columnIndex,
                    missedCountDictionary.Keys.Any(k => k == item) ? missedCountDictionary[item].ToString() : 0.ToString(),
                    new Thickness(0.5), GetBrushTitle);
                columnIndex += 1;
            }

            // goals-- >= 0 runs for 3, 2, 1 and 0, so four empty title-coloured cells fill each
            // totals row under the time and the three count columns.
            var goals = 3;
            while (goals-- >= 0)
            {
                AddStringToGrid(bodyGrid, bodyGrid.RowDefinitions.Count - 3, columnIndex, string.Empty,
                    new Thickness(0.5), GetBrushTitle);
                AddStringToGrid(bodyGrid, bodyGrid.RowDefinitions.Count - 2, columnIndex, string.Empty,
                    new Thickness(0.5), GetBrushTitle);
                AddStringToGrid(bodyGrid, bodyGrid.RowDefinitions.Count - 1, columnIndex, string.Empty,
                    new Thickness(0.5), GetBrushTitle);
                columnIndex += 1;
            }
            return bodyGrid;
        }
    }
}
