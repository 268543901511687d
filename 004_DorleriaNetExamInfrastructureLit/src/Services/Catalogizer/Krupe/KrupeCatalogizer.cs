/*
 * Supplies CatalogizerBase with this product's fixed root group name, the shared theme group name,
 * the four read-only storages for groups, leaf groups, questions and images, and the mapper. It
 * overrides nothing, so all catalog behaviour comes from the base.
 */
using AutoMapper;
using Dorleria.NetExam.Infrastructure.LiteDB.Storages.Catalog.Group;
using Dorleria.NetExam.Infrastructure.LiteDB.Storages.Catalog.ImageInfo;
using Dorleria.NetExam.Infrastructure.LiteDB.Storages.Catalog.LeafGroup;
using Dorleria.NetExam.Infrastructure.LiteDB.Storages.Catalog.Question;
using JetBrains.Annotations;

namespace Dorleria.NetExam.Infrastructure.LiteDB.Services.Catalogizer.Krupe;

public class KrupeCatalogizer : CatalogizerBase
{
    /// <summary>
    /// Passed unchanged to the base as the root group name; it is the only value that sets this
    /// class apart from GibddCatalogizer.
    /// </summary>
    private const string RootGroupName = "КРУПЭ. Модуль тестирования";
    private const string ThemeRootGroupName = "Темы";

    public KrupeCatalogizer(ICatalogGroupReadOnlyStorage catalogGroupStorageReadOnly,
        ICatalogLeafGroupReadOnlyStorage catalogLeafGroupStorageReadOnly,
        ICatalogQuestionReadOnlyStorage catalogQuestionStorageReadOnly,
        ICatalogImageInfoReadOnlyStorage imageInfoStorageReadOnly,
        [UsedImplicitly] IMapper mapper)
        : base(RootGroupName, ThemeRootGroupName,
            catalogGroupStorageReadOnly,
            catalogLeafGroupStorageReadOnly,
            catalogQuestionStorageReadOnly,
            imageInfoStorageReadOnly, mapper)
    {
    }
}
