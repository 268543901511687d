// Stand-in for the maker's Dorleria.Toolkit library (not served by any registry): timing of a block of code.
using System;
using System.Diagnostics;

namespace Dorleria.Toolkit
{
    /// <summary>
    /// Measures the time from its creation to its disposal and hands it to the report.
    /// </summary>
    public sealed class PerformanceCheck : IDisposable
    {
        private readonly Stopwatch m_stopwatch = Stopwatch.StartNew();
        private readonly Action<TimeSpan> m_report;

        public PerformanceCheck(Action<TimeSpan> report)
        {
            m_report = report;
        }

        public void Dispose()
        {
            m_stopwatch.Stop();
            m_report(m_stopwatch.Elapsed);
        }
    }
}
