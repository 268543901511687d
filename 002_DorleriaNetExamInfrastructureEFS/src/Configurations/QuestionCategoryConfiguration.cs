using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using System.Linq.Expressions;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Configurations
{
    /// <summary>
    /// Конфигурация сущности QuestionCategory
    /// </summary>
    internal class QuestionCategoryConfiguration : EntityTableConfirugation<QuestionCategory>, IDbSchemaProvider
    {
        /// <summary>
        /// Конструктор конфигурации сущности QuestionCategory
        /// </summary>
        /// <param name="schema">Имя схемы БД</param>
        public QuestionCategoryConfiguration(string schema = "")
            : base("QuestionCategories")
        {
            //
            // Определяем первичный ключ
            //
            this.HasKey(x => x.Id);

            //
            //Id QuestionCategory как основной ключ
            //
            this.RegisterColumn(x => x.Id, "id")
                .IsRequired();

            //Name
            this.RegisterColumn(x => x.Name, "name")
                .IsRequired()
                .HasMaxLength(1024);

            //Ordinal
            this.RegisterColumn(x => x.Ordinal, "ordinal")
                .IsRequired();
        }
    }
}
