using System;
using System.Data.Common;
using System.IO;

namespace ConnectionClass
{
    /// <summary>
    /// The user database, a SQLite file beside the program, and the content update that is put
    /// beside it.
    /// </summary>
    public static class ConnectionBuilder
    {
        public static string DatabaseFile => Path.Combine(AppContext.BaseDirectory, "NetExam.db");

        /// <summary>
        /// The downloaded content database. It has the user database's format, so it can also take
        /// the place of a missing user database.
        /// </summary>
        public static string UpdateFileName => Path.Combine(AppContext.BaseDirectory, "NetExamUpdate.db");

        public static bool UpdateExists => File.Exists(UpdateFileName);

        public static string CreateConnectionString()
        {
            return new DbConnectionStringBuilder { ["Data Source"] = DatabaseFile }.ConnectionString;
        }
    }
}
