/*
 * Ticket service contract that adds instructor-scoped queries, some narrowed by ticket name and
 * category name. Methods returning IQueryable leave further filtering and execution to the caller,
 * the Exists method gives a bool, and DeleteSafe is a separate delete path.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Services
{
    public interface ITicketService : IService<Ticket>
    {
        IQueryable<Ticket> SelectByInstructorId(Guid instructorId);
        bool ExistsByInstructorIdAndNameAndCategoryName(Guid instructorId, string name, string categoryName);
        IQueryable<Ticket> SelectByInstructorIdAndTicketNameAndCategoryName(Guid instructorId, string name, string categoryName);
        IEnumerable<Ticket> SelectByInstructorIdAndCategoryName(Guid instructorId, string categoryPackName);
        void DeleteSafe(Ticket ticket);
    }
}
