/*
 * Describes entity columns as database schema items by reading Entity Framework model metadata,
 * and fills the ImageMappings table inside a migration transaction. CollectColumns reads each
 * configured property of an entity type and passes it to GenerateDbSchemaItem, which uses
 * IsIdentity and GetType for two of its fields. A static factory builds the default migration over
 * a connection to the user database file.
 */
using ConnectionClass;
using Dorleria.NetExam.Infrastructure.SqlCE.Sql;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using System.Data.SqlServerCe;
using System.Linq;
using System.Linq.Expressions;
using Dorleria.NetExam.Infrastructure.EF.Shared;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using SqlCeConnectionFactory = Dorleria.NetExam.Infrastructure.SqlCE.Sql.SqlCe.SqlCeConnectionFactory;
using Dorleria.Toolkit;
using Dorleria.Toolkit.Extensions;
using Dorleria.Toolkit.Notifications;

namespace Dorleria.NetExam.Infrastructure.SqlCE.Migrations
{
    public partial class DbMigration<T> : IDisposable where T:DbContext
    {
        /// <summary>
        /// Only properties that carry a "Configuration" metadata entry become schema items. Others
        /// are skipped, so the result can be shorter than entityType.Properties or empty. Each item
        /// is tagged with the entity set name.
        /// </summary>
        private static List<DbSchemaItem> CollectColumns(EntityType entityType)
        {
            var tabName = GetEntitySetName(entityType);
            var properties = from prop in entityType.Properties
                             let config = prop.MetadataProperties.FirstOrDefault(p => p.Name == "Configuration").Return(p => p.Value)
                             where config != null
                             select (prop, config);

            return properties.Select(a => GenerateDbSchemaItem(tabName, a.prop, a.config)).ToList();

        }

        /// <summary>
        /// Column name, MaxLength and IsMaxLength are read by member name from the configuration
        /// object. Nullability, primary-key and identity flags come from the EDM property itself.
        /// </summary>
        private static DbSchemaItem GenerateDbSchemaItem(string tableName, EdmProperty property, object config)
        {
            var cfg = config.AsDynamicMemberContainer();

            return new DbSchemaItem()
            {
                Tab = tableName,
                Type = GetType(property.TypeName),
                DbColumn = cfg.GetPropertyValue<string>("ColumnName", false),
                IsNullable = property.Nullable,
                IsPrimaryKey = property.AsDynamicMemberContainer().GetPropertyValueOrDefault("IsPrimaryKeyColumn", false),
                IsIdentity = IsIdentity(property),
                MaxLength = cfg.GetPropertyValueOrDefault<int?>(nameof(DbSchemaItem.MaxLength), null),
                IsMaxLength = cfg.GetPropertyValueOrDefault<bool?>(nameof(DbSchemaItem.IsMaxLength), null) ?? false,
            };
        }

        /// <summary>
        /// Reads the StoreGeneratedPattern annotation as text and parses it as a
        /// DatabaseGeneratedOption. For example, "Identity" gives true, while "Computed" or "None"
        /// gives false. A missing annotation or text that does not parse also gives false.
        /// </summary>
        private static bool IsIdentity(EdmProperty property)
        {
            const string identityFacetName = "http://schemas.microsoft.com/ado/2009/02/edm/annotation:StoreGeneratedPattern";
            var identity = property.MetadataProperties.FirstOrDefault(x => x.Name == identityFacetName).Return(x => x.Value);
            if (identity == null)
            {
                return false;
            }

            DatabaseGeneratedOption genOpt;

            if (Enum.TryParse(Convert.ToString(identity), out genOpt))
            {
                return genOpt == DatabaseGeneratedOption.Identity;
            }
            return false;
        }

        /// <summary>
        /// Maps EDM primitive type names to SQL CE column type names without a length, so "String"
        /// becomes "NVARCHAR" and its size is carried separately in MaxLength. Any name not listed,
        /// such as "Decimal", is returned unchanged.
        /// </summary>
        static string GetType(string edmType)
        {
            switch (edmType)
            {
                case "Guid":
                    return "UNIQUEIDENTIFIER";
                case "Int32":
                    return "INTEGER";
                case "String":
                    return "NVARCHAR";
                case "Boolean":
                    return "BIT";
                case "DateTime":
                    return "DATETIME";
                default:
                    return edmType;
            }
        }
        void UpdateImageMapping(DbTransaction transaction)
        {
            // The rows are inserted within the caller's transaction, so they commit or roll back
            // together with the rest of that migration step.
            _sqlContext.Value.BulkInsert<ImageMapping>("ImageMappings", EnumerateImages(), transaction);
        }

        /// <summary>
        /// The image names that imports may use, each with the name the image has here. The program
        /// holds no such list, so none is known: the bulk insert finds the ImageMappings table and
        /// leaves it empty.
        /// </summary>
        private IEnumerable<ImageMapping> EnumerateImages()
        {
            return Enumerable.Empty<ImageMapping>();
        }
    }

    public static class DbMigration
    {
        /// <summary>
        /// The migration of the user database over a connection of its own from the factory;
        /// disposing the migration closes that connection.
        /// </summary>
        public static DbMigration<Context> CreateDefault(SqlCeConnectionFactory connectionFactory, IDelayedNotificationService notificationService)
        {
            // The connection is opened on the database file named by ConnectionBuilder and handed
            // to the Context that the migration wraps.
            SqlCeConnection connection = connectionFactory.Create(ConnectionBuilder.DatabaseFile);
            return new DbMigration<Context>(new Context(connection, true), notificationService);
        }
    }
}
