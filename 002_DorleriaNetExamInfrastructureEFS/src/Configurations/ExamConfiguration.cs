/*
 * Maps the Exam entity for Entity Framework 6 under the name "Exam". Id is the key, properties are
 * bound to snake- or camel-case columns, and each exam belongs to one instructor.
 */
namespace Dorleria.NetExam.Infrastructure.EF.Shared.Configurations;

using Entities;

using System.Data.Entity.ModelConfiguration;

/// <summary>
/// Конфигуратор для модели <see cref="Exam"/>
/// </summary>
internal class ExamConfiguration : EntityTableConfirugation<Exam>, IDbSchemaProvider
{
    public ExamConfiguration(string schema = "")
        : base("Exam")
    {
        HasKey(x => x.Id); // PK
        RegisterColumn(x => x.Id, "id").IsRequired();
        RegisterColumn(x => x.InstructorId, "instructor_id").IsRequired();
        RegisterColumn(x => x.Dt, "dt").IsRequired();
        RegisterColumn(x => x.Metodik, "metodik").IsRequired();
        // ErrorCount is the only optional column here; every other column in this configuration
        // rejects null.
        RegisterColumn(x => x.ErrorCount, "errorCount").IsOptional();
        RegisterColumn(x => x.TimeLimit, "timeLimit").IsRequired();
        RegisterColumn(x => x.IsRandomAnswersTicket, "isRandomAnswersTicket").IsRequired();
        // InstructorId must reference an existing instructor, and the exam appears in that
        // instructor's Exams collection.
        HasRequired(a => a.Instructor)
           .WithMany(b => b.Exams)
           .HasForeignKey(c => c.InstructorId);
    }
}
