/*
 * Picks the item template for the student list. GroupsProcessor.FakeStudent items get
 * FakeStudentTemplate, and every other item, null included, gets RealStudentTemplate. Both
 * templates come from static properties set outside this class.
 */
using System.Windows;
using System.Windows.Controls;

namespace Dorleria.IA_Testing.Groups_processing
{
    internal class StudentListTemplateSelector : DataTemplateSelector
    {
        public static DataTemplate RealStudentTemplate { get; set; }
        public static DataTemplate FakeStudentTemplate { get; set; }


        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            return item is GroupsProcessor.FakeStudent
                       ? FakeStudentTemplate
                       : RealStudentTemplate;
        }
    }
}
