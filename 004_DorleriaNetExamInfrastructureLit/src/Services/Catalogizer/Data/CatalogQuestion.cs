using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;

namespace Dorleria.NetExam.Infrastructure.LiteDB.Services.Catalogizer.Data;

/// <summary>
/// Represents a question in the catalog
/// </summary>
/// <param name="Id"> Technical identifier for the category </param>
/// <param name="StableId"> Identifier that remains stable between database updates </param>
/// <param name="Text"> Text of the question </param>
/// <param name="Comment"> Comment to the question </param>
/// <param name="ImageInfoId"> Technical identifier for the image with which the question starts </param>
/// <param name="ImageInfoStableId"> Identifier that remains stable between database updates to the question image </param>
/// <param name="Answers"> List of answers </param>
/// <param name="CorrectAnswer"> The number of the correct question, starting from 1 </param>
public record CatalogQuestion(
    Guid Id,
    Guid StableId,
    string Text,
    string? Comment,
    Guid? ImageInfoId,
    Guid? ImageInfoStableId,
    IReadOnlyList<string> Answers,
    int CorrectAnswer);
