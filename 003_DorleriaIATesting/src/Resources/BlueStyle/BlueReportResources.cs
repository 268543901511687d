/*
 * Supplies a fixed palette of five report brushes through IReportResources, each parsed from an
 * ARGB hex string by BrushConverter when an instance is built.
 */
using System.Windows.Media;
using Dorleria.IA_Testing.Resources.Report;

namespace Dorleria.IA_Testing.Resources.BlueStyle
{
    /// <summary>
    /// Цвета для стандартных  отчетов
    /// </summary>
    public class BlueReportResources : IReportResources
    {

        public SolidColorBrush TitleBrush { get; } =
            (SolidColorBrush)new BrushConverter().ConvertFromString("#FFDCEDFB");


        /// <summary>
        /// This brush and the ones below use the same strings as EmeraldReportResources; only
        /// TitleBrush differs.
        /// </summary>
        public SolidColorBrush TrueAnswerBrush { get; } =
            (SolidColorBrush)new BrushConverter().ConvertFromString("#FF62FF56");


        public SolidColorBrush FalseAnswerBrush { get; } =
            (SolidColorBrush)new BrushConverter().ConvertFromString("#FFFB7754");


        public SolidColorBrush NewQuestionBrush { get; } =
            (SolidColorBrush)new BrushConverter().ConvertFromString("#FFE4D8EB");


        public SolidColorBrush UpdateQuestionBrush { get; } =
             (SolidColorBrush)new BrushConverter().ConvertFromString("#FFFFE7A6");

    }
}
