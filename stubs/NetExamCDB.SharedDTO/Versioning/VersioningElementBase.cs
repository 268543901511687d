// Stand-in for the catalog's record library NetExamCDB.SharedDTO: a versioned catalog document.
using System;

namespace NetExamCDB.SharedDTO.Versioning
{
    /// <summary>
    /// Every version of an element has its own Id and shares the StableId; the current version is
    /// the one with no ReplacedById.
    /// </summary>
    public abstract class VersioningElementBase
    {
        public Guid Id { get; set; }

        public Guid StableId { get; set; }

        /// <summary>
        /// Id of the version that replaced this one; null for the current version.
        /// </summary>
        public Guid? ReplacedById { get; set; }
    }
}
