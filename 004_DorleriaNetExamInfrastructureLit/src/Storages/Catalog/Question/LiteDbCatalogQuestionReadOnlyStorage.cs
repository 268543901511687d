/*
 * Gives read access to catalog questions; every query behaviour comes from the shared catalog
 * read-only storage base class.
 */
using Dorleria.NetExam.Infrastructure.LiteDB.LiteDb;
using NetExamCDB.SharedDTO;

namespace Dorleria.NetExam.Infrastructure.LiteDB.Storages.Catalog.Question;

public class LiteDbCatalogQuestionReadOnlyStorage
	: LiteDbCatalogReadOnlyStorage<NetExamCDB.SharedDTO.Question>, ICatalogQuestionReadOnlyStorage
{
	public LiteDbCatalogQuestionReadOnlyStorage(ILiteDbDatabase database)
		: base(database)
	{
	}
}
