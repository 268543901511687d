using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq.Expressions;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Configurations
{
    /// <summary>
    /// Конфигурация сущности StudentCategory
    /// </summary>
    internal class StudentCategoriesConfiguration : EntityTableConfirugation<StudentCategory>, IDbSchemaProvider
    {
        /// <summary>
        /// Конструктор конфигурации сущности StudentCategory
        /// </summary>
        /// <param name="schema">Имя схемы БД</param>
        public StudentCategoriesConfiguration(string schema = "")
            : base("StudentCategories")
        {
            //
            // Определяем первичный ключ
            //
            this.HasKey(x => x.Id);

            //
            //Id StudentCategory как основной ключ
            //
            this.RegisterColumn(x => x.Id, "Id")
                .IsRequired()
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);

            //Ordinal
            this.RegisterColumn(x => x.Ordinal, "Ordinal")
                .IsRequired();

            //Name
            this.RegisterColumn(x => x.Name, "name")
                .IsRequired()
                .HasMaxLength(10);

            //TicketCategoryId
            this.RegisterColumn(x => x.TicketCategoryId, "TicketCategoryId")
                .IsRequired();
            //
            // Внешний ключ на TicketCategory
            //
            this.HasRequired(a => a.TicketCategory)
                .WithMany(b => b.StudentCategories)
                .HasForeignKey(c => c.TicketCategoryId);
        }
    }
}
