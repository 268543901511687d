using System;
using System.IO;
using Dorleria.NetExam.Common;

namespace Dorleria.NetExam.Infrastructure.LiteDB;

public static class KnownConfiguration
{
	private static string GetCommonApplicationDataFolderPath()
	{
		return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
	}

	/// <summary>
	/// Format string with two placeholders, the database file path first and the password second;
	/// shared connection lets several processes open the same file.
	/// </summary>
	public const string ConnectionString = "filename={0};Password={1};journal=true;Connection=shared";

	/// <summary>
	/// Resolves under the machine-wide application data folder, so all users of the computer share
	/// the same catalog location.
	/// </summary>
	public static readonly string s_applicationDataRootFolderPath
		= Path.Combine(GetCommonApplicationDataFolderPath(), "Example Vendor", CommonConfiguration.SoftwareName);

	/// <summary>
	/// The official catalog the program opens, and where it puts the one that ships with it.
	/// </summary>
	public static readonly string s_catalogFilePath = Path.Combine(s_applicationDataRootFolderPath, CommonConfiguration.DatabaseName);
}
