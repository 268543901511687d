using System;

namespace Dorleria.NetExam.Infrastructure.SqlCE.Sql.Wrappers
{
	/// <summary>
	/// One SQL CE engine version, bound to one database file.
	/// </summary>
	public interface ISqlEngine : IDisposable
	{
		/// <summary>
		/// False when the engine's assembly could not be loaded; the other members then throw.
		/// </summary>
		bool IsAvailable { get; }

		SqlCeUpgrade.SQLCEVersion Version { get; }

		bool Verify();

		void Repair();

		void Upgrade();
	}
}
