using System;
using JetBrains.Annotations;

namespace Dorleria.NetExam.Infrastructure.LiteDB.Services.Catalogizer.Data;

/// <summary>
/// Represents an image in the question
/// </summary>
/// <param name="Id"> Technical identifier for the image </param>
/// <param name="StableId"> Identifier that remains stable between database updates </param>
/// <param name="LargeName"> Unique name of the image (used in the LiteDB file database) </param>
/// <param name="PreviewName"> Unique name of the preview image (used in the LiteDB file database) </param>
/// <param name="SmallName"> Unique name of the small image (used in the LiteDB file database) </param>
public record CatalogImageInfo(Guid Id, Guid StableId, string LargeName, string PreviewName, string SmallName);
