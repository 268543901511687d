// Stand-in for the maker's Dorleria.Toolkit.WPF library (not served by any registry): a text block
// that cuts a long text short with an ellipsis and shows the whole text as its tool tip.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Dorleria.Toolkit.WPF.Controls
{
    public class EnhancedTextBlock : TextBlock
    {
        public EnhancedTextBlock()
        {
            TextTrimming = TextTrimming.CharacterEllipsis;
            SetBinding(ToolTipProperty, new Binding(nameof(Text)) { RelativeSource = RelativeSource.Self });
        }
    }
}
