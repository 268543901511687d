/*
 * Dialog for choosing a date range with two date pickers. The pickers limit each other: picking a
 * start date hides earlier days in the end picker, and picking an end date hides later days in the
 * start picker. On load, both pickers are first capped at the current date. The OK and Cancel
 * buttons set DialogResult to true or false and close the window.
 */
using Dorleria.IA_Testing.Modal_Windows;
using Dorleria.Toolkit.Localization;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Dorleria.IA_Testing
{
    /// <summary>
    /// Логика взаимодействия для CalendarForm.xaml
    /// </summary>
    public partial class CalendarForm : Window
    {
        /// <summary>
        /// true, если был нажад ok в форме
        /// </summary>
        public bool Ok { get; set; }

        public DateTime? StartDate
        {
            get
            {
                return StartDatePicker.SelectedDate;
            }
            set
            {
                StartDatePicker.SelectedDate = value;
            }
        }

        public DateTime? EndDate
        {
            get
            {
                return EndDatePicker.SelectedDate;
            }
            set
            {
                EndDatePicker.SelectedDate = value;
            }
        }

        public CalendarForm()
        {
            InitializeComponent();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// The start date is selected and displayed in the calendar; when it is null, the calendar
        /// displays today but selects nothing.
        /// </summary>
        private void Calendar_Loaded(object sender, RoutedEventArgs e)
        {

            ((Calendar)sender).SelectedDate = StartDate;
            ((Calendar)sender).DisplayDate = StartDate.GetValueOrDefault(DateTime.Now);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            StartDatePicker.DisplayDateEnd = DateTime.Now;
            EndDatePicker.DisplayDateEnd = DateTime.Now;
        }

        private void StartDatePicker_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null start removes the lower limit of the end picker.
            EndDatePicker.DisplayDateStart = StartDate;
        }

        private void EndDatePicker_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // This replaces the cap at the current date set in Window_Loaded; clearing the end
            // date to null leaves the start picker with no upper limit at all.
            StartDatePicker.DisplayDateEnd = EndDate;
        }



    }
}
