using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace Dorleria.NetExam.Infrastructure.LiteDB.Services.Catalogizer.Data;

/// <summary>
/// Represents a group of categories or subcategories in the catalog
/// </summary>
/// <param name="Id"> Technical identifier for the category </param>
/// <param name="StableId"> Identifier that remains stable between database updates </param>
/// <param name="Name"> Name of the category </param>
/// <param name="Description"> Description of the category </param>
/// <param name="ChildGroups"> List of child categories </param>
/// <param name="ChildLeafGroups"> List of child final categories </param>
public record CatalogGroup(
    Guid Id,
    Guid StableId,
    string Name,
    string Description,
    IReadOnlyList<Guid> ChildGroups,
    IReadOnlyList<Guid> ChildLeafGroups);
