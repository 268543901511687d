/*
 * Instructor service contract that adds a bool check taking a password and a Guid.
 */
using System;

using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Services
{
    public interface IInstructorService : IService<Instructor>
    {
        bool UserExists(string password, Guid guid);
    }
}
