/*
 * Maps the Student entity to the Students table through the EntityTableConfirugation base. The
 * constructor sets Id as the primary key and registers each property under its column name,
 * marking it required or optional and adding a maximum string length where one applies. Six
 * columns are required: id, name, groupId, code, category_type and IsArchive. Birthday, the four
 * document columns, card_number and jobPlace may be null. The closing relationship makes Group
 * required and links each student to Group.Students through GroupId.
 */
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using System.Linq.Expressions;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Configurations
{
    /// <summary>
    /// Конфигурация сущности Student
    /// </summary>
    internal class StudentConfiguration : EntityTableConfirugation<Student>, IDbSchemaProvider
    {
        /// <summary>
        /// Конструктор конфигурации сущности Student
        /// </summary>
        /// <param name="schema">Имя схемы БД</param>
        public StudentConfiguration(string schema = "")
            : base("Students")
        {
            //
            // Определяем первичный индекс
            //
            this.HasKey(x => x.Id);

            //
            //Id Student как основной ключ
            //
            this.RegisterColumn(x => x.Id, "id")
                .IsRequired();

            //Name
            this.RegisterColumn(x => x.Name, "name")
                .IsRequired()
                .HasMaxLength(1024);

            //GroupId
            this.RegisterColumn(x => x.GroupId, "groupId")
                .IsRequired();

            //Code
            this.RegisterColumn(x => x.Code, "code")
                .IsRequired();

            //Birthday
            this.RegisterColumn(x => x.Birthday, "birthday")
                .IsOptional();

            //DocSerial
            this.RegisterColumn(x => x.DocSerial, "doc_serial")
                .IsOptional()
                .HasMaxLength(1024);

            //DocNumber
            this.RegisterColumn(x => x.DocNumber, "doc_number")
                .IsOptional()
                .HasMaxLength(1024);

            //DocDt
            this.RegisterColumn(x => x.DocDt, "doc_dt")
                .IsOptional();

            //DocOrg
            this.RegisterColumn(x => x.DocOrg, "doc_org")
                .IsOptional()
                .HasMaxLength(1024);

            //CategoryType
            this.RegisterColumn(x => x.CategoryType, "category_type")
                .IsRequired();

            //CardNumber
            this.RegisterColumn(x => x.CardNumber, "card_number")
                .IsOptional()
                .HasMaxLength(100);

            //IsArchive
            this.RegisterColumn(x => x.IsArchive, "IsArchive")
                .IsRequired();

            // Optional, so a student without a workplace stores null; the 256-character cap is
            // tighter than the 1024 used for name and document fields and looser than the 100 for
            // card_number.
            this.RegisterColumn(x => x.JobPlace, "jobPlace")
                .IsOptional()
                .HasMaxLength(256);

            //
            // Внешний ключ Group
            //
            this.HasRequired(a => a.Group)
                .WithMany(b => b.Students)
                .HasForeignKey(c => c.GroupId);
        }
    }
}
