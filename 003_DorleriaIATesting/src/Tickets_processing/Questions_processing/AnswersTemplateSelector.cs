/*
 * Returns FakeAnswerTemplate for FakeAnswer items and RealAnswerTemplate for every other item;
 * both are static fields assigned from outside this class.
 */
using System.Windows;
using System.Windows.Controls;

namespace Dorleria.IA_Testing.Tickets_processing.Questions_processing
{
    class AnswersTemplateSelector : DataTemplateSelector
    {
        public static DataTemplate RealAnswerTemplate;
        public static DataTemplate FakeAnswerTemplate;

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is FakeAnswer)
                return FakeAnswerTemplate;
            else
                return RealAnswerTemplate;
        }
    }
}
