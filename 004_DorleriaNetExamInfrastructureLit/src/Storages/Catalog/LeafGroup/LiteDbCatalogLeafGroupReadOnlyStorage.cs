/*
 * Gives read access to catalog leaf groups; every query behaviour comes from the shared catalog
 * read-only storage base class.
 */
using Dorleria.NetExam.Infrastructure.LiteDB.LiteDb;
using NetExamCDB.SharedDTO;

namespace Dorleria.NetExam.Infrastructure.LiteDB.Storages.Catalog.LeafGroup;

public class LiteDbCatalogLeafGroupReadOnlyStorage
	: LiteDbCatalogReadOnlyStorage<NetExamCDB.SharedDTO.LeafGroup>, ICatalogLeafGroupReadOnlyStorage
{
	public LiteDbCatalogLeafGroupReadOnlyStorage(ILiteDbDatabase database)
		: base(database)
	{
	}
}
