/*
 * Service contract for instructor-to-group link entities that adds deletion by group id.
 */
using System;

using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Services
{
    public interface IInstructorsToGroupsLinkService : IService<InstructorsToGroupsLink>
    {
        void DeleteByGroupId(Guid groupId);
    }
}
