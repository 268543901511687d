// Stand-in for the catalog's record library NetExamCDB.SharedDTO: a ticket or theme.
using System;
using System.Collections.Generic;
using NetExamCDB.SharedDTO.Versioning;

namespace NetExamCDB.SharedDTO
{
    [CollectionName("leaf_groups")]
    public class LeafGroup : VersioningElementBase, IIdObject
    {
        public string Name { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Stable ids of the questions, in order.
        /// </summary>
        public List<Guid> QuestionList { get; set; }
    }
}
