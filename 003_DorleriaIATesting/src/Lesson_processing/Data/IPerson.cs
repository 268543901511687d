/*
 * Identifies a person by a Guid Id and a display Name.
 */
using System;

namespace Dorleria.IA_Testing.Lesson_processing.Data
{
    public interface IPerson
    {
        Guid Id { get; }
        string Name { get; }
    }
}
