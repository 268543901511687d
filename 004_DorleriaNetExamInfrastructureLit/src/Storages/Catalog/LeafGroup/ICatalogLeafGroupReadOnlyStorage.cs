/*
 * Reads LeafGroup documents from the catalog, adding nothing to the generic lookups.
 */
namespace Dorleria.NetExam.Infrastructure.LiteDB.Storages.Catalog.LeafGroup;

public interface ICatalogLeafGroupReadOnlyStorage : ICatalogReadOnlyStorage<NetExamCDB.SharedDTO.LeafGroup>
{
}
