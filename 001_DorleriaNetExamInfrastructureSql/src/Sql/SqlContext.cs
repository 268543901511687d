/*
 * Runs text SQL over one IDbConnection, optionally inside a transaction the context owns. Scalar
 * and non-query calls go through InvokeSql, and reader-based calls go through GetDataReader. Both
 * hand the command to InitializeQuery, which turns args into parameters and fills the query's {n}
 * placeholders. GetDataRecords streams rows from a reader, and the GetRows overloads build on it
 * to produce object arrays or objects mapped by property name. Readers are tracked weakly so that
 * Commit and Rollback can close them. Dispose rolls back when asked to and closes the connection
 * only if the context owns it.
 */
using System.Threading;
using System.Data;
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using System.Data.Common;
using System.Data.SqlServerCe;
using Dorleria.Toolkit.Collections;
using Dorleria.Toolkit.Extensions;
using Dorleria.Toolkit.Patterns;
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.SqlCE.Sql.SqlCe;
using System.Collections.Generic;
using System;
using System.Linq;

namespace Dorleria.NetExam.Infrastructure.SqlCE.Sql
{
	public class SqlContext : IDisposable, IDbTransaction
	{
		#region Fields

		/// <summary>
		/// Filled by GetDataReader and emptied by CloseAllReaders; GetDataRecordsInternal removes
		/// its own reader and any collected ones once a full enumeration ends. No lock guards it.
		/// </summary>
		private readonly List<WeakReference> _readers = new List<WeakReference>();

		#endregion

		public SqlContext(string connectionString, bool transactioned = false, bool reusableConnection = false)
			: this(new SqlCeConnection(connectionString), transactioned, reusableConnection)
		{
		}

		/// <summary>
		/// A connection passed in is opened here if needed. Because reusableConnection defaults to
		/// true, it is left open for its owner when the context is disposed. As with
		/// automaticRollback below, Dispose rolls back what a transactioned context did not commit.
		/// </summary>
		public SqlContext(IDbConnection connection, bool transactioned = false, bool reusableConnection = true)
		{
			_reusableConnection = reusableConnection;
			_automaticRollback = transactioned;
			if (connection.State != ConnectionState.Open) connection.Open();
			_connection = connection;
			if (transactioned)
				StartTransaction();
		}

		/// <summary>
		/// The form the migrations and the content update use. checkConnectionString opens the
		/// connection here, so a wrong one fails at once rather than at the first query. readOnly
		/// leaves the connection to its owner: it stays open when the context is disposed.
		/// automaticRollback starts the context's transaction, and Dispose rolls back what was not
		/// committed by then.
		/// </summary>
		public SqlContext(IDbConnection connection, bool checkConnectionString = true, bool readOnly = true, bool automaticRollback = false)
		{
			_reusableConnection = readOnly;
			_automaticRollback = automaticRollback;
			_connection = connection;
			if ((checkConnectionString || automaticRollback) && connection.State != ConnectionState.Open) connection.Open();
			if (automaticRollback)
				StartTransaction();
		}

		#region Destructors

		/// <summary>
		/// With isDisposing false, Dispose does nothing, so finalization neither rolls back nor
		/// closes the connection.
		/// </summary>
		~SqlContext()
		{
			Dispose(false);
		}
		#endregion

		#region Methods


		#region Public Methods

		/// <summary>
		/// Does nothing while a transaction is already open: the context holds at most one, and a
		/// new one can start only after Commit or Rollback clears it.
		/// </summary>
		public void StartTransaction()
		{
			if (Transaction == null)
				Connection.Do(x => Transaction = x.BeginTransaction());
		}

		/// <summary>
		/// These Sql overloads pass throwOnSqlError as true, so defaultValue is used only when the
		/// scalar is NULL or there is no row.
		/// </summary>
		[DebuggerStepThrough]
		public TResult Sql<TResult>(string query, TResult defaultValue, params object[] args)
		{
			EnsureNotDisposed();
			return Sql(query, defaultValue, true, args);
		}

		[DebuggerStepThrough]
		public TResult Sql<TResult>(string query, TResult defaultValue, DbTransaction transaction, params object[] args)
		{
			EnsureNotDisposed();
			return Sql(query, defaultValue, true, transaction, args);
		}

		[DebuggerStepThrough]
		public TResult Sql<TResult>(string query, bool throwOnSqlError, params object[] args)
		{
			EnsureNotDisposed();
			return Sql<TResult>(query, default(TResult), throwOnSqlError, args);
		}

		[DebuggerStepThrough]
		public TResult Sql<TResult>(string query, TResult defaultValue, bool throwOnSqlError, params object[] args)
		{
			EnsureNotDisposed();
			return Sql<TResult>(query, defaultValue, throwOnSqlError, null, args);
		}

		[DebuggerStepThrough]
		public TResult Sql<TResult>(string query, TResult defaultValue, bool throwOnSqlError, IDbTransaction transaction, params object[] args)
		{
			EnsureNotDisposed();
			Func<IDbCommand, object, TResult> executor = ExecuteScalarInternal<TResult>;
			// defaultValue is passed twice. It is the fallback when the call fails with
			// throwOnSqlError off, and it is the state that ExecuteScalarInternal returns when the
			// scalar is DBNull or no row is found.
			return InvokeSql(query, args, executor, defaultValue, throwOnSqlError, transaction, defaultValue);
		}

		[DebuggerStepThrough]
		public int SqlNonQuery(string query, params object[] args)
		{
			EnsureNotDisposed();
			return SqlNonQuery(query, true, args);
		}

		[DebuggerStepThrough]
		public int SqlNonQuery(string query, IDbTransaction transaction, params object[] args)
		{
			EnsureNotDisposed();
			return SqlNonQuery(query, true, transaction, args);
		}

		[DebuggerStepThrough]
		public int SqlNonQuery(string query, bool throwOnSqlError, params object[] args)
		{
			EnsureNotDisposed();
			return InvokeSql(query, args, ExecuteNonQueryInternal, -1, throwOnSqlError);
		}

		[DebuggerStepThrough]
		public int SqlNonQuery(string query, bool throwOnSqlError, IDbTransaction transaction, params object[] args)
		{
			EnsureNotDisposed();
			return InvokeSql(query, args, ExecuteNonQueryInternal, -1, throwOnSqlError, transaction);
		}

		/// <summary>
		/// Opens the connection only when it is Closed. The command is disposed as soon as
		/// returnData returns, so returnData must finish its work on the command and not hand back
		/// anything still tied to it. Every exception inside the try, including one from
		/// returnData, is caught, but the disposed check before the try always throws.
		/// </summary>
		[DebuggerStepThrough]
		public TResult InvokeSql<TResult>(string query, object[] args, Func<IDbCommand, object, TResult> returnData, TResult defualtValue = default(TResult), bool throwOnSqlError = true, IDbTransaction transaction = null, object state = null)
		{
			EnsureNotDisposed();
			try
			{
				var conn = _connection;
				if (conn.State == ConnectionState.Closed) conn.Open();
				using (var cmd = conn.CreateCommand())
				{
					InitializeQuery(cmd, transaction, query, args);
					return returnData(cmd, state);
				}
			}
			catch
			{
				if (throwOnSqlError) throw;
			}

			return defualtValue;
		}

		/// <summary>
		/// Unlike Sql, the GetRows overloads default throwOnSqlError to false, so a failed query
		/// yields an empty sequence instead of an exception.
		/// </summary>
		[DebuggerStepThrough]
		public IEnumerable<T> GetRows<T>(Func<T> objFactory, string query, params object[] args)
		{
			return GetRows(objFactory, query, false, args);
		}

		[DebuggerStepThrough]
		public IEnumerable<T> GetRows<T>(Func<T> objFactory, string query, IDbTransaction transaction, params object[] args)
		{
			return GetRows(objFactory, query, false, transaction, args);
		}

		[DebuggerStepThrough]
		public IEnumerable<T> GetRows<T>(Func<T> objFactory, string query, bool throwOnSqlError, params object[] args)
		{
			return GetRows(objFactory, query, throwOnSqlError, null, args);
		}

		/// <summary>
		/// Maps each row onto a new T by matching column names to property names, ignoring case.
		/// Each type's setter table is built once and kept in static caches that all contexts
		/// share, under a lock. DBNull becomes the default of the property type, for example 0 for int and null
		/// for string.
		/// </summary>
		[DebuggerStepThrough]
		public IEnumerable<T> GetRows<T>(Func<T> objFactory, string query, bool throwOnSqlError, IDbTransaction transaction, params object[] args)
		{
			Dictionary<string, Action<object, object>> setterCache;
			Dictionary<string, Type> typeCaches;
			// Both static dictionaries are written under the same lock, so a type found in
			// _entityProcessors always has its entry in _entityFieldTypes.
			lock (_entityProcessors)
			{
				if (!_entityProcessors.TryGetValue(typeof(T), out setterCache))
				{
					setterCache = InitializeSettersCache<T>(out typeCaches);
					_entityProcessors[typeof(T)] = setterCache;
					_entityFieldTypes[typeof(T)] = typeCaches;
				}
				else typeCaches = _entityFieldTypes[typeof(T)];
			}
			var records = GetDataRecords(query, throwOnSqlError, transaction, args);
			try
			{
				var enumerator = records.GetEnumerator();
				// An empty result ends the sequence without building the column order.
				if (!enumerator.MoveNext()) yield break;
				// InitializeColumnCache sets this flag before it returns, so the Wait after the
				// first yield does not block.
				var waitForInitFlag = new ManualResetEventSlim(false);
				var obj = objFactory();
				// The first row is mapped while the column order is built, which is why obj is
				// passed by ref.
				var orderedSetters = InitializeColumnCache(enumerator.Current, setterCache, typeCaches, waitForInitFlag, ref obj);
				yield return obj;
				waitForInitFlag.Wait();
				while (enumerator.MoveNext())
				{
					var record = enumerator.Current;
					obj = objFactory();
					// Setters are matched by position to the first row's columns, since every row
					// from one reader has the same columns. Example: for SELECT Id, Name, Extra
					// with T having Id (int) and Name (string), the row (NULL, 'x', 5) gives Id 0
					// and Name "x", and Extra is dropped by the dummy setter.
					for (var i = 0; i < record.FieldCount; i++)
					{
						var data = record[i];
						var setter = orderedSetters[i];
						if (data is DBNull) data = GetDefaultData(setter.Item1);
						setter.Item2(obj, data);
					}
					yield return obj;
				}
			}
			finally
			{
				// Runs when enumeration finishes or the enumerator is disposed early; disposing
				// the wrapper from GetDataRecords passes disposal on to the reader sequence.
				var disposable = records as IDisposable;
				disposable.Do(x => x.Dispose());
			}
		}

		[DebuggerStepThrough]
		public IEnumerable<T> GetRows<T>(string query, params object[] args) where T : new()
		{
			return GetRows<T>(query, false, args);
		}

		[DebuggerStepThrough]
		public IEnumerable<T> GetRows<T>(string query, IDbTransaction transaction, params object[] args) where T : new()
		{
			return GetRows<T>(query, false, transaction, args);
		}

		[DebuggerStepThrough]
		public IEnumerable<T> GetRows<T>(string query, bool throwOnSqlError, params object[] args) where T : new()
		{
			return GetRows<T>(query, throwOnSqlError, null, args);
		}

		[DebuggerStepThrough]
		public IEnumerable<T> GetRows<T>(string query, bool throwOnSqlError, IDbTransaction transaction, params object[] args) where T : new()
		{
			return GetRows<T>(() => new T(), query, throwOnSqlError, transaction, args);
		}

		#endregion

		#region Logic Methods

		[DebuggerStepThrough]
		private static List<Tuple<Type, Action<object, object>>> InitializeColumnCache<T>(IDataRecord dataRecord, Dictionary<string, Action<object, object>> setters, Dictionary<string, Type> setterTypes, ManualResetEventSlim waitForInitFlag, ref T obj)
		{
			var orderedSetters = new List<Tuple<Type, Action<object, object>>>();
			for (var j = 0; j < dataRecord.FieldCount; j++)
			{
				var column = dataRecord.GetName(j);
				Action<object, object> setter;
				Type fieldType;
				if (!setters.TryGetValue(column, out setter))
				{
					setter = _dummySetter;
					fieldType = dataRecord.GetFieldType(j);
				}
				else
				{
					fieldType = setterTypes[column];
					var value = dataRecord.GetValue(j);
					if (value is DBNull) value = GetDefaultData(fieldType);
					setter(obj, value);
				}
				orderedSetters.Add(Tuple.Create(fieldType, setter));
			}
			waitForInitFlag.Set();
			return orderedSetters;
		}

		[DebuggerStepThrough]
		private static object GetDefaultData(Type type)
		{
			return type.IsValueType ? Activator.CreateInstance(type) : null;
		}

		#region Instance Values

		/// <summary>
		/// Keyed by entity type and shared by every context and thread; entries are added once and
		/// never removed.
		/// </summary>
		private static readonly Dictionary<Type, Dictionary<string, Action<object, object>>> _entityProcessors = new Dictionary<Type, Dictionary<string, Action<object, object>>>();
		private static readonly Dictionary<Type, Dictionary<string, Type>> _entityFieldTypes = new Dictionary<Type, Dictionary<string, Type>>();
		private static readonly Action<object, object> _dummySetter = (x, y) => { };

		#endregion

		[DebuggerStepThrough]
		private static Dictionary<string, Action<object, object>> InitializeSettersCache<T>(out Dictionary<string, Type> typeCaches)
		{
			typeCaches = new Dictionary<string, Type>(StringComparer.CurrentCultureIgnoreCase);
			var typeCachesLocal = typeCaches;
			return typeof(T).GetProperties()
				.Select(x =>
				{
					Action<object, object> setter = null;
					var setterMethod = x.GetSetMethod() ?? x.GetSetMethod(true);
					var dbColumnName = GetDbColumnName<T>(x);
					if (setterMethod == null)
					{
						var fieldName = $"<{x.Name}>i__Field";
						var fieldInfo = x.DeclaringType.GetField(fieldName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
						if (fieldInfo != null)
						{
							setter = fieldInfo.SetValue;
							typeCachesLocal[dbColumnName] = fieldInfo.FieldType;
						}
					}
					else
					{
						// Each value goes through MethodInfo.Invoke, so a value the parameter type
						// cannot accept throws while mapping.
						setter = (obj, value) => setterMethod.Invoke(obj, new[] { value });
						typeCachesLocal[dbColumnName] = setterMethod.GetParameters().First().ParameterType;
					}
					return new { Name = dbColumnName, Setter = setter };
				})
				.Where(t => t.Setter != null)
				.ToDictionary(x => x.Name, x => x.Setter, StringComparer.CurrentCultureIgnoreCase);
		}

		[DebuggerStepThrough]
		private static string GetDbColumnName<T>(PropertyInfo x)
		{
			// The column name is the property name unchanged; case is handled by the dictionaries'
			// comparer.
			return x.Name;
		}

		#region GetRows

		public IEnumerable<object[]> GetRows(string query, params object[] args)
		{
			return GetRows(query, false, args);
		}

		public IEnumerable<object[]> GetRows(string query, IDbTransaction transaction, params object[] args)
		{
			return GetRows(query, false, transaction, args);
		}

		public IEnumerable<object[]> GetRows(string query, bool throwOnSqlError, params object[] args)
		{
			return GetRows(query, throwOnSqlError, null, args);
		}

		/// <summary>
		/// Each row is copied into a new array, lazily through Select. With throwOnSqlError off, a
		/// failed GetValues returns the array as filled so far, with nulls in any slots it did not
		/// reach.
		/// </summary>
		public IEnumerable<object[]> GetRows(string query, bool throwOnSqlError, IDbTransaction transaction, params object[] args)
		{
			return GetDataRecords(query, throwOnSqlError, transaction, args)
				.Select(dataRecord =>
				{
					var values = new object[dataRecord.FieldCount];
					try
					{
						dataRecord.GetValues(values);
					}
					catch
					{
						if (throwOnSqlError) throw;
					}

					return values;
				});
		}

		[DebuggerStepThrough]
		public IDataReader GetDataReader(string query, params object[] args)
		{
			return GetDataReader(query, false, null, args);
		}

		[DebuggerStepThrough]
		public IDataReader GetDataReader(string query, IDbTransaction transaction, params object[] args)
		{
			return GetDataReader(query, false, transaction, args);
		}

		[DebuggerStepThrough]
		public IDataReader GetDataReader(string query, bool throwOnSqlError, params object[] args)
		{
			return GetDataReader(query, throwOnSqlError, null, args);
		}

		/// <summary>
		/// The reader outlives the command that created it. It is tracked only by weak reference so
		/// Commit and Rollback can close it first; disposing it remains the caller's job. A failed
		/// query yields null when throwOnSqlError is false.
		/// </summary>
		[DebuggerStepThrough]
		public IDataReader GetDataReader(string query, bool throwOnSqlError, IDbTransaction transaction, params object[] args)
		{
			EnsureNotDisposed();
			try
			{
				var conn = _connection;
				// As in InvokeSql, only a Closed connection is reopened.
				if (conn.State == ConnectionState.Closed) conn.Open();
				using (var cmd = conn.CreateCommand())
				{
					InitializeQuery(cmd, transaction, query, args);
					var reader = cmd.ExecuteReader();
					_readers.Add(new WeakReference(reader));
					return reader;
				}
			}
			catch
			{
				if (throwOnSqlError) throw;
			}

			return null;
		}

		[DebuggerStepThrough]
		public IEnumerable<IDataRecord> GetDataRecords(string query, params object[] args)
		{
			return GetDataRecords(query, false, args);
		}

		[DebuggerStepThrough]
		public IEnumerable<IDataRecord> GetDataRecords(string query, IDbTransaction transaction, params object[] args)
		{
			return GetDataRecords(query, false, transaction, args);
		}

		[DebuggerStepThrough]
		public IEnumerable<IDataRecord> GetDataRecords(string query, bool throwOnSqlError, params object[] args)
		{
			return GetDataRecords(query, throwOnSqlError, null, args);
		}

		public IEnumerable<IDataRecord> GetDataRecords(string query, bool throwOnSqlError, IDbTransaction transaction, params object[] args)
		{
			// The wrapper gives callers a disposable sequence; GetRows<T> disposes it in its
			// finally block.
			return new EnumeratorWrapper<IDataRecord>(GetDataRecordsInternal(query, throwOnSqlError, transaction, args));
		}

		/// <summary>
		/// Forwards enumeration unchanged; its Dispose(true) passes disposal on to the wrapped
		/// sequence.
		/// </summary>
		private class EnumeratorWrapper<T> : DisposableObject, IEnumerable<T>
		{
			private readonly IEnumerable<T> _originalEnumerable;

			public EnumeratorWrapper(IEnumerable<T> iEnumerable)
			{
				_originalEnumerable = iEnumerable;
			}

			protected override void Dispose(bool isDisposing)
			{
				if (isDisposing)
					(_originalEnumerable as IDisposable).Do(x => x.Dispose());
				base.Dispose(isDisposing);
			}

			public IEnumerator<T> GetEnumerator()
			{
				return _originalEnumerable.GetEnumerator();
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return _originalEnumerable.GetEnumerator();
			}
		}

		/// <summary>
		/// Every item yielded is the same reader object, so a record is valid only until the next
		/// MoveNext, and records must be read before moving on. A null reader from a failed query
		/// yields nothing. If enumeration stops early, the using block still closes the reader, but
		/// the RemoveAll after it does not run.
		/// </summary>
		private IEnumerable<IDataRecord> GetDataRecordsInternal(string query, bool throwOnSqlError, IDbTransaction transaction, object[] args)
		{
			var reader = GetDataReader(query, throwOnSqlError, transaction, args);
			using (reader)
			{
				while (reader != null && reader.Read())
					yield return reader;
			}
			_readers.RemoveAll(x => !x.IsAlive || x.Target == reader);
		}
		#endregion

		#region Inner Logic Functions

		[DebuggerStepThrough]
		private T ExecuteScalarInternal<T>(IDbCommand x, object state)
		{
			EnsureNotDisposed();
			var result = x.ExecuteScalar();
			// A null result (no row) or DBNull returns state. Otherwise (T)result is an unboxing
			// cast that needs the boxed type to match T exactly; for example, a boxed long read as
			// int throws InvalidCastException.
			return result is DBNull || result == null ? (T)state : (T)result;
		}

		[DebuggerStepThrough]
		private int ExecuteNonQueryInternal(IDbCommand command, object state)
		{
			EnsureNotDisposed();
			return command.ExecuteNonQuery();
		}


		[DebuggerStepThrough]
		private void InitializeQuery(IDbCommand cmd, IDbTransaction transaction, string query, params object[] args)
		{
			EnsureNotDisposed();
			// Without args, the text runs verbatim and is never formatted, so braces stay literal.
			// With args, literal braces must be doubled for string.Format.
			if (args.Length > 0)
				query = ProcessParameters(cmd, query, args);

			// Prep the query
			cmd.CommandText = query;
			// An explicit transaction wins over the context's own; with neither, the command runs
			// without one.
			cmd.Transaction = transaction ?? Transaction;
		}

		[DebuggerStepThrough]
		private string ProcessParameters(IDbCommand cmd, string query, params object[] args)
		{
			EnsureNotDisposed();
			var argList = new object[args.Length];
			var position = 0;
			// A single NamedObjectCollection fills placeholders in the order its keys are
			// enumerated, so {0} is the first key. Collection values are named key_0, key_1 and so
			// on, as in @ids_0,@ids_1.
			if (args.Length == 1 && args[0] is NamedObjectCollection)
			{
				// Named Parameter , Convert token from name to parameter string , 自定义参数名替换
				var argsSource = args[0] as NamedObjectCollection;
				argList = new object[argsSource.Count];
				foreach (string key in argsSource.Keys)
				{
					var param = argsSource[key];
					if (param is IEnumerable && !(param is string) && !(param is byte[]))
					{
						var valSplitByComma = new List<string>();
						foreach (var dynVal in param as IEnumerable)
						{
							var p = CreateNewParameter(cmd, dynVal, key + "_" + valSplitByComma.Count);
							cmd.Parameters.Add(p);
							valSplitByComma.Add("@" + p.ParameterName);
						}
						argList[position++] = string.Join(",", valSplitByComma);
					}
					else
					{
						var p = CreateNewParameter(cmd, param, key);
						cmd.Parameters.Add(p);
						argList[position++] = "@" + p.ParameterName;
					}
				}
			}
			else
			{
				foreach (var item in args)
				{
					if (item is IEnumerable && !(item is string) && !(item is byte[]))
					{
						var valSplitByComma = new List<string>();
						foreach (var dynVal in item as IEnumerable)
						{
							var p = CreateNewParameter(cmd, dynVal);
							cmd.Parameters.Add(p);
							valSplitByComma.Add("@" + p.ParameterName);
						}
						argList[position++] = string.Join(",", valSplitByComma);
					}
					else
					{
						var p = CreateNewParameter(cmd, item);
						cmd.Parameters.Add(p);
						argList[position++] = "@" + p.ParameterName;
					}
				}
			}
			// A placeholder index with no matching argument makes string.Format throw
			// FormatException.
			query = string.Format(query, argList);
			return query;
		}

		[DebuggerStepThrough]
		private IDbDataParameter CreateNewParameter(IDbCommand cmd, object value, string name = null)
		{
			EnsureNotDisposed();
			var p = cmd.CreateParameter();
			// Generated names follow the command's current parameter count, so they stay unique
			// within one command.
			p.ParameterName = name ?? ('p' + cmd.Parameters.Count.ToString());
			p.Value = value;

			return p;
		}
		#endregion

		#region Dispose

		private bool _isDisposed;
		private readonly bool _reusableConnection;
		private readonly bool _automaticRollback;
		private readonly IDbConnection _connection;


		[DebuggerStepThrough]
		private void EnsureNotDisposed()
		{
			if (_isDisposed)
				throw new ObjectDisposedException(GetType().FullName);
		}

		// Dispose the object
		[DebuggerStepThrough]
		protected void Dispose(bool isDisposing)
		{
			if (isDisposing)
			{
				if (_automaticRollback)
					Rollback();
				_isDisposed = true;

				if (!_reusableConnection)
				{
					_connection.Dispose();
				}
			}
		}

		/// <summary>
		/// Closes every reader still alive, then empties the list, since the predicate always
		/// returns true.
		/// </summary>
		private void CloseAllReaders()
		{
			_readers.RemoveAll(x =>
			{
				(x.Target as IDataReader).Do(t => t.Close());
				return true;
			});
		}
		public void Dispose()
		{
			Dispose(true);
		}
		#endregion

		#endregion

		#region IDbTransaction Members


		public void Commit()
		{
			// Disposes the transaction after committing it and clears Transaction so that
			// StartTransaction can begin a new one.
			Transaction.Do(x =>
			{
				using (x)
				{
					CloseAllReaders();
					x.Commit();
					Transaction = null;
				}
			});
		}

		public IDbConnection Connection
		{
			get
			{
				// Returns null once the context is disposed.
				return _isDisposed ? null : _connection;
			}
		}

		public IsolationLevel IsolationLevel
		{
			get { return Transaction.Return(x => x.IsolationLevel, IsolationLevel.Unspecified); }
		}

		public IDbTransaction Transaction { get; private set; }

		/// <summary>
		/// Also called by Dispose when automatic rollback was requested.
		/// </summary>
		public void Rollback()
		{
			Transaction.Do(x =>
			{
				using (x)
				{
					CloseAllReaders();
					x.Rollback();
					Transaction = null;
				}
			});
		}
		#endregion

		#region Bulk Methods
		public void BulkInsert<T>(string tableName, IEnumerable<T> entities, DbTransaction transaction) where T : IEntity<Guid>
		{
			BulkInsert<T, Guid>(tableName, entities, transaction);
		}

		/// <summary>
		/// A null transaction falls back to the context's own, and a Closed connection is reopened
		/// first.
		/// </summary>
		public void BulkInsert<T, TKey>(string tableName, IEnumerable<T> entities, DbTransaction transaction) where T : IEntity<TKey>
		{
			EnsureNotDisposed();
			var conn = _connection;
			if (conn.State == ConnectionState.Closed) conn.Open();
			var trans = transaction ?? Transaction;
			// The copy writes through this connection and transaction, whatever their provider.
			using (var bulkCopy = new SqlCeBulkCopy(conn, SqlCeBulkOperationOptions.SkipFailureRows, trans))
			{
				bulkCopy.DestinationTableName = tableName;
				bulkCopy.WriteToServer(entities);
			}
		}
		#endregion

		#endregion
	}
}
