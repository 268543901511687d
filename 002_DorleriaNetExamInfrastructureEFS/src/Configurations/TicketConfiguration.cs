using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using System.Linq.Expressions;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Configurations
{
    /// <summary>
    /// Конфигурация сущности Ticket
    /// </summary>
    internal class TicketConfiguration : EntityTableConfirugation<Ticket>, IDbSchemaProvider
    {
        /// <summary>
        /// Конструктор конфигурации сущности Ticket
        /// </summary>
        /// <param name="schema">Имя схемы БД</param>
        public TicketConfiguration(string schema = "")
            : base("Tickets")
        {
            //
            // Определяем первичный индекс
            //
            this.HasKey(x => x.Id);

            //
            //Id Ticket как основной ключ
            //
            this.RegisterColumn(x => x.Id, "id")
                .IsRequired();

            //Name
            this.RegisterColumn(x => x.Name, "name")
                .IsRequired()
                .HasMaxLength(1024);

            //CategoryId
            this.RegisterColumn(x => x.CategoryId, "categoryId")
                .IsRequired();

            //IsReadOnly
            this.RegisterColumn(x => x.IsReadOnly, "isReadOnly")
                .IsRequired();

            //InstructorsId
            this.RegisterColumn(x => x.InstructorsId, "instructors_id")
                .IsOptional();

            //TestKind
            this.RegisterColumn(x => x.TestKind, "TestKind")
                .IsOptional();

            //IsArchive
            this.RegisterColumn(x => x.IsArchive, "isArchive")
                .HasColumnType("BIT")
                .IsRequired();

            //
            // Внешний ключ ticketCategory
            //
            this.HasRequired(a => a.TicketCategory)
                .WithMany(b => b.Tickets)
                .HasForeignKey(c => c.CategoryId);

            //
            // Внешний ключ instructor
            //
            this.HasOptional(a => a.Instructor)
              .WithMany(b => b.Tickets)
              .HasForeignKey(c => c.InstructorsId);
        }
    }
}
