/*
 * Exposes the catalog's image info records through the shared catalog read-only storage, adding no
 * behavior of its own beyond choosing that record type.
 */
using Dorleria.NetExam.Infrastructure.LiteDB.LiteDb;
using NetExamCDB.SharedDTO;

namespace Dorleria.NetExam.Infrastructure.LiteDB.Storages.Catalog.ImageInfo;

public class LiteDbCatalogImageInfoReadOnlyStorage
	: LiteDbCatalogReadOnlyStorage<NetExamCDB.SharedDTO.ImageInfo>, ICatalogImageInfoReadOnlyStorage
{
	public LiteDbCatalogImageInfoReadOnlyStorage(ILiteDbDatabase database)
		: base(database)
	{
	}
}
