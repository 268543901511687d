using System.Runtime.InteropServices;
using Xunit;

namespace Dorleria.Tests.Support
{
    /// <summary>
    /// A test that opens SQLite: System.Data.SQLite ships its native engine for x86 and x64 only,
    /// so elsewhere the test is skipped.
    /// </summary>
    public sealed class SqliteFactAttribute : FactAttribute
    {
        public SqliteFactAttribute()
        {
            if (RuntimeInformation.ProcessArchitecture is not (Architecture.X64 or Architecture.X86))
            {
                Skip = "System.Data.SQLite has no native engine for " + RuntimeInformation.ProcessArchitecture;
            }
        }
    }
}
