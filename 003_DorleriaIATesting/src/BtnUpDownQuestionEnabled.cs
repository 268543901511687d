/*
 * Decides whether a question's move-up or move-down button is enabled, from the question's
 * position in the list bound to the main window's question list.
 */
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using System;
using System.Globalization;
using System.Windows.Data;
using Dorleria.NetExam.Infrastructure.Collections;

namespace Dorleria.IA_Testing
{
    [ValueConversion(typeof(object), typeof(bool))]
    public class BtnUpDownQuestionEnabled : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The converter parameter must parse as an integer: 0 means the up button, any other
            // value the down button.
            int buttonType = int.Parse(parameter.ToString());
            // A value that is not a Question, or no bound list yet, disables the button; otherwise
            // with 5 items index 0 disables up and index 4 disables down.
            if (!(value is Question question) || 
                MainWindow.Current.questionsList.ItemsSource == null)
                return false;
            else if(buttonType == 0)
                return (MainWindow.Current.questionsList.ItemsSource as QuestionsList).IndexOf(question) > 0;
            else
                return ((MainWindow.Current.questionsList.ItemsSource as QuestionsList).IndexOf(question) <
                    (MainWindow.Current.questionsList.ItemsSource as QuestionsList).Count - 1);
        }

        /// <summary>
        /// One-way only; nothing flows back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
