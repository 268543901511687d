/*
 * Configures the shared catalog logic for one product. The constructor forwards a fixed root group
 * name and theme group name to CatalogizerBase, together with the four read-only catalog storages
 * and the mapper. It adds no behaviour of its own.
 */
using AutoMapper;
using Dorleria.NetExam.Infrastructure.LiteDB.Storages.Catalog.Group;
using Dorleria.NetExam.Infrastructure.LiteDB.Storages.Catalog.ImageInfo;
using Dorleria.NetExam.Infrastructure.LiteDB.Storages.Catalog.LeafGroup;
using Dorleria.NetExam.Infrastructure.LiteDB.Storages.Catalog.Question;
using JetBrains.Annotations;

namespace Dorleria.NetExam.Infrastructure.LiteDB.Services.Catalogizer.Gibdd;

public class GibddCatalogizer : CatalogizerBase
{
    /// <summary>
    /// Of the two names passed to the base, only this one differs from KrupeCatalogizer; both
    /// classes use the same theme root name.
    /// </summary>
    private const string RootGroupName = "Теоретический экзамен в ГИБДД. Сетевая версия.";
    private const string ThemeRootGroupName = "Темы";

    public GibddCatalogizer(ICatalogGroupReadOnlyStorage catalogGroupStorageReadOnly, ICatalogLeafGroupReadOnlyStorage catalogLeafGroupStorageReadOnly,
        ICatalogQuestionReadOnlyStorage catalogQuestionStorageReadOnly,
        ICatalogImageInfoReadOnlyStorage imageInfoStorageReadOnly, [UsedImplicitly] IMapper mapper)
        : base(RootGroupName, ThemeRootGroupName,
            catalogGroupStorageReadOnly,
            catalogLeafGroupStorageReadOnly,
            catalogQuestionStorageReadOnly,
            imageInfoStorageReadOnly, mapper)
    {
    }
}
