using System.Threading.Tasks;

namespace Dorleria.NetExam.Infrastructure.LiteDB.Storages.Catalog.Group;

public interface ICatalogGroupReadOnlyStorage : ICatalogReadOnlyStorage<NetExamCDB.SharedDTO.Group>
{
    /// <summary>
    /// The first current group with the name, or null.
    /// </summary>
    Task<NetExamCDB.SharedDTO.Group> GetGroupByNameAsync(string name);
}
