/*
 * Maps ImageMapping for Entity Framework 6 under the name "ImageMappings" as a pair of file names
 * keyed by Id, with no relationships.
 */
namespace Dorleria.NetExam.Infrastructure.EF.Shared.Configurations;

using Entities;

using System.Data.Entity.ModelConfiguration;

/// <summary>
/// Конфигуратор для модели <see cref="ImageMapping"/>
/// </summary>
internal class ImageMappingConfiguration : EntityTableConfirugation<ImageMapping>, IDbSchemaProvider
{
    public ImageMappingConfiguration(string schema = "")
        : base("ImageMappings")
    {
        HasKey(x => x.Id); // PK
        RegisterColumn(x => x.Id, "Id").IsRequired();
        // Both file names are required and capped at 260 characters, so longer names cannot be
        // stored.
        RegisterColumn(x => x.SourceFileName, "SourceFileName").IsRequired().HasMaxLength(260);
        RegisterColumn(x => x.TargetFileName, "TargetFileName").IsRequired().HasMaxLength(260);
    }
}
