/*
 * Produces a report as a WPF FlowDocument from Generate.
 */
using System.Windows.Documents;

namespace Dorleria.IA_Testing.Reports
{
    public interface IReportGenerator
    {
        FlowDocument Generate();
    }
}
