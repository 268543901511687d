/*
 * Contract for creating a database over a DbConnection from an Entity Framework DbModel.
 */
using System.Data.Common;
using System.Data.Entity.Infrastructure;

namespace Dorleria.NetExam.Infrastructure.EF.Shared
{
    public interface IDbCreator
    {
        void CreateDatabaseIfNotExist(DbConnection connection, DbModel model);
    }
}
