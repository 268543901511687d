/*
 * Two ISqlEngine implementations, one for each SQL Server Compact version, that FindSQlCeAssembly
 * chooses between. The 3.5 engine is late-bound: it loads whichever 3.5 assembly build it can and
 * reaches SqlCeEngine by reflection. The 4.0 engine calls the referenced SqlCeEngine directly.
 */
using System;
using System.Data.SqlServerCe;
using System.Diagnostics;
using System.Reflection;
using Dorleria.Toolkit.Annotations;

namespace Dorleria.NetExam.Infrastructure.SqlCE.Sql.Wrappers.Engines
{
	[UsedImplicitly]
	internal class SqlCe35Context : ISqlEngine
	{
		static readonly AssemblyName _sqlce35Sp1 = new AssemblyName("System.Data.SqlServerCe, Version=3.5.0.0, Culture=neutral, PublicKeyToken=89845dcd8080cc91");
		static readonly AssemblyName _sqlce35Sp2 = new AssemblyName("System.Data.SqlServerCe, Version=3.5.1.0, Culture=neutral, PublicKeyToken=89845dcd8080cc91");
		static readonly AssemblyName _sqlce35Last = new AssemblyName("System.Data.SqlServerCe, Version=3.5.1.50, Culture=neutral, PublicKeyToken=89845dcd8080cc91");
		private readonly Type _repairOptionType;
		private readonly object _engine;
		private readonly MethodInfo _verifyMethodInfo;
		private readonly MethodInfo _repairMethodInfo;
		private readonly MethodInfo _upgradeMethodInfo;

		public SqlCe35Context(string connectionString)
		{
			Assembly assembly;
			// Builds are tried from newest to oldest, so the newest one that loads is used.
			if (!TryLoadAssembly(_sqlce35Last, out assembly) && !TryLoadAssembly(_sqlce35Sp2, out assembly) && !TryLoadAssembly(_sqlce35Sp1, out assembly))
			{
				// With no build loaded, every field stays null: Repair, Verify and Upgrade throw
				// NotSupportedException, and Dispose does nothing because _engine is null.
				IsAvailable = false;
				return;
			}
			IsAvailable = true;
			// GetType with true throws when the type is missing, so an assembly that loads but
			// lacks the type still fails the constructor.
			_repairOptionType = assembly.GetType("System.Data.SqlServerCe.RepairOption", true);
			var sqlCeType = assembly.GetType("System.Data.SqlServerCe.SqlCeEngine", true);
			_engine = Activator.CreateInstance(sqlCeType, connectionString);
			_verifyMethodInfo = sqlCeType.GetMethod("Verify", Type.EmptyTypes);
			_repairMethodInfo = sqlCeType.GetMethod("Repair", new[] { typeof(string), _repairOptionType });
			_upgradeMethodInfo = sqlCeType.GetMethod("Upgrade", Type.EmptyTypes);
		}

		[DebuggerStepThrough]
		private bool TryLoadAssembly(AssemblyName assemblyName, out Assembly assembly)
		{
			try
			{
				assembly = Assembly.Load(assemblyName);
			}
			catch
			{
				assembly = null;
				return false;
			}
			return true;
		}


		#region Implementation of ISqlEngine

		public void Repair()
		{
			if (!IsAvailable) throw new NotSupportedException();
			// Calls go through MethodInfo.Invoke, so an exception raised by the engine reaches the
			// caller wrapped in TargetInvocationException.
			_repairMethodInfo.Invoke(_engine, new[] { null, Enum.ToObject(_repairOptionType, 1) });
		}

		public bool Verify()
		{
			if (!IsAvailable) throw new NotSupportedException();
			return (bool)_verifyMethodInfo.Invoke(_engine, null);
		}

		public void Upgrade()
		{
			if (!IsAvailable) throw new NotSupportedException();
			_upgradeMethodInfo.Invoke(_engine, null);
		}

		public SqlCeUpgrade.SQLCEVersion Version { get { return SqlCeUpgrade.SQLCEVersion.SQLCE35; } }
		public bool IsAvailable { get; private set; }
		public void Dispose()
		{
			(_engine as IDisposable)?.Dispose();
		}

		#endregion
	}

	[UsedImplicitly]
	internal class SqlCe40Context : ISqlEngine
	{
		private readonly SqlCeEngine _engine;

		public SqlCe40Context(string connectionString)
		{
			_engine = new SqlCeEngine(connectionString);
		}

		#region Implementation of ISqlEngine

		public SqlCeUpgrade.SQLCEVersion Version { get { return SqlCeUpgrade.SQLCEVersion.SQLCE40; } }

		public bool Verify()
		{
			return _engine.Verify();
		}

		public void Repair()
		{
			_engine.Repair(null, RepairOption.RecoverCorruptedRows);
		}

		public void Upgrade()
		{
			_engine.Upgrade();
		}

		public void Dispose()
		{
			_engine.Dispose();
		}

		/// <summary>
		/// Always true, since SqlCeEngine is referenced directly; if it cannot be created, the
		/// constructor throws instead, and FindSQlCeAssembly handles that.
		/// </summary>
		public bool IsAvailable
		{
			get { return true; }
		}

		#endregion
	}

}
