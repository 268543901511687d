/*
 * Repository for Image entities; every query and save comes from RepositoryBase bound to the given
 * unit of work.
 */
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Repositories;

public class ImageRepository : RepositoryBase<Image>
{
    #region Ctor

    public ImageRepository(IUnitOfWork context) : base(context) { }

    #endregion
}
