using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using System.Linq.Expressions;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Configurations
{
    /// <summary>
    /// Конфигурация сущности School
    /// </summary>
    internal class SchoolConfiguration : EntityTableConfirugation<School>, IDbSchemaProvider
    {
        /// <summary>
        /// Конструктор конфигурации сущности School
        /// </summary>
        /// <param name="schema">Имя схемы БД</param>
        public SchoolConfiguration(string schema = "")
            : base("School")
        {
            //
            // Определяем первичный ключ
            //
            this.HasKey(x => x.Id);

            //
            //Id School как основной ключ
            //
            this.RegisterColumn(x => x.Id, "id")
                .IsRequired();

            //Name
            this.RegisterColumn(x => x.Name, "name")
                .IsOptional()
                .HasMaxLength(1024);

            //INN
            this.RegisterColumn(x => x.Inn, "inn")
                .IsOptional()
                .HasMaxLength(1024);

            //LIC
            this.RegisterColumn(x => x.Lic, "lic")
                .IsOptional()
                .HasMaxLength(1024);

            //LicDtBegin
            this.RegisterColumn(x => x.LicDtBegin, "lic_dt_begin")
                .IsOptional();

            //LicDtEnd
            this.RegisterColumn(x => x.LicDtEnd, "lic_dt_end")
                .IsOptional();
        }
    }
}
