using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace Dorleria.NetExam.Infrastructure.LiteDB.Services.Catalogizer.Data;

/// <summary>
/// Represents a group of questions
/// </summary>
/// <param name="Id"> Technical identifier for the category </param>
/// <param name="StableId"> Identifier that remains stable between database updates </param>
/// <param name="Name"> Name of the category </param>
/// <param name="Description"> Description of the category </param>
/// <param name="QuestionList"> List of questions in the category </param>
public record CatalogLeafGroup(
    IReadOnlyList<Guid>? QuestionList = null, string? Description = null, Guid StableId = default,
    Guid Id = default,
    string? Name = null, IReadOnlyList<Guid>? TransportCategoryPackIdList = null)
{
    /// <summary>
    /// Identifiers of TransportCategoryPack existing in the transport group of the current parent 
    /// </summary>
    public IReadOnlyList<Guid>? TransportCategoryPackIdList { get; set; } = TransportCategoryPackIdList;
}
