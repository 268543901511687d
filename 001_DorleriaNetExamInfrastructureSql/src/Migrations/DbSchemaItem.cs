using System;
using System.Data.SqlTypes;

namespace Dorleria.NetExam.Infrastructure.SqlCE.Migrations
{
    /// <summary>
    /// One column of a table, as the model declares it or as the database reports it.
    /// </summary>
    public class DbSchemaItem
    {
        public string Tab { get; set; }

        public string DbColumn { get; set; }

        /// <summary>
        /// The SQL type name without its length, such as NVARCHAR or UNIQUEIDENTIFIER.
        /// </summary>
        public string Type { get; set; }

        public bool IsNullable { get; set; }

        public bool IsPrimaryKey { get; set; }

        public bool IsIdentity { get; set; }

        public int? MaxLength { get; set; }

        public bool IsMaxLength { get; set; }

        /// <summary>
        /// The value that fills existing rows before the column becomes NOT NULL.
        /// </summary>
        public object GetDefaultValue()
        {
            switch (Type)
            {
                case "UNIQUEIDENTIFIER":
                    return Guid.Empty;
                case "INTEGER":
                    return 0;
                case "NVARCHAR":
                    return string.Empty;
                case "BIT":
                    return false;
                case "DATETIME":
                    return SqlDateTime.MinValue.Value;
                case "Binary":
                    return new byte[0];
                default:
                    return DBNull.Value;
            }
        }

        /// <summary>
        /// The column definition, as ALTER TABLE and CREATE TABLE take it, for example
        /// "name NVARCHAR(30) NOT NULL".
        /// </summary>
        public override string ToString()
        {
            var type = Type;
            if (Type == "NVARCHAR")
            {
                type = IsMaxLength ? "NTEXT" : "NVARCHAR(" + (MaxLength ?? 4000) + ")";
            }
            else if (Type == "Binary")
            {
                type = IsMaxLength || MaxLength == null ? "IMAGE" : "VARBINARY(" + MaxLength + ")";
            }

            return DbColumn + " " + type
                   + (IsNullable ? " NULL" : " NOT NULL")
                   + (IsIdentity ? " IDENTITY" : string.Empty)
                   + (IsPrimaryKey ? " PRIMARY KEY" : string.Empty);
        }
    }
}
