using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using System.Linq.Expressions;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Configurations
{
    /// <summary>
    /// Класс конфигурации сущности, описывающей связь инструкторов с группами
    /// </summary>
    internal class InstructorsToGroupsLinkConfiguration : EntityTableConfirugation<InstructorsToGroupsLink>, IDbSchemaProvider
    {
        /// <summary>
        /// Конструктор конфигурации сущности, описывающей связь инструкторов с 
        /// группами
        /// </summary>
        /// <param name="schema">Имя схемы БД</param>
        public InstructorsToGroupsLinkConfiguration(string schema = "")
            : base("InstructorsToGroupsLinks")
        {
            //
            // Определение первичного ключа
            //
            this.HasKey(x => x.Id);

            //Id groups
            this.RegisterColumn(x => x.GroupsId, "Groups_id")
                .IsRequired();
            //Id Instructors
            this.RegisterColumn(x => x.InstructorsId, "Instructors_id")
                .IsRequired();

            //
            //Id InstructorsToGroupsLinks как основной ключ
            //
            this.RegisterColumn(x => x.Id, "id")
                .IsRequired();

            //
            // Внешние ключи
            //
            this.HasRequired(a => a.Group)
                .WithMany(b => b.InstructorsToGroupsLinks)
                .HasForeignKey(c => c.GroupsId);
            // The link table carries two required many-to-one relations, one to the group and one
            // to the instructor, so each row joins exactly one instructor to exactly one group and
            // neither foreign key may be null; deleting either side needs its links removed first.
            this.HasRequired(a => a.Instructor)
                .WithMany(b => b.InstructorsToGroupsLinks)
                .HasForeignKey(c => c.InstructorsId);
        }
    }
}
