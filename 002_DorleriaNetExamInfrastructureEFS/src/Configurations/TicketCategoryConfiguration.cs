using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using System.Linq.Expressions;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Configurations
{
    /// <summary>
    /// Конфигурация сущности TicketCategory
    /// </summary>
    internal class TicketCategoryConfiguration : EntityTableConfirugation<TicketCategory>, IDbSchemaProvider
    {
        /// <summary>
        /// Конструктор конфигурации сущности TicketCategory
        /// </summary>
        /// <param name="schema">Имя схемы БД</param>
        public TicketCategoryConfiguration(string schema = "")
            : base("TicketCategories")
        {
            //
            // Определяем первичный индекс
            //
            HasKey(x => x.Id);

            //
            //Id TicketCategory как основной ключ
            //
            RegisterColumn(x => x.Id, "id")
                .IsRequired();

            //Name
            RegisterColumn(x => x.Name, "name")
                .IsRequired()
                .HasMaxLength(30);

            //OrdinalNum
            RegisterColumn(x => x.OrdinalNum, "ordinalNum")
                .IsOptional();
        }
    }
}
