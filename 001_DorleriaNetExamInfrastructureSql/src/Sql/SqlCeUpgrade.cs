/*
 * Checks a SQL Server Compact database file with an engine that matches the file's format. Upgrade
 * and EnsureVersion40 both get an ISqlEngine from FindSQlCeAssembly. In Auto mode, that method
 * reads a header byte through IsDbVersion30 to choose between 3.5 and 4.0. Upgrade then runs only
 * Verify and turns every failure into false, while EnsureVersion40 runs the engine's own Upgrade
 * and lets exceptions reach the caller.
 */
using System;
using System.IO;
using System.Data.SqlServerCe;
using Dorleria.NetExam.Infrastructure.SqlCE.Sql.Wrappers;
using Dorleria.NetExam.Infrastructure.SqlCE.Sql.Wrappers.Engines;

// ReSharper disable once CheckNamespace
namespace Dorleria.NetExam.Infrastructure.SqlCE.Sql
{
	public static class SqlCeUpgrade
	{
		/// <summary>
		/// Returns true only when an engine for the chosen version is available and its Verify
		/// passes. A missing file, an unknown header byte, a missing assembly or a failed check all
		/// end as false.
		/// </summary>
		public static bool Upgrade(string connectionString, SQLCEVersion version = SQLCEVersion.Auto)
		{
			// dbPath holds the whole connection string rebuilt with LocaleIdentifier set to 1033,
			// not a file path. FindSQlCeAssembly reads Data Source back out of it.
			var dbPath = new SqlCeConnectionStringBuilder(connectionString) { LocaleIdentifier = 1033 }.ToString();
			try
			{
				using (var engine = FindSQlCeAssembly(dbPath, version))
				{
					if (!engine.IsAvailable)
					{
						// These exceptions are caught below, so the caller sees only false and
						// never the message.
						switch (version)
						{
							case SQLCEVersion.SQLCE35:
								throw new ArgumentException("SQL CE 3.5 assembly was not found.");
							case SQLCEVersion.SQLCE40:
								throw new ArgumentException("SQL CE 4.0 assembly was not found.");
							default:
								throw new ArgumentException("No SQL CE assembly could be found.  At least one of the following assemblies must be referenced by your project: \nSQL CE 3.5 : System.Data.SqlServerCe.\nSql CE 4.0 : System.Data.SqlServerCe.");
						}
					}
					VerifySchema(engine);
				}

				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Brings the database file to the 4.0 format in place, with the 4.0 engine.
		/// </summary>
		public static void EnsureVersion40(string connectionString)
		{
			using (var engine = FindSQlCeAssembly(connectionString, SQLCEVersion.SQLCE40))
				engine.Upgrade();
		}

		public enum SQLCEVersion
		{
			Auto,
			SQLCE35,
			SQLCE40,
		}
		/// <summary>
		/// Carries the version of the engine whose Verify failed, with an empty message and the
		/// InvalidOperationException from VerifySchema as its inner exception.
		/// </summary>
		public class VersionChangeException : Exception
		{
			public SQLCEVersion Version { get; private set; }
			public VersionChangeException(SQLCEVersion version, Exception ex) : base("", ex)
			{
				Version = version;
			}
		}

		/// <summary>
		/// A false Verify result becomes a VersionChangeException; inside Upgrade it is caught like
		/// any other failure.
		/// </summary>
		private static void VerifySchema(ISqlEngine sqlCeEngine)
		{
			if (!sqlCeEngine.Verify())
			{
				try
				{
					throw new InvalidOperationException("Database Schema Validation Error using SQL CE version " + sqlCeEngine.Version + " when verifying database after upgrade\r\n");
				}
				catch (Exception ex) when (!(ex is VersionChangeException))
				{
					throw new VersionChangeException(sqlCeEngine.Version, ex);
				}
			}
		}

		/// <summary>
		/// SqlServerCe.dll 路径列表 , 依次遍历
		/// </summary>
		/// <returns></returns>
		static ISqlEngine FindSQlCeAssembly(string dbPath, SQLCEVersion version)
		{
			// Auto chooses the engine from the header of the connection string's file: a value of 0
			// selects 3.5 and 1 selects 4.0.
			bool? isDbV30 = null;
			if (version == SQLCEVersion.Auto)
			{
				isDbV30 = IsDbVersion30((string)new SqlCeConnectionStringBuilder(dbPath)["Data Source"]);
				version = isDbV30.Value ? SQLCEVersion.SQLCE35 : SQLCEVersion.SQLCE40;
			}
			try
			{
				switch (version)
				{
					case SQLCEVersion.SQLCE35:
						return new SqlCe35Context(dbPath);
					case SQLCEVersion.SQLCE40:
						return new SqlCe40Context(dbPath);
				}
			}
			catch (NotSupportedException)
			{
				return new UnsupportedSqlEngine();
			}
			catch (Exception ex)
			{
				throw new PlatformNotSupportedException("Not supported operation system. install SQL CE runtime x64 or x86 first", ex);
			}

			if (version == SQLCEVersion.Auto)
				throw new PlatformNotSupportedException("Not supported database file format");
			// Reached only for a value outside the enum's named members.
			throw new ArgumentException("version");
		}

		/// <summary>
		/// 是否是 3.0 及以前 的 db 文件格式
		/// </summary>
		/// <param name="filePath"></param>
		/// <returns></returns>
		static bool IsDbVersion30(string filePath)
		{
			// Only index 4 of the first five bytes decides. A file shorter than five bytes leaves
			// that byte at 0 and counts as 3.5, a missing file throws from File.OpenRead, and any
			// value other than 0 or 1 throws.
			var data = new byte[5];
			using (var fs = File.OpenRead(filePath))
				fs.Read(data, 0, data.Length);
			switch (data[4])
			{
				case 0:
					return true;
				case 1:
					return false;
			}
			throw new PlatformNotSupportedException("Not supported database file format");
		}
	}
}
