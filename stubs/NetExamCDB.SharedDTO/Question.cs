// Stand-in for the catalog's record library NetExamCDB.SharedDTO: a catalog question.
using System;
using System.Collections.Generic;
using NetExamCDB.SharedDTO.Versioning;

namespace NetExamCDB.SharedDTO
{
    [CollectionName("questions")]
    public class Question : VersioningElementBase, IIdObject
    {
        public string Text { get; set; }

        public string Comment { get; set; }

        public Guid? ImageInfoId { get; set; }

        public Guid? ImageInfoStableId { get; set; }

        public List<string> Answers { get; set; }

        /// <summary>
        /// Number of the correct answer, starting from 1.
        /// </summary>
        public int CorrectAnswer { get; set; }
    }
}
