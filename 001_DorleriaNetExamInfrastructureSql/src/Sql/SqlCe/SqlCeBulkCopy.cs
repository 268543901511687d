using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace Dorleria.NetExam.Infrastructure.SqlCE.Sql.SqlCe
{
	/// <summary>
	/// Copies rows into one table through the connection and transaction it is given, one
	/// parameterised INSERT a row. Only the values whose names are columns of the table are
	/// written.
	/// </summary>
	public class SqlCeBulkCopy : IDisposable
	{
		private readonly IDbConnection _connection;
		private readonly SqlCeBulkOperationOptions _options;
		private readonly IDbTransaction _transaction;

		public SqlCeBulkCopy(IDbConnection connection, SqlCeBulkOperationOptions options, IDbTransaction transaction)
		{
			_connection = connection;
			_options = options;
			_transaction = transaction;
		}

		public string DestinationTableName { get; set; }

		/// <summary>
		/// Writes the public properties of each item into the columns of the same name.
		/// </summary>
		public void WriteToServer<T>(IEnumerable<T> items)
		{
			var properties = typeof(T).GetProperties().Where(x => x.CanRead && x.GetIndexParameters().Length == 0).ToList();
			WriteRows(properties.Select(x => x.Name).ToList(), items.Select(item => properties.Select(x => x.GetValue(item)).ToArray()));
		}

		/// <summary>
		/// Writes the rows the reader has left and returns how many were written.
		/// </summary>
		public int WriteToServer(IDataReader reader)
		{
			return WriteRows(Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToList(), ReadRows(reader));
		}

		public void Dispose()
		{
		}

		private static IEnumerable<object[]> ReadRows(IDataReader reader)
		{
			while (reader.Read())
			{
				var values = new object[reader.FieldCount];
				reader.GetValues(values);
				yield return values;
			}
		}

		private int WriteRows(IList<string> names, IEnumerable<object[]> rows)
		{
			var columns = ReadColumns();
			var used = Enumerable.Range(0, names.Count).Where(i => columns.Contains(names[i])).ToList();
			using (var command = CreateCommand(
				"INSERT INTO [" + DestinationTableName + "] (" + string.Join(", ", used.Select(i => "[" + names[i] + "]")) +
				") VALUES (" + string.Join(", ", used.Select(i => "@p" + i)) + ")"))
			{
				foreach (var i in used)
				{
					var parameter = command.CreateParameter();
					parameter.ParameterName = "p" + i;
					command.Parameters.Add(parameter);
				}

				var written = 0;
				foreach (var row in rows)
				{
					for (var j = 0; j < used.Count; j++)
						((IDataParameter)command.Parameters[j]).Value = row[used[j]] ?? DBNull.Value;
					if (TryExecute(command)) written++;
				}

				return written;
			}
		}

		private bool TryExecute(IDbCommand command)
		{
			try
			{
				command.ExecuteNonQuery();
				return true;
			}
			catch (DbException) when ((_options & SqlCeBulkOperationOptions.SkipFailureRows) != 0)
			{
				return false;
			}
		}

		/// <summary>
		/// The column names of the destination, read from an empty result; a missing table fails
		/// here.
		/// </summary>
		private HashSet<string> ReadColumns()
		{
			using (var command = CreateCommand("SELECT * FROM [" + DestinationTableName + "] WHERE 1 = 0"))
			using (var reader = command.ExecuteReader())
			{
				return new HashSet<string>(Enumerable.Range(0, reader.FieldCount).Select(reader.GetName), StringComparer.OrdinalIgnoreCase);
			}
		}

		private IDbCommand CreateCommand(string text)
		{
			var command = _connection.CreateCommand();
			command.Transaction = _transaction;
			command.CommandText = text;
			return command;
		}
	}
}
