/*
 * Maps ExamQuestion for Entity Framework 6 under the name "ExamQuestion", setting the key, column
 * names, nullability and text length limits.
 */
namespace Dorleria.NetExam.Infrastructure.EF.Shared.Configurations;

using Entities;

using System.Data.Entity.ModelConfiguration;

/// <summary>
/// Конфигуратор для модели <see cref="ExamQuestion"/>
/// </summary>
internal class ExamQuestionConfiguration : EntityTableConfirugation<ExamQuestion>, IDbSchemaProvider
{
    public ExamQuestionConfiguration(string schema = "")
        : base("ExamQuestion")
    {
        HasKey(x => x.Id); // PK
        RegisterColumn(x => x.Id, "id").IsRequired();
        RegisterColumn(x => x.Text, "Text").IsRequired().HasMaxLength(1024);
        RegisterColumn(x => x.IsReadOnly, "IsReadOnly").IsRequired();
        RegisterColumn(x => x.CategoryId, "CategoryId").IsOptional();
        RegisterColumn(x => x.ImageId, "ImageId").IsOptional();
        // Comments allows up to 4000 characters, far more than Text at 1024, and longer values
        // cannot be stored.
        RegisterColumn(x => x.Comments, "Comments").IsOptional().HasMaxLength(4000);
        // The property TicketId maps to the column "Ticket_id", so renaming either side means
        // keeping this pair in step.
        RegisterColumn(x => x.TicketId, "Ticket_id").IsOptional();
        RegisterColumn(x => x.OriginalNum, "OriginalNum").IsOptional();
        // CreationTime and OriginalQuestionId are required, so every row must carry both even
        // though the reference columns above may be null.
        RegisterColumn(x => x.CreationTime, "CreationTime").IsRequired();
        RegisterColumn(x => x.OriginalQuestionId, "OriginalQuestionId").IsRequired();
    }
}
