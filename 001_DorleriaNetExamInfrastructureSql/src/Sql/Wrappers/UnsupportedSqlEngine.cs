using System;

namespace Dorleria.NetExam.Infrastructure.SqlCE.Sql.Wrappers
{
	/// <summary>
	/// Stands where no engine could be made; it reports itself unavailable.
	/// </summary>
	public class UnsupportedSqlEngine : ISqlEngine
	{
		public bool IsAvailable => false;

		public SqlCeUpgrade.SQLCEVersion Version => SqlCeUpgrade.SQLCEVersion.Auto;

		public bool Verify()
		{
			throw new NotSupportedException();
		}

		public void Repair()
		{
			throw new NotSupportedException();
		}

		public void Upgrade()
		{
			throw new NotSupportedException();
		}

		public void Dispose()
		{
		}
	}
}
