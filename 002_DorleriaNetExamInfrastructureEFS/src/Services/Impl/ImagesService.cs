namespace Dorleria.NetExam.Infrastructure.EF.Shared.Services.Impl
{
    using Common;
    using Entities;
    using Extensions;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;

    /// <summary>
    /// Images service
    /// </summary>
    public class ImagesService : ServiceBase<IRepository<Image>, Image>, IImagesService
    {
        private readonly ImageMappingService m_mappingService;

        /// <summary>
        /// Constructs images service using given repository
        /// </summary>
        /// <param name="repository">repository to use</param>
        /// <param name="imageMappings">mapping repository</param>
        /// <param name="unitOfWork">unit of work</param>
        public ImagesService(IRepository<Image> repository, IRepository<ImageMapping> imageMappings, IUnitOfWork unitOfWork)
            :base(repository, unitOfWork)
        {
            m_mappingService = new ImageMappingService(imageMappings, unitOfWork);
        }

        #region IImagesService Members

        /// <summary>
        /// Loads small images
        /// </summary>
        /// <param name="imagesToLoad">ids of images to load</param>
        /// <returns>list of loaded images</returns>
        public IEnumerable<Tuple<Guid, byte[]>> LoadSmallImages(IEnumerable<Guid> imagesToLoad)
        {
            // The ids are materialized once so that Contains becomes a single IN list in SQL
            // rather than enumerating the caller's sequence again.
            imagesToLoad = imagesToLoad.ToList();

            // Only Id and SmallImage are projected so the other image columns are not loaded; the
            // tuples are built after AsEnumerable because LINQ to Entities cannot translate
            // Tuple.Create.
            return (from item 
                    in SelectAll().Where(item => imagesToLoad.Contains(item.Id)) 
                    select new { item.Id, item.SmallImage })
                    .AsEnumerable()
                    .Select(x => Tuple.Create(x.Id, x.SmallImage))
                    .ToList();
        }

        /// <summary>
        /// Inserts image, generating id in that way
        /// </summary>
        /// <param name="entity">object to insert</param>
        /// <param name="saveAutomatically">
        /// A value indicating whether context should be saved to database after operation
        /// </param>
        /// <returns>id of inserted object</returns>
        public override Guid Insert(Image entity, bool saveAutomatically = true)
        {
            // The id produced by the base insert is also written back onto the entity, so the
            // caller's object holds it.
            return entity.Id = base.Insert(entity, saveAutomatically);
        }

        /// <summary>
        /// Gets image by its name
        /// </summary>
        /// <param name="name">the name of the image to find</param>
        /// <returns>image found (or null if no such image is found)</returns>
        public Image GetByName(string name)
        {
            Image result = SelectAll().FirstOrDefault(i => i.Name == name);
            if (result == null)
            {
                // On a miss the name is looked up again through the mapping table; if no mapping
                // exists the name becomes null and the second query returns null.
                name = m_mappingService.GetMapping(name);
                result = SelectAll().FirstOrDefault(i => i.Name == name);
            }
            
            return result;
        }

        /// <summary>
        /// Returns images by given names
        /// </summary>
        /// <param name="nameList">list of required image names (actual image names, not source ones)</param>
        /// <returns>list of selected images</returns>
        public IEnumerable<Image> GetByNames(IEnumerable<string> nameList)
        {
            var images = SelectAll().Where(i => nameList.Contains(i.Name)).ToList();

            // Names are compared exactly against those already found; only the missing ones go
            // through the mapping.
            var imagesNotFound = nameList.Where(n => images.All(i => i.Name != n)).ToList();
            if (imagesNotFound.Any())
            {
                // Names without a mapping turn into null entries in this list.
                var imagesNotFoundList = imagesNotFound.Select(name => m_mappingService.GetMapping(name)).ToList();

                images.AddRange(SelectAll().Where(i => imagesNotFoundList.Contains(i.Name)));
            }

            return images;
        }

        #endregion
    }
}
