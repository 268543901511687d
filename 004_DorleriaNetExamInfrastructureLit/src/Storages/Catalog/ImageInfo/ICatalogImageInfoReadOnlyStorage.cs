/*
 * Reads ImageInfo documents from the catalog, adding nothing to the generic lookups.
 */
namespace Dorleria.NetExam.Infrastructure.LiteDB.Storages.Catalog.ImageInfo;

public interface ICatalogImageInfoReadOnlyStorage : ICatalogReadOnlyStorage<NetExamCDB.SharedDTO.ImageInfo>
{
}
