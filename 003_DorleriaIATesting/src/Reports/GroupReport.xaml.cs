/*
 * Shows a window listing one group's test sessions, builds a per-question results grid for a
 * chosen session and student, and exports that grid or opens an error review. Setting SelectGroup
 * loads the group's results and groups them by test time into anonymous session items bound to
 * cbTests. Choosing a session fills cbStudents with the group's students behind a placeholder
 * entry for all attending students. Building a report stores a GroupReportGrid in m_currentReport
 * and puts its control into bResult. Any selection change clears bResult, and the export and
 * error-review buttons need both the report and a shown control. Export tries Excel through COM
 * first; if that throws, it writes an RTF file with MigraDoc and opens it instead.
 */
using Dorleria.IA_Testing.Lesson_processing.Controls;
using Dorleria.IA_Testing.Modal_Windows;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using Dorleria.NetExam.Infrastructure.EF.Shared.Services;
using Dorleria.Toolkit.Localization;
using Dorleria.Toolkit.WPF.Localization;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDoc.RtfRendering;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using Excel = Microsoft.Office.Interop.Excel;
using LocalizationService = Dorleria.Toolkit.WPF.Localization.LocalizationService;

namespace Dorleria.IA_Testing.Reports
{
    /// <summary>
    /// Логика взаимодействия для GroupReport.xaml
    /// </summary>
    [SuppressMessage("Style", "IDE1006:Naming Styles",
                     Justification = "Нельзя переименовать поля, так как это контракт",
                     Scope = "member", Target = "~F:" + nameof(GroupReport) + "." + nameof(cbTests))]
    [SuppressMessage("Style", "IDE1006:Naming Styles",
                     Justification = "Нельзя переименовать поля, так как это контракт",
                     Scope = "member", Target = "~F:" + nameof(GroupReport) + "." + nameof(cbStudents))]
    internal partial class GroupReport : Window
    {
        #region Поля

        /// <summary>
        /// Текущий отчет
        /// </summary>
        private ReportBase m_currentReport;

        /// <summary>
        /// Выбранная группа
        /// </summary>
        private Group m_group;

        /// <summary>
        /// Source of the test results, queried directly with LINQ Where by UpdataData and
        /// BtnViewErrors_Click.
        /// </summary>
        private readonly ITestResultService m_testResultService;
        /// <summary>
        /// Turns a ticket category into the display name shown for the group and written into both
        /// exports; an empty name leaves the category row out of the export headers.
        /// </summary>
        private readonly CategoryMapper m_categoryMapper;

        #endregion

        #region Конструктор

        /// <summary>
        /// Stores the services before InitializeComponent; no data is loaded until SelectGroup is
        /// set.
        /// </summary>
        public GroupReport(ITestResultService testResultService, CategoryMapper mapper)
		{
			m_testResultService = testResultService;
			m_categoryMapper = mapper;
			this.InitializeComponent();
        }
        #endregion

        #region Свойства

        /// <summary>
        /// Выбранная группа
        /// </summary>
        public Group SelectGroup
        {
            get => m_group;
            set
            {
                // Setting the group reloads the session list at once, so the value must be
                // non-null: the query in UpdataData reads its Id.
                m_group = value;
                UpdataData();
            }
        }

        /// <summary>
        /// Expression-bodied, so the localized text is looked up again on every read, with the
        /// given Russian text as fallback.
        /// </summary>
        public string OfficialTestsText =>
            (string)LocalizableString.Create("Common.OfficialTests", "Тесты по официальным билетам");

        #endregion

        #region Методы

        /// <summary>
        /// Rebuilds the session list for m_group and selects the last session, which in turn fills
        /// the student list.
        /// </summary>
        private void UpdataData()
        {
            // Each group is one test session: all results sharing the same TestDt timestamp,
            // across every student of the group.
            var testzZInfo = m_testResultService
                .Where(t => t.Student.Group.Id == m_group.Id).GroupBy(g => g.TestDt).ToList();
            // With no results the method returns early and cbTests keeps whatever source it had
            // before.
            if (!testzZInfo.Any()) return;

            // <дата; билет; кол-во вопросов; кол-во курсантов; название группы; комплект группы; группа>
            var testzInfo = testzZInfo.Select(t =>
            {
                // The first result stands for the session's ticket, time and group; the counts run
                // over the whole session, so 3 students answering the same 20 questions twice give
                // QuestionCount 20 and StudentTestCount 3.
                var q = t.First();
                var group = q.Student.Group;
                // The handlers below read these anonymous items back through dynamic, so the
                // property names TestDt, Ticket, QuestionCount, StudentTestCount, GroupCategory
                // and Group must keep these spellings.
                return new
                {
                    q.TestDt,
                    q.Ticket,
                    QuestionCount = t.Select(e => e.QuestionId).Distinct().Count(),
                    StudentTestCount = t.Select(e => e.StudentId).Distinct().Count(),
                    q.Student.Group.Name,
                    GroupCategory = m_categoryMapper.GetCategoryName(group.TicketCategory),
                    Group = group
                };
            });

            // testzInfo is a deferred projection over the already materialized list of groups.
            cbTests.ItemsSource = testzInfo;
            // Selecting the last session raises cbTests_SelectionChanged; "last" follows the order
            // in which GroupBy first met each timestamp.
            if (testzZInfo.Any())
                cbTests.SelectedIndex = testzZInfo.Count() - 1;
        }

        #endregion

        #region Обработчики событий

        /// <summary>
        /// Builds the grid for the chosen session; student index 0 is the placeholder, passed as
        /// null so the report covers every attending student.
        /// </summary>
        private void BtnExecuteReport_Click(object sender, RoutedEventArgs e)
        {
            if (cbTests.SelectedItem == null) return;

            m_currentReport = null;

            // The selected item is the anonymous session object from UpdataData, read through
            // dynamic.
            dynamic testsIfno = cbTests.SelectedItem;
            DateTime dateNow = testsIfno.TestDt;
            m_currentReport = new GroupReportGrid(dateNow, m_group, cbStudents.SelectedIndex > 0 ? cbStudents.SelectedItem as Student : null);

            if (m_currentReport != null)
            {
                // The report's control replaces whatever bResult showed; the export and error
                // buttons later test bResult.Child to know a report is on screen.
                bResult.Child = m_currentReport.ExecuteReport();
            }
        }

        /// <summary>
        /// Rebuilds the student list from the selected session's group and clears the shown report,
        /// which belonged to the previous session.
        /// </summary>
        private void cbTests_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbTests.SelectedItem != null)
            {
                dynamic testInfo = cbTests.SelectedItem;
                var studentList = new List<Student>(((Group)testInfo.Group).Students);
                // A new unsaved Student carrying only a name is the placeholder at index 0;
                // BtnExecuteReport_Click and BtnViewErrors_Click treat index 0 as no student
                // filter.
                studentList.Insert(0, new Student() { Name = (string)LocalizableString.Create("GroupReport.ForAllCadets", "По всем присутствующим курсантам") });
                cbStudents.ItemsSource = studentList;
                // When nothing is selected after the new source is set, the placeholder is picked
                // so the default is all students.
                if (cbStudents.SelectedIndex == -1)
                    cbStudents.SelectedIndex = 0;
            }
            bResult.Child = null;
        }

        private void cbStudents_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A different student makes the shown grid stale, so it is removed and has to be
            // rebuilt before export.
            bResult.Child = null;
        }

        private void BtnReport_Click(object sender, RoutedEventArgs e)
        {
            // Export needs a built report whose control is still shown; the selection handlers
            // clear bResult, which blocks export of a stale report.
            if (m_currentReport == null || m_currentReport.LastReportTable == null || bResult.Child == null)
            {
                MsgWindow.Show(this, "Для экспорта необходимо сформировать отчёт.", "", EMsgWindowType.Informaton);
                return;
            }

            // A table with no columns has nothing to write, so neither exporter is called.
            if (m_currentReport.LastReportTable.ColumnCount == 0)
            {
                MsgWindow.Show(this, "Нет данных для экспорта.", "", EMsgWindowType.Informaton);
                return;
            }

            try
            {
                // ExportToExcel rethrows any failure after closing its own Excel instance, which
                // sends control to the RTF fallback.
                ExportToExcel(m_currentReport.LastReportTable);
            }
            catch (Exception ex)
            {
                NLoggerWrapper.Exception(ex);
                try
                {
                    // The RTF fallback runs only after the Excel failure has been logged.
                    ExportToWordpad(m_currentReport.LastReportTable);
                }
                catch (Exception e2)
                {
                    NLoggerWrapper.Exception(e2);
                    // Reached when both exporters fail; each failure is logged separately.
                    MsgWindow.Show(this, "Ошибка запуска приложения. Проверьте наличие WordPad на Вашем компьютере.", "", EMsgWindowType.Informaton);
                }

            }

        }

        /// <summary>
        /// Writes the session header and the results grid into a new workbook and makes Excel
        /// visible only once everything is written. ReportTable row 0 holds the column headings and
        /// column 0 the names; table cell [k][j] lands on sheet row rowBound + 2 + k and sheet
        /// column j + 2, so results start in column C under a two-row heading.
        /// </summary>
        public void ExportToExcel(ReportTable reportTable)
        {
            // Выбранный тест
            dynamic testInfo = cbTests.SelectedItem;

            // Таблица с результатами экзаменов
            ReportTable resultTable = reportTable;

            //Запускаем приложение Microsoft Excel
            Excel.Application excelApp = new Excel.Application();
            try
            {
                // Создаём рабочую книгу
                excelApp.Workbooks.Add();
                // COM collections are 1-based, so index 1 is the workbook just added to this new
                // instance.
                Excel.Workbook workbook = excelApp.Workbooks[1];
                // Создаём рабочий лист
                // Excel's cell ranges are indexed properties, reached late-bound.
                dynamic worksheet = workbook.Sheets[1];

                // Подготовка ячеек для вывода данных
                for (int i = 1; i <= 6; i++)
                {
                    // Rows 1 to 6 get a bold label area in A:H and a right-aligned value area in
                    // I:Q, enough for the largest header of six rows.
                    worksheet.Range["A" + i, "H" + i].Merge();
                    worksheet.Range["A" + i, "H" + i].Font.Bold = true;
                    worksheet.Range["I" + i, "Q" + i].Merge();
                    worksheet.Range["I" + i, "Q" + i].HorizontalAlignment = Excel.XlHAlign.xlHAlignRight;
                }

                // Вывод информации о тесте
                int row = 1;
                worksheet.Range["A" + row, "H" + row].Value2 = LocalizationService.Instance.GetValueOrDefault("GroupReport.TestName", "Название теста:");
                // Values are written from column I, the first cell of the merged I:Q block.
                worksheet.Range["I" + row, "O" + row].Value2 = testInfo.Ticket.Name.ToString();
                row++;
                // The category row appears only when the ticket's category has a name, so the
                // header takes six or five rows and row ends at 7 or 6.
                string categoryName = m_categoryMapper.GetCategoryName(testInfo.Ticket.TicketCategory);
                if (!string.IsNullOrEmpty(categoryName))
                {
                    worksheet.Range["A" + row, "H" + row].Value2 = LocalizationService.Instance.GetValueOrDefault("GroupReport.Category", "Комплект:");
                    worksheet.Range["I" + row, "O" + row].Value2 = categoryName;
                    row++;
                }
                // The group's own category, if any, is appended in parentheses after the group
                // name.
                string strGroupCat = string.IsNullOrEmpty(testInfo.GroupCategory) ? String.Empty : (" (" + testInfo.GroupCategory + ")");
                worksheet.Range["A" + row, "H" + row].Value2 = LocalizationService.Instance.GetValueOrDefault("GroupReport.Group", "Группа:");
                worksheet.Range["I" + row, "O" + row].Value2 = testInfo.Group.Name.ToString() + strGroupCat;
                row++;
                worksheet.Range["A" + row, "H" + row].Value2 = LocalizationService.Instance.GetValueOrDefault("GroupReport.Date", "Дата:");
                worksheet.Range["I" + row, "O" + row].Value2 = ((DateTime)testInfo.TestDt).ToString("HH:mm dd.MM.yyyy");
                row++;
                worksheet.Range["A" + row, "H" + row].Value2 = LocalizationService.Instance.GetValueOrDefault("GroupReport.StudentsCount", "Количество присутствующих курсантов:");
                worksheet.Range["I" + row, "O" + row].Value2 = testInfo.StudentTestCount.ToString();
                row++;
                worksheet.Range["A" + row, "H" + row].Value2 = LocalizationService.Instance.GetValueOrDefault("GroupReport.QuestionsCount", "Количество вопросов:");
                worksheet.Range["I" + row, "O" + row].Value2 = testInfo.QuestionCount.ToString();
                row++;


                // Записали информацию о тесте
                int rowBound = row;
                // Создаем диагональную черту для первой ячейки таблицы
                worksheet.Range["A" + (rowBound + 1), "A" + (rowBound + 1)].Borders[Excel.XlBordersIndex.xlDiagonalDown].Weight = 1;
                // rowBound is the first unused row and stays blank as a gap; the corner block
                // covers A:B on rowBound + 1 and rowBound + 2, with diagonals in the upper A cell
                // and the lower B cell.
                worksheet.Range["B" + (rowBound + 2), "B" + (rowBound + 2)].Borders[Excel.XlBordersIndex.xlDiagonalDown].Weight = 1;

                // Записываем первую строчку таблицы
                string[] sd = resultTable[0][0].Value.ToString().Split('\\');
                // The corner text is split at backslashes: the first part goes into the lower-left
                // cell and the last into the upper-right, so 'X\Y' puts X below the diagonal and Y
                // above it.
                worksheet.Range["A" + (rowBound + 2), "A" + (rowBound + 2)].Value = sd.First() + "          ";
                worksheet.Range["A" + (rowBound + 2), "A" + (rowBound + 2)].Font.Bold = true;
                worksheet.Range["B" + (rowBound + 1), "B" + (rowBound + 1)].Value = sd.Last() + "                    ";
                worksheet.Range["B" + (rowBound + 1), "B" + (rowBound + 1)].Font.Bold = true;
                // One thin frame is drawn round the whole two-by-two corner block.
                worksheet.Range["A" + (rowBound + 1), "B" + (rowBound + 2)].BorderAround(Excel.XlLineStyle.xlContinuous, Excel.XlBorderWeight.xlThin,
                    Excel.XlColorIndex.xlColorIndexAutomatic, 1);

                // Записываем первый столбец с фамилиями
                for (int i = 3; i <= resultTable.RowCount + 1; i++)
                {
                    // The loop i = 3..RowCount + 1 covers table rows 1..RowCount - 1 (i - 2),
                    // skipping heading row 0; each name fills a merged A:B cell on sheet row
                    // rowBound + i.
                    var ex = worksheet.Range["A" + (i + rowBound), "B" + (i + rowBound)];
                    ex.Merge();
                    ex.Value2 = resultTable[i - 2][0].Value.ToString();
                    ex.BorderAround(Excel.XlLineStyle.xlContinuous, Excel.XlBorderWeight.xlThin, Excel.XlColorIndex.xlColorIndexAutomatic, 1);
                    ex.Font.Bold = true;
                    ex.EntireColumn.AutoFit(); //Автоподбор ширины
                    ex.HorizontalAlignment = Excel.XlHAlign.xlHAlignLeft;
                }

                // Устанавливаем ширину ячейки фамилий равную ячейкам с ответами
                worksheet.Range["A" + (rowBound + 1), "A" + (rowBound + 1)].EntireColumn.ColumnWidth =
                    worksheet.Range["B" + (rowBound + 2), "B" + (rowBound + 2)].EntireColumn.ColumnWidth;
                

                // Записываем заголовки столбцов (вопросы с номерами)
                for (int i = 3; i <= resultTable.ColumnCount + 1; i++)
                {
                    // The loop i = 3..ColumnCount + 1 writes table column i - 2 into sheet column
                    // i, merged over both heading rows; table column 1 goes to column C.
                    dynamic Rng = worksheet.Range[worksheet.Cells[1 + rowBound, i],
                            worksheet.Cells[2 + rowBound, i]];
                    Rng.Merge();
                    Rng.Value2 = resultTable[0][i - 2].Value.ToString();
                    Rng.BorderAround(Excel.XlLineStyle.xlContinuous, Excel.XlBorderWeight.xlThin, Excel.XlColorIndex.xlColorIndexAutomatic, 1);
                    Rng.Font.Bold = true;
                    Rng.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                    Rng.EntireColumn.AutoFit();
                    if (resultTable[0][i - 2].ColorBrush != null)
                    {
                        // Heading colours are matched by text against the new-question and
                        // updated-question brush colours and converted to an OLE colour for Excel;
                        // any other colour leaves the cell unfilled.
                        if (resultTable[0][i - 2].ColorBrush.ToString() == GroupReportGrid.GetBrushNewQuestion.Color.ToString())
                            Rng.Interior.Color = ColorTranslator.ToOle((System.Drawing.Color)new ColorConverter().ConvertFrom(GroupReportGrid.GetBrushNewQuestion.Color.ToString()));
                        else if (resultTable[0][i - 2].ColorBrush.ToString() == GroupReportGrid.GetBrushUpdateQuestion.Color.ToString())
                            Rng.Interior.Color = ColorTranslator.ToOle((System.Drawing.Color)new ColorConverter().ConvertFrom(GroupReportGrid.GetBrushUpdateQuestion.Color.ToString()));

                    }
                }
            

                // Answer cells skip row 0 and column 0, already written as headings and names;
                // null cells stay blank and without a border.
                for (int k = 1; k < resultTable.RowCount; k++)
                {
                    for (int j = 1; j < resultTable.ColumnCount; j++)
                    {
                        var cell = resultTable[k][j];
                        if (cell != null)
                        {

                            var Rng = worksheet.Cells[k + 2 + rowBound, j + 2];
                            Rng.Value2 = cell.Value.ToString();
                            Rng.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                            Rng.BorderAround(Excel.XlLineStyle.xlContinuous, Excel.XlBorderWeight.xlThin, Excel.XlColorIndex.xlColorIndexAutomatic, 1);
                            if (cell.ColorBrush != null)
                            {
                                // The false-answer and true-answer brushes map to Excel's red and
                                // green; any other brush leaves no fill.
                                if (cell.ColorBrush.ToString() == GroupReportGrid.GetBrushFalseAnswer.ToString())
                                    Rng.Interior.Color = Excel.XlRgbColor.rgbRed;
                                else if (cell.ColorBrush.ToString() == GroupReportGrid.GetBrushTrueAnswer.ToString())
                                    Rng.Interior.Color = Excel.XlRgbColor.rgbGreen;
                            }
                            Rng.EntireColumn.AutoFit();
                        }
                    }
                }

                // Excel becomes visible only after the whole sheet is filled.
                excelApp.Visible = true;
            }
            catch
            {
                // A failed export must not leave a hidden Excel behind: the unsaved workbook is
                // dropped without a prompt and Excel quits (both reached late-bound).
                dynamic app = excelApp;
                app.DisplayAlerts = false;
                app.Quit();
                Marshal.ReleaseComObject(excelApp);
                // The rethrow hands the failure to BtnReport_Click, which logs it and falls back
                // to the RTF export.
                throw;
            }

            // The success message is owned by the application's main window, not by this dialog.
            MsgWindow.Show(Application.Current.MainWindow, "Экспорт в MS Excel успешно завершен.", "", EMsgWindowType.Informaton);
        }

        /// <summary>
        /// Builds a MigraDoc document with a session info table and the results split into tables
        /// of at most 21 columns, renders it as RTF into the temp folder and opens the file.
        /// </summary>
        public void ExportToWordpad(ReportTable reportTable)
        {
            try
            {
                // Выбранный тест
                dynamic testInfo = cbTests.SelectedItem;
                // Вывод результатов дабыточных ответов в файл
                ReportTable resultTable = reportTable;

                // Создаем document
                Document document = new Document();
                // Отношение ширины страницы к её высоте в документе
                document.DefaultPageSetup.PageFormat = PageFormat.A4;
                // Outputs the orientation of the text on the page for the current section. Default is Portrait.
                document.DefaultPageSetup.Orientation = MigraDocCore.DocumentObjectModel.Orientation.Portrait;
                // Positions of the text frame.
                document.DefaultPageSetup.TopMargin = 55;
                // MigraDoc reads these plain numbers as points.
                document.DefaultPageSetup.BottomMargin = 55;
                document.DefaultPageSetup.LeftMargin = 55;
                document.DefaultPageSetup.RightMargin = 55;

                // Создаем секцию
                Section mySection = document.AddSection();
                // Clone the DefaultPageSetup and assign it to the PageSetup property of the Section
                mySection.PageSetup = document.DefaultPageSetup.Clone();

                // Подготавливаем инфу для таблицы
                string categoryName = m_categoryMapper.GetCategoryName(testInfo.Ticket.TicketCategory);
                // The info table has one row per header field; the category row is optional,
                // giving 6 or 5 rows, as in the Excel header.
                int rowCount = !string.IsNullOrEmpty(categoryName) ? 6 : 5;

                // Создаем таблицу информации о результатах тестирования
                Table TestInfoTable = mySection.AddTable();
                InitTable(TestInfoTable, rowCount, 2);

                // Вывод информации о тесте
                int row = 0;
                TestInfoTable[row, 0].AddParagraph(LocalizationService.Instance.GetValueOrDefault("GroupReport.TestName", "Название теста:"));
                // The row++ in each value cell moves to the next row after a label/value pair.
                TestInfoTable[row++, 1].AddParagraph(testInfo.Ticket.Name.ToString());
                if (!string.IsNullOrEmpty(categoryName))
                {
                    TestInfoTable[row, 0].AddParagraph(LocalizationService.Instance.GetValueOrDefault("GroupReport.Category", "Комплект:"));
                    TestInfoTable[row++, 1].AddParagraph(categoryName);
                }
                TestInfoTable[row, 0].AddParagraph(LocalizationService.Instance.GetValueOrDefault("GroupReport.Group", "Группа:"));
                string groupCat = string.IsNullOrEmpty(testInfo.GroupCategory) ? String.Empty : (" (" + testInfo.GroupCategory + ")");
                TestInfoTable[row++, 1].AddParagraph(testInfo.Group.Name.ToString() + groupCat);
                TestInfoTable[row, 0].AddParagraph(LocalizationService.Instance.GetValueOrDefault("GroupReport.Date", "Дата:"));
                TestInfoTable[row++, 1].AddParagraph(((DateTime)testInfo.TestDt).ToString("HH:mm dd.MM.yyyy"));
                TestInfoTable[row, 0].AddParagraph(LocalizationService.Instance.GetValueOrDefault("GroupReport.StudentsCount", "Количество присутствующих курсантов:"));
                TestInfoTable[row++, 1].AddParagraph(testInfo.StudentTestCount.ToString());
                TestInfoTable[row, 0].AddParagraph(LocalizationService.Instance.GetValueOrDefault("GroupReport.QuestionsCount", "Количество вопросов:"));
                // The last pair does not advance row, so exactly rowCount rows are filled.
                TestInfoTable[row, 1].AddParagraph(testInfo.QuestionCount.ToString());

                // Создаем таблицу с результатами теста
                int columnPos = 3;

                // If we have more results than can fit in one table, we split them up into tables of 21 columns each
                for (int k = 1; k < resultTable.ColumnCount;)
                {
                    // k is the next result column to print; each pass prints column 0 plus up to
                    // 20 result columns behind an empty spacing paragraph. With ColumnCount 45 the
                    // chunks hold columns 1-20, 21-40 and 41-44, the last one being five columns
                    // wide.
                    mySection.AddParagraph();
                    Table exTable = mySection.AddTable();

                    // Calculate how many columns we have now
                    int columnCount = Math.Min(resultTable.ColumnCount - k + 1, 21);
                    // Create a parallel list of column widths, where the first column is 20 and all others are an equal fraction of 80
                    List<double> colWidths = new List<double>(new double[resultTable.ColumnCount]);

                    // Width of name column
                    colWidths[0] = 20;
                    // colWidths has ColumnCount entries, but InitTable reads only the first
                    // columnCount; 21 columns give 20% to names and 80 / 20 = 4% to each result.
                    for (int j = 1; j < columnCount; j++)
                    {
                        colWidths[j] = (100 - colWidths[0]) / (columnCount - 1);
                    }

                    int tableRowCount = resultTable.RowCount;
                    if (columnCount <= 5)
                    {
                        // Tables of five columns or fewer are built with three rows fewer than the
                        // result table: such a last table holds only the time and count columns,
                        // whose three total rows are blank.
                        tableRowCount -= 3;
                    }

                    // Columns and rows are created before any cell is addressed by index below.
                    InitTable(exTable, tableRowCount, columnCount, colWidths);

                    // Вывод первого столбца с ФИО
                    for (int i = 3; i <= tableRowCount + 2; i++)
                    {
                        // Column 0 takes table rows 0..tableRowCount - 1, so its first cell
                        // carries the corner text of row 0 and the rest carry names.
                        exTable[i - 3, 0].AddParagraph(resultTable[i - 3][0].Value.ToString());
                    }

                    // Вывод заголовков
                    for (int i = 3; i <= columnCount + 1; i++)
                    {
                        // columnPos runs on across chunks, so resultTable[0][columnPos - 2] is the
                        // heading of the same result column that k prints below it.
                        exTable[0, i - 2].AddParagraph(resultTable[0][columnPos - 2].Value.ToString());
                        columnPos++;
                    }
                    // Выводим ответы
                    for (int i = 3; i <= columnCount + 1; i++)
                    {
                        for (int j = 3; j <= tableRowCount + 1; j++)
                        {
                            // Rows 1..tableRowCount - 1 of the chunk take the same rows of result
                            // column k; a null cell becomes an empty string through
                            // Convert.ToString.
                            exTable[j - 2, i - 2].AddParagraph(Convert.ToString(resultTable[j - 2][k]?.Value));
                        }
                        // k advances once per printed column, which both ends the outer loop and
                        // sets where the next chunk starts.
                        k++;
                    }
                }


                // The name joins the report word, group, optional category, ticket and session
                // time, separated by double underscores.
                string fileName = LocalizationService.Instance.GetValueOrDefault("StudentContainer.Report", "Отчёт") + "_"
                    + testInfo.Group.Name + "__" + (string.IsNullOrEmpty(categoryName) ? "" : categoryName + "__")
                    + testInfo.Ticket.Name + "__" + ((DateTime)testInfo.TestDt).ToString("HH:mm dd.MM.yyyy");
                fileName = fileName.Trim();
                // Spaces and characters Windows forbids in file names become underscores, so the
                // time part HH:mm dd.MM.yyyy turns into HH_mm_dd.MM.yyyy.
                fileName = fileName.Replace(' ', '_').Replace('\\', '_').Replace('/', '_').Replace(':', '_')
                    .Replace('*', '_').Replace('?', '_').Replace('"', '_').Replace('<', '_').Replace('>', '_').Replace('|', '_');
                string path = "";
                // The counter takes the first free name in the temp folder starting at "(1).rtf",
                // so an earlier export of the same session is not overwritten.
                int ip = 1;
                do
                {
                    path = Path.GetTempPath() + fileName + "(" + ip++ + ").rtf";
                }
                while (File.Exists(path));

                var outputStream = new FileStream(path, FileMode.OpenOrCreate);
                // The document is rendered as RTF directly into the new file.
                new RtfDocumentRenderer().Render(document, outputStream, "");

                // Запуск файла на выполнение
                Process proc = new Process
                {
                    StartInfo =
                    {
                        FileName = path,
                        UseShellExecute = true
                    }
                };
                // With shell execute the file opens in whichever program Windows associates with
                // .rtf.
                proc.Start();

                MsgWindow.Show(Application.Current.MainWindow, "Экспорт успешно завершен.", "", EMsgWindowType.Informaton);
            }

            catch
            {
                // Failures propagate to BtnReport_Click, which logs them and informs the user.
                throw;
            }
        }

        /// <summary>
        /// Applies a small Arial format, adds the requested columns and rows, and sizes columns to
        /// the section's printable width: equal shares by default, or percentages of that width
        /// where percentColumnWidth has an entry. The width comes from t.Section.PageSetup, which
        /// relies on the section carrying the copied default page setup.
        /// </summary>
        private static void InitTable(Table t, int rows, int columns, List<double> percentColumnWidth = null)
        {
            t.Format.Alignment = ParagraphAlignment.Left;
            t.Format.LeftIndent = 1;
            t.Format.RightIndent = 1;
            t.Format.Font.Size = 6;
            t.Format.Font.Name = "Arial";

            // Printable width: page width minus the left and right margins.
            double w = (float)t.Section.PageSetup.PageWidth - (float)t.Section.PageSetup.LeftMargin - (float)t.Section.PageSetup.RightMargin;

            // The default splits the printable width evenly, so 2 columns get half each.
            t.Columns.Width = w / columns;
            t.Borders.Width = 1;

            for (int i = columns; i > 0; i--)
                t.AddColumn();

            for (int i = rows; i > 0; i--)
                t.AddRow();

            for (int i = 0; i < columns; ++i)
            {
                // Columns beyond the list keep the even default; a null list leaves every column
                // even.
                if (percentColumnWidth != null && i < percentColumnWidth.Count)
                    t.Columns[i].Width = w * percentColumnWidth[i] / 100;
            }
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Closes the window; a report shown in it is not kept.
            Close();
        }

        /// <summary>
        /// Collects, for each question of the selected session, one entry per student and attempt,
        /// then opens ViewErrors with them; as with the report, student index 0 means all students.
        /// </summary>
        private void BtnViewErrors_Click(object sender, RoutedEventArgs e)
        {
            if (m_currentReport == null || m_currentReport.LastReportTable == null || bResult.Child == null)
            {
                MsgWindow.Show(this, "Для работы над ошибками необходимо сформировать отчёт.", "", EMsgWindowType.Informaton);
                return;
            }

            dynamic testInfo = (dynamic)cbTests.SelectedItem;
            Ticket ticket = (Ticket)testInfo.Ticket;
            DateTime dt = testInfo.TestDt;
            // Results are fetched again for the exact session time and group, independently of the
            // report grid.
            var tresults = m_testResultService.Where(t => t.TestDt == dt && t.Student.Group.Id == m_group.Id).ToList();
            var Answers = new Dictionary<Guid, List<PersonAnswer>>();
            // Attempts are numbered from 0, so a student's attempt count is the highest
            // AttemptNumber + 1; attempts 0 and 1 give 2 entries per question.
            var testsInfo = tresults.GroupBy(r => r.StudentId).ToDictionary(g => g.Key, g => g.Max(x => x.AttemptNumber) + 1);

            // Questions come in OriginalNum order, once per result, so a question met again gets
            // its list rebuilt from the start and each key ends with one full list.
            foreach (var quest in tresults.Select(s => s.Question).OrderBy(o => o.OriginalNum))
            {
                Answers[quest.Id] = new List<PersonAnswer>();
                foreach (var student in tresults.Select(s => s.Student).Distinct())
                {
                    // With a real student selected, all other students are skipped.
                    if (cbStudents.SelectedIndex > 0 && student.Id != ((Student)cbStudents.SelectedItem).Id)
                        continue;

                    // Every attempt is listed even when the student has no result for this
                    // question in it.
                    for (int attempt = 0; attempt < testsInfo[student.Id]; attempt++)
                    {
                        // IsCorrect stays null when no matching result exists.
                        PersonAnswer person = new PersonAnswer { Name = student.Name, IsCorrect = null };
                        var result = tresults.FirstOrDefault(s => s.StudentId == student.Id && s.QuestionId == quest.Id && s.AttemptNumber == attempt);
                        if (result != null)
                        {
                            // IsRightAnswer 1 means correct and 0 wrong; any other value leaves
                            // IsCorrect null.
                            switch (result.IsRightAnswer)
                            {
                                case 0: person.IsCorrect = false; break;
                                case 1: person.IsCorrect = true; break;
                                default: person.IsCorrect = null; break;
                            }
                        }

                        Answers[quest.Id].Add(person);
                    }
                }
            }

            // ViewErrors gets the ticket, the per-question answer lists keyed by question Id, and
            // the session time.
            ViewErrors.Show(this, ticket, Answers, dt);
        }
        #endregion
    }
}
