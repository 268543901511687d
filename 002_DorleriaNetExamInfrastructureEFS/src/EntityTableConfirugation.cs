/*
 * Serves as the base for per-entity mapping configurations. Setting TableName maps the entity to
 * that table. Each RegisterColumn overload both maps a property to a column name and records the
 * pair, so GetDbColumnName can later report which column a property name maps to. The four
 * overloads mirror the property kinds that EF's Property method accepts: string, value type,
 * nullable value type and byte array.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Mapping;
using System.Data.Entity.ModelConfiguration;
using System.Data.Entity.ModelConfiguration.Configuration;
using System.Linq.Expressions;
using Dorleria.Toolkit.Extensions;

namespace Dorleria.NetExam.Infrastructure.EF.Shared
{
    internal abstract class EntityTableConfirugation<TEntity> : EntityTypeConfiguration<TEntity>, IDbSchemaProvider
        where TEntity : class
    {
        private string m_tableName;
        /// <summary>
        /// Keyed by the property name read from the selector expression; Add throws
        /// ArgumentException if the same property is registered twice.
        /// </summary>
        private readonly Dictionary<string, string> m_propToDbMapping = new Dictionary<string, string>();

        protected EntityTableConfirugation(string tableName)
        {
            TableName = tableName;
        }

        protected StringPropertyConfiguration RegisterColumn(Expression<Func<TEntity, string>> column, string name)
        {
            m_propToDbMapping.Add(column.GetName(), name);
            return Property(column).HasColumnName(name);
        }

        protected PrimitivePropertyConfiguration RegisterColumn<T>(Expression<Func<TEntity, T>> column, string name)
            where T : struct
        {
            m_propToDbMapping.Add(column.GetName(), name);
            return Property(column).HasColumnName(name);
        }

        protected BinaryPropertyConfiguration RegisterColumn(Expression<Func<TEntity, byte[]>> column, string name)
        {
            m_propToDbMapping.Add(column.GetName(), name);
            return Property(column).HasColumnName(name);
        }

        protected PrimitivePropertyConfiguration RegisterColumn<T>(Expression<Func<TEntity, T?>> column, string name)
            where T : struct
        {
            m_propToDbMapping.Add(column.GetName(), name);
            return Property(column).HasColumnName(name);
        }

        /// <summary>
        /// fieldName doubles as the default, so a name never registered is looked up with itself as
        /// the fallback, while a registered property name yields the column name given to
        /// RegisterColumn.
        /// </summary>
        public string GetDbColumnName(string fieldName)
        {
            return m_propToDbMapping.GetValueOrDefault(fieldName, fieldName);
        }

        #region Properties

        public string TableName
        {
            get
            {
                return m_tableName;
            }
            // Each assignment calls ToTable, so setting the name in the constructor is what maps
            // the entity to its table.
            private set
            {
                m_tableName = value;
                ToTable(value);
            }
        }

        #endregion
    }
}
