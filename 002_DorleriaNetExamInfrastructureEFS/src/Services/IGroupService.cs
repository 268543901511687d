/*
 * Group service contract that adds lookups by instructor, by student, and by instructor, name and
 * ticket category together. It also adds a name generator taking a prefix and DeleteSafe as a
 * second delete path.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Services
{
    public interface IGroupService : IService<Group>
    {
        void DeleteSafe(Group entity);

        IEnumerable<Group> GetGroupsByInstructor(Guid instructorId);
        Group GetGroupByStudentId(Guid studentId);

        string GenerateGroupName(string prefix);

        IQueryable<Group> SelectByInstructorIdAndNameAndTicketCategoryId(Guid instructorId, string name, Guid categoryId);
    }
}
