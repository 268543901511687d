/*
 * Maps Image for Entity Framework 6 under the name "Images", storing two image payloads, an
 * optional name and an optional link to a question category.
 */
namespace Dorleria.NetExam.Infrastructure.EF.Shared.Configurations;

using Entities;

using System.Data.Entity.ModelConfiguration;

/// <summary>
/// Конфигуратор для модели <see cref="Image"/>
/// </summary>
internal class ImageConfiguration : EntityTableConfirugation<Image>, IDbSchemaProvider
{
    public ImageConfiguration(string schema = "")
        : base("Images")
    {
        HasKey(x => x.Id); // PK
        RegisterColumn(x => x.Id, "id").IsRequired();
        // IsMaxLength gives BigImage and SmallImage columns of the provider's maximum size instead
        // of a fixed length, and both may be null.
        RegisterColumn(x => x.BigImage, "bigImage").IsMaxLength().IsOptional();
        RegisterColumn(x => x.SmallImage, "smallImage").IsMaxLength().IsOptional();
        RegisterColumn(x => x.Name, "name").IsOptional().HasMaxLength(1024);
        RegisterColumn(x => x.CategoryId, "categoryId").IsOptional();
        RegisterColumn(x => x.IsUserOwner, "IsUserOwner").IsRequired();
        RegisterColumn(x => x.IsArchive, "IsArchive").IsRequired();
        // CategoryId may be null; when set, it must match a question category, which lists the
        // image in its Images collection.
        HasOptional(a => a.QuestionCategory)
           .WithMany(b => b.Images)
           .HasForeignKey(c => c.CategoryId);
    }
}
