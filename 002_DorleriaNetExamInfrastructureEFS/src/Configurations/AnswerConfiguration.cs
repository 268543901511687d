/*
 * Maps the Answer entity for Entity Framework 6 under the name "Answers". Id is the key, each
 * property is bound to a camel-case column, and every answer is tied to exactly one question.
 */
namespace Dorleria.NetExam.Infrastructure.EF.Shared.Configurations;

using System.Data.Entity.ModelConfiguration;

using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

#pragma warning disable SA1649

/// <summary>
/// Конфигуратор для модели <see cref="Answer"/>
/// </summary>
internal class AnswerConfiguration : EntityTableConfirugation<Answer>
{
    public AnswerConfiguration(string schema = "")
        : base("Answers")
    {
        HasKey(x => x.Id); // PK
        RegisterColumn(x => x.QuestionId, "questionId").IsRequired();
        RegisterColumn(x => x.OrdinalNumber, "ordinalNumber").IsRequired();
        RegisterColumn(x => x.Text, "text").IsRequired().HasMaxLength(1024);
        RegisterColumn(x => x.IsCorrect, "isCorrect").IsRequired();
        RegisterColumn(x => x.Id, "id").IsRequired();
        // Required one-to-many link: QuestionId must hold an existing question's key, and that
        // question lists the answer in its Answers collection.
        HasRequired(a => a.Question)
           .WithMany(b => b.Answers)
           .HasForeignKey(c => c.QuestionId);
    }
}
