// Stand-in for the catalog's record library NetExamCDB.SharedDTO: the file names of one catalog picture.
using NetExamCDB.SharedDTO.Versioning;

namespace NetExamCDB.SharedDTO
{
    /// <summary>
    /// The names are ids in the catalog's file storage.
    /// </summary>
    [CollectionName("image_infos")]
    public class ImageInfo : VersioningElementBase, IIdObject
    {
        public string LargeName { get; set; }

        public string PreviewName { get; set; }

        public string SmallName { get; set; }
    }
}
