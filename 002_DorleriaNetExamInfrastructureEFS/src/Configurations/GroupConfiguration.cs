/*
 * Maps Group for Entity Framework 6 under the name "Groups". It has Id as the key, a required name
 * of up to 1024 characters, an optional date range and an optional ticket category.
 */
namespace Dorleria.NetExam.Infrastructure.EF.Shared.Configurations;

using Entities;

using System.Data.Entity.ModelConfiguration;

/// <summary>
/// Конфигуратор для модели <see cref="Group"/>
/// </summary>
internal class GroupConfiguration : EntityTableConfirugation<Group>, IDbSchemaProvider
{
    public GroupConfiguration(string schema = "")
        : base("Groups")
    {
        HasKey(x => x.Id); // PK
        RegisterColumn(x => x.Id, "id").IsRequired();
        RegisterColumn(x => x.Name, "name").IsRequired().HasMaxLength(1024);
        RegisterColumn(x => x.Created, "created").IsRequired();
        // FromDate and ToDate are each optional, so a group may have neither, either or both
        // bounds set.
        RegisterColumn(x => x.FromDate, "fromDate").IsOptional();
        RegisterColumn(x => x.ToDate, "toDate").IsOptional();
        RegisterColumn(x => x.TicketCategoriesId, "TicketCategories_id").IsOptional();
        RegisterColumn(x => x.IsArchive, "IsArchive").IsRequired();
        // TicketCategoriesId backs this optional link; when it is set, the group shows up in
        // TicketCategory.Groups, which TicketCategory creates as an empty list.
        HasOptional(a => a.TicketCategory)
           .WithMany(b => b.Groups)
           .HasForeignKey(c => c.TicketCategoriesId);
    }
}
