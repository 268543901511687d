namespace Dorleria.NetExam.Infrastructure.EF.Shared.Services.Impl
{
    using System;
    using System.Linq;
    using Common;
    using Entities;

    /// <summary>
    /// InstructorsToGroupsLink entity service implementation
    /// </summary>
    public class InstructorsToGroupsLinkService : ServiceBase<IRepository<InstructorsToGroupsLink>, InstructorsToGroupsLink>, IInstructorsToGroupsLinkService
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="repository">InstructorsToGroupsLink repository</param>
        /// <param name="unitOfWork">unit of work</param>
        public InstructorsToGroupsLinkService(IRepository<InstructorsToGroupsLink> repository, IUnitOfWork unitOfWork)
            : base(repository, unitOfWork)
        {
        }

        /// <summary>
        /// Deletes InstructorsToGroupsLinks with given GroupId
        /// </summary>
        /// <param name="groupId">id of group, whose instductors should be deleted</param>
        public void DeleteByGroupId(Guid groupId)
        {
            // Links are materialized before deletion so the query is not enumerated while entities
            // are being removed.
            foreach (var instructorsToGroupsLink in SelectAll().Where(x => x.GroupsId == groupId).ToList())
            {
                // Each link is deleted one at a time; a group with no links leaves nothing to
                // delete.
                Delete(instructorsToGroupsLink);
            }
        }
    }
}
