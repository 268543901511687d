/*
 * StudentCategory is keyed by int, so this repository uses the two-argument RepositoryBase; it
 * adds nothing else.
 */
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Repositories;

public class StudentCategoryRepository : RepositoryBase<StudentCategory, int>
{
    #region Ctor

    public StudentCategoryRepository(IUnitOfWork context) : base(context) { }

    #endregion
}
