namespace Dorleria.NetExam.Infrastructure.EF.Shared.Services.Impl
{
    using Common;
    using Entities;
    using Dorleria.Toolkit.Extensions;
    using System.Linq;

    /// <summary>
    /// Image mapping service
    /// </summary>
    internal class ImageMappingService : ServiceBase<IRepository<ImageMapping>, ImageMapping>
    {
        /// <summary>
        /// Constructs service using given repository and unit of work
        /// </summary>
        /// <param name="repository">repository to use</param>
        /// <param name="unitOfWork">unit of work to use</param>
        public ImageMappingService(IRepository<ImageMapping> repository, IUnitOfWork unitOfWork)
            : base(repository, unitOfWork)
        {

        }

        /// <summary>
        /// Gets mapping for given source name
        /// </summary>
        /// <param name="name">image name</param>
        /// <returns>target name or null</returns>
        internal string GetMapping(string name)
        {
            // When no mapping exists FirstOrDefault gives null and Return turns it into a null
            // name instead of throwing.
            return this.FirstOrDefault(x => x.SourceFileName == name).Return(x => x.TargetFileName, default(string));
        }
    }
}
