using System;

namespace Dorleria.NetExam.Infrastructure.LiteDB.Exceptions;

/// <summary>
/// A write broke a unique index of the collection.
/// </summary>
public class DuplicateKeyException : Exception
{
    public DuplicateKeyException(string key, string value, string innerExceptionMessage)
        : base($"Duplicate value '{value}' in unique index '{key}': {innerExceptionMessage}")
    {
    }
}
