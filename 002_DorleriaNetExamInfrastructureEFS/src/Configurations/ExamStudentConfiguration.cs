/*
 * Maps ExamStudent for Entity Framework 6 under the name "ExamStudents". Each row joins an exam, a
 * student and a question through required keys, and may also link to an exam question.
 */
namespace Dorleria.NetExam.Infrastructure.EF.Shared.Configurations;

using Entities;

using System.Data.Entity.ModelConfiguration;

/// <summary>
/// Конфигуратор для модели <see cref="ExamStudent"/>
/// </summary>
internal class ExamStudentConfiguration : EntityTableConfirugation<ExamStudent>, IDbSchemaProvider
{
    public ExamStudentConfiguration(string schema = "")
        : base("ExamStudents")
    {
        HasKey(x => x.Id); // PK
        RegisterColumn(x => x.Id, "id").IsRequired();
        RegisterColumn(x => x.ExamId, "exam_id").IsRequired();
        RegisterColumn(x => x.TestingNum, "testing_num").IsRequired();
        RegisterColumn(x => x.StudentId, "student_id").IsRequired();
        RegisterColumn(x => x.QuestionId, "question_id").IsRequired();
        RegisterColumn(x => x.IsBonus, "isBonus").IsRequired();
        RegisterColumn(x => x.IsCorrect, "isCorrect").IsRequired();
        RegisterColumn(x => x.AnswerNumber, "answerNumber").IsRequired().HasMaxLength(100);
         // ExamQuestionId is the only nullable key, and it backs the optional relationship
         // configured last.
         RegisterColumn(x => x.ExamQuestionId, "ExamQuestionId").IsOptional();
        // Together with the next two links, this means a row cannot be saved unless ExamId,
        // StudentId and QuestionId each match an existing exam, student and question; each parent
        // lists the row in its ExamStudents collection.
        HasRequired(a => a.Exam)
           .WithMany(b => b.ExamStudents)
           .HasForeignKey(c => c.ExamId);
        HasRequired(a => a.Student)
           .WithMany(b => b.ExamStudents)
           .HasForeignKey(c => c.StudentId);
        HasRequired(a => a.Question)
           .WithMany(b => b.ExamStudents)
           .HasForeignKey(c => c.QuestionId);
        // HasOptional lets ExamQuestionId be null, so a row may exist without any exam question.
        HasOptional(a => a.ExamQuestion)
           .WithMany(b => b.ExamStudents)
           .HasForeignKey(c => c.ExamQuestionId);
    }
}
