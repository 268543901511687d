// Stand-in for the catalog's record library NetExamCDB.SharedDTO: a catalog group (root, category pack, ticket group).
using System;
using System.Collections.Generic;
using NetExamCDB.SharedDTO.Versioning;

namespace NetExamCDB.SharedDTO
{
    [CollectionName("groups")]
    public class Group : VersioningElementBase, IIdObject
    {
        public string Name { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Stable ids of the child groups.
        /// </summary>
        public List<Guid> ChildGroups { get; set; }

        /// <summary>
        /// Stable ids of the child leaf groups.
        /// </summary>
        public List<Guid> ChildLeafGroups { get; set; }
    }
}
