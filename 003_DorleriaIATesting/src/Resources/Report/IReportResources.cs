/*
 * Supplies the brushes used to colour report titles, true and false answers, and new or updated
 * questions.
 */
using System.Windows.Media;

namespace Dorleria.IA_Testing.Resources.Report
{
    public interface IReportResources
    {
        SolidColorBrush TitleBrush { get; }
        SolidColorBrush TrueAnswerBrush { get; }
        SolidColorBrush FalseAnswerBrush { get; }
        SolidColorBrush NewQuestionBrush { get; }
        SolidColorBrush UpdateQuestionBrush { get; }
    }
}
