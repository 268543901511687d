/*
 * Read-only LiteDB storage for catalog groups that adds a Name index and a lookup by group name to
 * the shared catalog storage.
 */
using Dorleria.NetExam.Infrastructure.LiteDB.LiteDb;
using Dorleria.NetExam.Infrastructure.LiteDB.Storages;
using System.Linq;
using System.Threading.Tasks;
using LiteDB;
using Dorleria.NetExam.Infrastructure.LiteDB.Extensions;
using NetExamCDB.SharedDTO;

namespace Dorleria.NetExam.Infrastructure.LiteDB.Storages.Catalog.Group
{
    public class LiteDbCatalogGroupReadOnlyStorage : LiteDbCatalogReadOnlyStorage<NetExamCDB.SharedDTO.Group>,
        ICatalogGroupReadOnlyStorage
    {
        public LiteDbCatalogGroupReadOnlyStorage(ILiteDbDatabase database) : base(database)
        {
        }

        /// <summary>
        /// The base call runs first so its indexes are still created, and the Name index is
        /// non-unique, so several groups may share one name.
        /// </summary>
        protected override void EnsureIndexes(ILiteCollection<NetExamCDB.SharedDTO.Group> collection)
        {
            base.EnsureIndexes(collection);
            collection.EnsureIndex(q => q.Name, false);
        }

        /// <summary>
        /// Searches only the groups that the base query yields and matches Name exactly; since
        /// names may repeat, the first match is returned.
        /// </summary>
        public async Task<NetExamCDB.SharedDTO.Group> GetGroupByNameAsync(string name)
        {
            return await GetNotReplacedGroupQueryable()
                .Where(data => data.Name == name)
                .FirstOrDefaultAsync();
        }
    }
}
