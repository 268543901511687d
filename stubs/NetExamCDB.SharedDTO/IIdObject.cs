// Stand-in for the catalog's record library NetExamCDB.SharedDTO (not served by any registry): a document with an id.
using System;

namespace NetExamCDB.SharedDTO
{
    public interface IIdObject
    {
        Guid Id { get; }
    }
}
