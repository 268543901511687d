/*
 * Holds report cells as a grid of rows that grows on demand. ReportTable hands out rows by index
 * and creates missing ones, and each CellValues row pads itself with blank cells when written past
 * its end, so table[r][c] = cell works for any non-negative r and c. Reading a missing cell
 * returns null instead of throwing. Rows can have different lengths, and ColumnCount reports the
 * longest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Dorleria.IA_Testing.Reports
{
    public class CellValue
    {
        public Thickness Borders { get; set; }
        public SolidColorBrush ColorBrush { get; set; }
        public object Value { get; set; }

        /// <summary>
        /// Set only by the constructor; padding cells added by CellValues get false.
        /// </summary>
        private readonly bool m_hasSpliter;
        public bool HasSpliter => m_hasSpliter;

        public CellValue(bool hasSpliter)
        {
            Borders = new Thickness(0, 0, 0, 0);
            ColorBrush = Brushes.Transparent;
            Value = null;
            m_hasSpliter = hasSpliter;
        }
    }

    public class CellValues : List<CellValue>
    {
        /// <summary>
        /// Hides the List indexer, so this behaviour applies only through a CellValues reference.
        /// Example: with Count 2, setting [4] adds cells at 2, 3 and 4, then replaces the one at 4.
        /// </summary>
        public new CellValue this[int i] 
        {
            get
            {
                //контрлоируем границы 
                if (i >= Count || i < 0)
                {
                    return null;
                }

                return base[i];
            }
            set
            {
                if (i < 0)
                {
                    throw  new InvalidOperationException( "CellValue : Индекс не может быть меньше 0");
                }
                if (i >= Count)
                {
                    //добавлем служебные ячейки 
                    while (i >= Count)
                    {
                        Add(new CellValue(false));
                    }
                }
                base[i] = value;
            }
        }
    }
    /// <summary>
    /// Матрица для отчетов
    /// </summary>
    public class ReportTable
    {
        //первый массив - строки , внутри - столбцы 
        private readonly List<CellValues> m_values;
        
        public ReportTable()
        {
            m_values = new List<CellValues>{ new CellValues() };
        }

        /// <summary>
        /// Reading a row index past the end creates rows: with RowCount 1, table[3] adds rows 1 to
        /// 3 and RowCount becomes 4.
        /// </summary>
        public CellValues this[int i]
        {
            get
            {
                //контрлоируем границы
                if (i < 0)
                {
                    throw new InvalidOperationException("CellValues : Индекс не может быть меньше 0");
                }

                ValidateRow(i);
                return m_values[i];
            }
        }

        public int RowCount => m_values.Count;
        /// <summary>
        /// Max never sees an empty list, because the constructor adds one row and rows are only
        /// ever added.
        /// </summary>
        public int ColumnCount => m_values.Max(m => m.Count);
       

        /// <summary>
        /// Проверка и добавление строк
        /// </summary>
        /// <param name="row"></param>
        private void ValidateRow(int row)
        {
            if (row >= m_values.Count)
            {
                while (row >= m_values.Count)
                {
                    m_values.Add(new CellValues());
                }
            }
        }

    }
}
