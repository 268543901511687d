/*
 * Maps Instructor for Entity Framework 6 under the name "Instructors", binding the key, name,
 * login and job fields. No relationships are declared here, though ExamConfiguration points each
 * exam at an instructor.
 */
namespace Dorleria.NetExam.Infrastructure.EF.Shared.Configurations;

using Entities;

using System.Data.Entity.ModelConfiguration;

/// <summary>
/// Конфигуратор для модели <see cref="Instructor"/>
/// </summary>
internal class InstructorConfiguration : EntityTableConfirugation<Instructor>, IDbSchemaProvider
{
    public InstructorConfiguration(string schema = "")
        : base("Instructors")
    {
        HasKey(x => x.Id); // PK
        RegisterColumn(x => x.Id, "id").IsRequired();
        // Nick is the only required text column, while the three name parts are optional and
        // limited to 255 characters each.
        RegisterColumn(x => x.Nick, "nick").IsRequired().HasMaxLength(1024);
        RegisterColumn(x => x.LastName, "last_name").IsOptional().HasMaxLength(255);
        RegisterColumn(x => x.FirstName, "first_name").IsOptional().HasMaxLength(255);
        RegisterColumn(x => x.MidName, "mid_name").IsOptional().HasMaxLength(255);
        // Password may be null and allows at most 50 characters.
        RegisterColumn(x => x.Password, "password").IsOptional().HasMaxLength(50);
        // The property SavePassword is stored in the column "savepasw", so queries written against
        // the column must use that spelling.
        RegisterColumn(x => x.SavePassword, "savepasw").IsRequired();
        RegisterColumn(x => x.UserType, "UserType").IsRequired();
        RegisterColumn(x => x.JobTitle, "JobTitle").IsOptional().HasMaxLength(1024);
        RegisterColumn(x => x.JobStatus, "JobStatus").IsOptional().HasMaxLength(1024);
        RegisterColumn(x => x.WorkPlace, "WorkPlace").IsOptional().HasMaxLength(1024);
    }
}
