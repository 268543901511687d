/*
 * Repository for ImageMapping entities with a Guid key; all operations are inherited from
 * RepositoryBase over the unit of work.
 */
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Repositories;

public class ImageMappingRepository : RepositoryBase<ImageMapping>
{
    #region Ctor

    public ImageMappingRepository(IUnitOfWork unitOfWork) : base(unitOfWork) { }

    #endregion
}
