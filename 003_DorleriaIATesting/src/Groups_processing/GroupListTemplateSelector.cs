/*
 * Picks the item template for the group list. GroupsProcessor.FakeGroup items get
 * FakeGroupTemplate, and every other item, null included, gets RealGroupTemplate. Both templates
 * come from static properties set outside this class.
 */
using System.Windows;
using System.Windows.Controls;

namespace Dorleria.IA_Testing.Groups_processing
{
    internal class GroupListTemplateSelector : DataTemplateSelector
    {
        public static DataTemplate RealGroupTemplate { get; set; }
        public static DataTemplate FakeGroupTemplate { get; set; }


        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            return item is GroupsProcessor.FakeGroup
                       ? FakeGroupTemplate
                       : RealGroupTemplate;
        }
    }
}
