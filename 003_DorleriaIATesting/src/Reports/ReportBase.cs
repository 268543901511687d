/*
 * Base for report builders that lay out WPF Grid cells. For each cell written by AddStringToGrid
 * or CreateTitleSplitter, it also records a CellValue with the cell's text, borders and brush in
 * m_dataTable at the same row and column. Both helpers end in AddContentToGrid, which wraps the
 * content in a black-bordered ContentControl sized by CurrentFontSize and places it in the grid.
 * Subclasses override ExecuteReport to build and return the panel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Dorleria.IA_Testing.Reports
{
    /// <summary>
    /// Базовый класс для создания отчета
    /// </summary>
    public class ReportBase
    {
        /// <summary>
        /// Текущий размер шрифта
        /// </summary>
        public double CurrentFontSize { get; set; }

        /// <summary>
        /// Сгенерированная таблица
        /// </summary>
        protected ReportTable m_dataTable = new ReportTable();

        /// <summary>
        /// Последняя сгенерированная таблица
        /// </summary>
        public ReportTable LastReportTable
        {
            // Returns the same ReportTable instance the helpers write into; no member here
            // replaces or clears it, so it holds every cell recorded by this object.
            get { return m_dataTable; }
        }

        public ReportBase()
        {
            // Default size for every cell; a subclass constructor can set its own afterwards,
            // since this runs first.
            CurrentFontSize = 14;
        }

        /// <summary>
        /// Выполнение генерации отчета
        /// </summary>
        public virtual Panel ExecuteReport()
        {
            return null;
        }

        /// <summary>
        /// Добавление строки в грид
        /// </summary>
        /// <param name="bodyGrid">Грид отчета</param>
        /// <param name="row">строка добавляемого элемента</param>
        /// <param name="col">столбец добавляемого элемента</param>
        /// <param name="content">Добавляемые данные</param>
        /// <param name="borders">Границы ячейки</param>
        /// <param name="brush">Цвет заполнения ячейки</param>
        protected Label AddStringToGrid(
            Grid bodyGrid,
            int row,
            int col,
            string content,
            Thickness borders = new Thickness(),
            SolidColorBrush brush = null)
        {
            // Column 0 is left-aligned and every other column is centered, so name cells line up
            // on the left.
            var alignment = HorizontalAlignment.Center;
            if (col == 0)
            {
                alignment = HorizontalAlignment.Left;
            }
            var lblQ = new Label
            {
                Content = content,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = alignment
            };
            // The background is set only when a brush is given; otherwise the Label keeps its
            // default.
            if (brush != null)
            {
                lblQ.Background = brush;
            }

            // Records the same text, borders and brush, so LastReportTable mirrors the visible
            // cell; plain cells pass false here, while the splitter passes true.
            m_dataTable[row][col] = new CellValue(false)
            {
                Borders = borders,
                ColorBrush = brush,
                Value = content
            };

            // The label stretches to fill the bordered ContentControl, so its background covers
            // the whole cell.
            AddContentToGrid(bodyGrid, row, col, lblQ, borders);
            return lblQ;
        }

        /// <summary>
        /// Добавление содержимого в грид
        /// </summary>
        /// <param name="bodyGrid">Грид отчета</param>
        /// <param name="row">строка добавляемого элемента</param>
        /// <param name="col">столбец добавляемого элемента</param>
        /// <param name="content">Добавляемые данные</param>
        /// <param name="borders">Границы ячейки</param>
        protected ContentControl AddContentToGrid(
            Grid bodyGrid,
            int row,
            int col,
            object content,
            Thickness borders = new Thickness())
        {
            // The default Thickness gives zero borders; callers pass 0.5 per side, so adjacent
            // cells together draw the table lines.
            var bq = new Border { BorderBrush = Brushes.Black, BorderThickness = borders };
            bq.Child = new ContentControl();
            var contentControl = bq.Child as ContentControl;
            // The font size is read at call time, so changing CurrentFontSize affects only cells
            // added later.
            contentControl.FontSize = CurrentFontSize;
            contentControl.Content = content;
            contentControl.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            contentControl.VerticalContentAlignment = VerticalAlignment.Stretch;

            bodyGrid.Children.Add(bq);
            // Row and column are set on the Border, because the Border is the grid's child.
            Grid.SetRow(bq, row);
            Grid.SetColumn(bq, col);

            // Returns the inner ContentControl, not the Border around it.
            return contentControl;
        }

        /// <summary>
        /// Создает разделитель в заголовке
        /// </summary>
        /// <param name="bodyGrid">Грид отчета</param>
        /// <param name="row">строка добавляемого элемента</param>
        /// <param name="col">столбец добавляемого элемента</param>
        /// <param name="titleDown">Нижний заголовок</param>
        /// <param name="titleUp">Верхний заголовок</param>
        /// <param name="borders">Границы ячейки</param>
        /// <param name="brush">Цвет заполнения ячейки</param>
        protected ContentControl CreateTitleSplitter(
            Grid bodyGrid,
            int row,
            int col,
            string titleDown,
            string titleUp,
            Thickness borders = new Thickness(),
            SolidColorBrush brush = null)
        {
            var canvasTitle = new Canvas();
            if (brush != null)
            {
                canvasTitle.Background = brush;
            }

            var lblTitleDown = new Label { Content = titleDown };
            canvasTitle.Children.Add(lblTitleDown);
            // The lower caption sits 2 units above the canvas bottom at its left edge.
            Canvas.SetBottom(lblTitleDown, 2);

            var lblTilteUp = new Label
            {
                Content = titleUp,
                HorizontalAlignment = HorizontalAlignment.Right,
                HorizontalContentAlignment = HorizontalAlignment.Right,
            };
            canvasTitle.Children.Add(lblTilteUp);
            // The upper caption is pinned to the right edge at the top.
            Canvas.SetRight(lblTilteUp, 0);

            var line = new Line
            {
                X2 = 95,
                Fill = Brushes.Black,
                Stroke = Brushes.Black,
            };
            // Binding to the canvas's ActualHeight and ActualWidth makes the line run from the
            // top-left corner (X1 and Y1 default to 0) to the bottom-right at any cell size; the
            // X2 binding replaces the initial 95.
            line.SetBinding(Line.Y2Property, new Binding("ActualHeight") { Source = canvasTitle });
            line.SetBinding(Line.X2Property, new Binding("ActualWidth") { Source = canvasTitle });
            canvasTitle.Children.Add(line);

            // The recorded text joins both captions with " \ ", for example "A \ B" for captions A
            // and B.
            m_dataTable[row][col] = new CellValue(true) { Borders = borders, ColorBrush = brush, Value = titleDown + " \\ " + titleUp };

            // Returns the ContentControl that holds the canvas.
            return AddContentToGrid(bodyGrid, row, col, canvasTitle, borders);
        }
    }
}
