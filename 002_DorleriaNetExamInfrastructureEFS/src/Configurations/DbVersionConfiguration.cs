/*
 * Maps DbVersion for Entity Framework 6 under the name "DBVERSION", with an identity key and no
 * relationships.
 */
namespace Dorleria.NetExam.Infrastructure.EF.Shared.Configurations;

using System.ComponentModel.DataAnnotations.Schema;

using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

#pragma warning disable SA1649

/// <summary>
/// Конфигуратор для модели <see cref="DbVersion"/>
/// </summary>
internal class DbVersionConfiguration : EntityTableConfirugation<DbVersion>
{
    public DbVersionConfiguration(string schemaName = null)
        : base("DBVERSION")
    {
        HasKey(x => x.Id);
        // Identity means the database assigns Id on insert and EF reads the generated value back
        // after saving, so a value set in code is not stored.
        RegisterColumn(x => x.Id, "Id").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        RegisterColumn(x => x.Version, "DbVersion").IsRequired();
        RegisterColumn(x => x.ContentVersion, "ContentVersion").IsRequired().HasMaxLength(10);
        RegisterColumn(x => x.UpdateTime, "UpdateTime").IsOptional();
    }
}
