/*
 * Student service contract that adds per-group lookups returning either the students or a list of
 * integer codes.
 */
using System;
using System.Collections.Generic;

using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Services
{
    public interface IStudentService : IService<Student>
    {
        List<int> GetStudentCodesByGroupId(Guid groupId);
        List<Student> SelectByGroupId(Guid groupId);
    }
}
