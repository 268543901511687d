using System.Data;
using System.Data.SqlServerCe;

namespace Dorleria.NetExam.Infrastructure.SqlCE.Sql.SqlCe
{
	public static class SqlCeExtensions
	{
		/// <summary>
		/// Copies the rows the reader has left into the table and returns how many were written; a
		/// row that fails stops the copy. The engine behind the stand-in always checks constraints
		/// and fires triggers, so checkConstraints and fireTriggers change nothing.
		/// </summary>
		public static int DoBulkCopy(this SqlCeConnection connection, SqlCeTransaction transaction, string table, bool checkConstraints, bool fireTriggers, IDataReader source)
		{
			using (var bulkCopy = new SqlCeBulkCopy(connection, default(SqlCeBulkOperationOptions), transaction) { DestinationTableName = table })
			{
				return bulkCopy.WriteToServer(source);
			}
		}
	}
}
