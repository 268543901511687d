using System.Windows.Media;

namespace Dorleria.IA_Testing.Resources.Report
{
    /// <summary>
    /// Цвета для стандартных  отчетов
    /// </summary>
    public static class KnownReportResources
    {
        /// <summary>
        /// Fixed to the emerald scheme when the type is first used; switching schemes means
        /// changing this line.
        /// </summary>
        private static readonly IReportResources s_styledResources;

        static KnownReportResources()
        {
            s_styledResources = new EmeraldStyle.EmeraldReportResources();
        }

        /// <summary>
        /// Every brush is dorleriaed from the chosen scheme, so all reports share one palette.
        /// </summary>
        public static SolidColorBrush TitleBrush => s_styledResources.TitleBrush;
        /// <summary>
        /// Зелёный
        /// </summary>
        public static SolidColorBrush TrueAnswerBrush => s_styledResources.TrueAnswerBrush;

        /// <summary>
        /// Красный
        /// </summary>
        public static SolidColorBrush FalseAnswerBrush => s_styledResources.FalseAnswerBrush;

        public static SolidColorBrush NewQuestionBrush => s_styledResources.NewQuestionBrush;

        public static SolidColorBrush UpdateQuestionBrush => s_styledResources.UpdateQuestionBrush;
    }
}
