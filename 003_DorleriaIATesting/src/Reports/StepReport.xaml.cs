/*
 * A collapsible summary panel that lists students with an answer value, coloured green or red when
 * colouring is turned on. Hide collapses the panel and raises OnHideReport. Every visibility
 * change toggles the close button of the StudentsWindow singleton, so that button is hidden while
 * this panel is visible.
 */
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Dorleria.IA_Testing.Reports
{
    /// <summary>
    /// Interaction logic for StepReport.xaml
    /// </summary>
    public partial class StepReport : UserControl
    {
        public StepReport()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Событие скрытия окна
        /// </summary>
        public event EventHandler OnHideReport;

        /// <summary>
        /// Нужно ли прекратить работу приложения после закрытия окна
        /// </summary>
        public bool StopTestingAfterClose { get; set; }

        /// <summary>
        /// Источник данных
        /// </summary>
        public List<Students> ItemsSource
        {
            // The as cast returns null when the list box holds a source that is not a
            // List<Students>.
            get => lbStudents.ItemsSource as List<Students>;
            set => lbStudents.ItemsSource = value;
        }

        /// <summary>
        /// Закрыть окно отображения сводки
        /// </summary>
        public void Hide()
        {
            Visibility = Visibility.Collapsed;
            // OnHideReport is raised only from Hide, not when Visibility is changed in some other
            // way.
            OnHideReport?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Отобразить окно сводки
        /// </summary>
        public void Show()
        {
            Visibility = Visibility.Visible;
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Hide();
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // e.NewValue is the new IsVisible value: visible panel means a collapsed close button,
            // and the reverse.
            StudentsWindow.Current.BtnClose.Visibility = (bool)e.NewValue ? Visibility.Collapsed : Visibility.Visible;
        }

        public class Students
        {
            public string Name { get; set; }

            public string Value { get; set; }

            public bool IsRightAnswer { get; set; }

            /// <summary>
            /// Black whenever ShowColor is false, whatever IsRightAnswer holds; otherwise green for
            /// a right answer and red for a wrong one.
            /// </summary>
            public Brush AnswerColor => ShowColor
                  ? IsRightAnswer
                      ? Brushes.Green
                      : Brushes.Red
                  : Brushes.Black;
            public bool ShowColor { get; set; }
        }
    }
}
