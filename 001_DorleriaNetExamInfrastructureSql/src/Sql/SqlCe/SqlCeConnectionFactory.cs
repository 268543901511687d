using System.Data.Common;
using System.Data.SqlServerCe;

namespace Dorleria.NetExam.Infrastructure.SqlCE.Sql.SqlCe
{
	/// <summary>
	/// Makes SQL CE connections to database files; a connection is opened by its user.
	/// </summary>
	public class SqlCeConnectionFactory
	{
		public SqlCeConnection Create(string fileName)
		{
			return new SqlCeConnection(CreateConnectionString(fileName));
		}

		public static string CreateConnectionString(string fileName)
		{
			return new DbConnectionStringBuilder { ["Data Source"] = fileName }.ConnectionString;
		}
	}
}
