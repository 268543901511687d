/*
 * DbVersion has an int key, so this repository uses the two-argument RepositoryBase; everything
 * else is inherited.
 */
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Repositories;

public class DbVersionRepository : RepositoryBase<DbVersion, int>
{
    #region Ctor

    public DbVersionRepository(IUnitOfWork unitOfWork):base(unitOfWork) {  }

    #endregion
}
