using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using System.Linq.Expressions;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Configurations
{
    /// <summary>
    /// Класс конфигурации сущности, описывающей результат тестирования
    /// </summary>
    internal class TestResultConfiguration : EntityTableConfirugation<TestResult>
    {
        /// <summary>
        /// Конструктор конфигурации сущности, описывающей результат тестирования
        /// </summary>
        /// <param name="schema">Имя схемы БД</param>
        public TestResultConfiguration(string schema = "")
            : base("TestResults")
        {
            //
            // Определяем первичный индекс
            //
            this.HasKey(x => x.Id);

            //
            //Id TestResult как основной ключ
            //
            this.RegisterColumn(x => x.Id, "id")
                .IsRequired();

            //TicketId
            this.RegisterColumn(x => x.TicketId, "Ticket_id")
                .IsOptional();

            //QuestionId
            this.RegisterColumn(x => x.QuestionId, "Question_Id")
                .IsRequired();

            //StudentId
            this.RegisterColumn(x => x.StudentId, "Student_id")
                .IsRequired();

            //AnwserNumber
            this.RegisterColumn(x => x.AnwserNumber, "AnwserNumber")
                .IsRequired();

            //IsRightAnswer
            this.RegisterColumn(x => x.IsRightAnswer, "isRightAnswer")
                .IsRequired();

            //TestDt
            this.RegisterColumn(x => x.TestDt, "test_dt")
                .IsRequired();

            //AnswerTime
            this.RegisterColumn(x => x.AnswerTime, "AnswerTime")
                .IsOptional();

            // 
            // Внешний ключ
            // 
            this.HasOptional(a => a.Ticket)
                .WithMany(b => b.TestResults)
                .HasForeignKey(c => c.TicketId);

            //
            // Внешний ключ
            //
            this.HasRequired(a => a.Question)
                .WithMany(b => b.TestResults)
                .HasForeignKey(c => c.QuestionId);

            //
            // Внешний ключ
            //
            this.HasRequired(a => a.Student)
                .WithMany(b => b.TestResults)
                .HasForeignKey(c => c.StudentId);
        }
    }
}
