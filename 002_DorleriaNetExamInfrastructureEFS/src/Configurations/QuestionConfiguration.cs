using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq.Expressions;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Configurations
{
    /// <summary>
    /// Конфигурация сущности Question
    /// </summary>
    internal class QuestionConfiguration : EntityTableConfirugation<Question>, IDbSchemaProvider
    {
        /// <summary>
        /// Конструктор конфигурации сущности Question
        /// </summary>
        /// <param name="schema">Имя схемы БД</param>
        public QuestionConfiguration(string schema = "")
            : base("Questions")
        {
            //
            // Определяем первичный индекс
            //
            this.HasKey(x => x.Id);

            //
            //Id Question как основной ключ
            //
            this.RegisterColumn(x => x.Id, "id")
                .IsRequired();

            //Text
            this.RegisterColumn(x => x.Text, "text")
                .IsRequired()
                .HasMaxLength(1024);

            //IsReadOnly
            this.RegisterColumn(x => x.IsReadOnly, "isReadOnly")
                .IsRequired();

            //CategoryId
            this.RegisterColumn(x => x.CategoryId, "categoryId")
                .IsOptional();

            //ImageId
            this.RegisterColumn(x => x.ImageId, "imageId")
                .IsOptional();

            //Comments
            this.RegisterColumn(x => x.Comments, "comments")
                .IsOptional()
                .HasMaxLength(4000);

            //TicketId
            this.RegisterColumn(x => x.TicketId, "ticket_id")
                .IsOptional();

            //OriginalNum
            this.RegisterColumn(x => x.OriginalNum, "OriginalNum")
                .IsOptional();

            //Дата обновления записи
            this.RegisterColumn(x => x.LastEdited, "dtupdate")
                .IsOptional();
            //
            //Дата создания записи
            //
            this.RegisterColumn(x => x.CreateTime, "dtcreate")
                .IsOptional();

            //Признак архивности
            this.RegisterColumn(x => x.IsArchive, "isArchive")
                .HasColumnType("BIT")
                .IsRequired();

            //
            // Внешний ключ QuestionCategory
            //
            this.HasOptional(a => a.QuestionCategory)
              .WithMany(b => b.Questions)
              .HasForeignKey(c => c.CategoryId);

            //
            // Внешний ключ Image
            //
            this.HasOptional(a => a.Image)
                .WithMany(b => b.Questions)
                .HasForeignKey(c => c.ImageId);

            //
            // Внешний ключ Ticket
            //
            this.HasOptional(a => a.Ticket)
                .WithMany(b => b.Questions)
                .HasForeignKey(c => c.TicketId);
        }
    }
}
