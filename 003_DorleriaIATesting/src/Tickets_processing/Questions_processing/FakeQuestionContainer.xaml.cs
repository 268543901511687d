/*
 * A placeholder control whose button builds a new non-archived question with a fresh Guid and
 * default prompt text, then hands it to the main window's question editor.
 */
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Dorleria.IA_Testing.Tickets_processing.Questions_processing
{
    /// <summary>
    /// Логика взаимодействия для FakeQuestionContainer.xaml
    /// </summary>
    public partial class FakeQuestionContainer : UserControl
    {
        public FakeQuestionContainer()
        {

            InitializeComponent();

        }

        private void fakeButton_Click(object sender, RoutedEventArgs e)
        {
            Question newQuestion = new Question()
            {
                Id = Guid.NewGuid(),
                Text = "Вопрос:",
                IsArchive = false
            };

            // The second argument is true here, while the existing-question container passes false
            // when opening a question for editing.
            MainWindow.Current.ShowQuestionEditor(newQuestion, true);

        }
    }
}
