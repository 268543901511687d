/*
 * Reads Question documents from the catalog, adding nothing to the generic lookups.
 */
namespace Dorleria.NetExam.Infrastructure.LiteDB.Storages.Catalog.Question;

public interface ICatalogQuestionReadOnlyStorage : ICatalogReadOnlyStorage<NetExamCDB.SharedDTO.Question>
{
}
