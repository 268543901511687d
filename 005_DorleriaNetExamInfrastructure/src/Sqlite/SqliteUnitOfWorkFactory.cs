using Dorleria.NetExam.Infrastructure.EF.Shared;
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;

namespace Dorleria.NetExam.Infrastructure.Sqlite
{
    /// <summary>
    /// Gives a new unit of work over the SQLite user database on each call.
    /// </summary>
    public class SqliteUnitOfWorkFactory : IUnitOfWorkFactory
    {
        private readonly string m_connectionString;

        public SqliteUnitOfWorkFactory(string connectionString)
        {
            m_connectionString = connectionString;
        }

        public IUnitOfWork Create()
        {
            return new UnitOfWork(m_connectionString);
        }
    }
}
