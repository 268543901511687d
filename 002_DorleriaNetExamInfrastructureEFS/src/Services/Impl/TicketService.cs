/*
 * Queries and deletes tickets for instructors. Each select starts from SelectAll, eager-loads
 * Questions and TestResults through the Guid Include overload, then filters by instructor, name or
 * category. DeleteSafe archives a ticket that test results still reference and deletes it
 * otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using Dorleria.NetExam.Infrastructure.EF.Shared.Extensions;
using Dorleria.Toolkit.Annotations;
using Dorleria.Toolkit.Patterns;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Services.Impl;

[UsedImplicitly]
public class TicketService : ServiceBase<IRepository<Ticket>, Ticket>, ITicketService
{
    /// <summary>
    /// Each factory runs only on the first Value access, so constructing TicketService creates
    /// neither service; only DeleteSafe uses them.
    /// </summary>
    private readonly Lazy<ITestResultService> m_testResultService;
    private readonly Lazy<IQuestionService> m_questionService;

    public TicketService(IRepository<Ticket> repository, IUnitOfWork unitOfWork,
        IFactory<ITestResultService> testResultServiceFactory,
        IFactory<IQuestionService> questionServiceFactory) : base(repository, unitOfWork)
    {
        m_testResultService = new Lazy<ITestResultService>(testResultServiceFactory.Create);
        m_questionService = new Lazy<IQuestionService>(questionServiceFactory.Create);
    }

    /// <summary>
    /// Returns an unexecuted query on exact names and owner; archived and read-only tickets are not
    /// excluded.
    /// </summary>
    public IQueryable<Ticket> SelectByInstructorIdAndTicketNameAndCategoryName(Guid instructorId, string name,
        string categoryName) =>
        SelectAll()
            .Include(ticket => ticket.Questions)
            .Include(ticket => ticket.TestResults)
            .Where(x => x.TicketCategory.Name == categoryName && x.Name == name && x.InstructorsId == instructorId);

    /// <summary>
    /// Runs at once through ToList. For instructor A, tickets owned by A and unowned tickets in the
    /// category are returned, and archived or read-only ones are dropped.
    /// </summary>
    public IEnumerable<Ticket> SelectByInstructorIdAndCategoryName(Guid instructorId, string categoryPackName) =>
        SelectAll()
            .Include(ticket => ticket.Questions)
            .Include(ticket => ticket.TestResults)
            .Where(ticket => ticket.TicketCategory.Name == categoryPackName &&
                             (ticket.InstructorsId == instructorId || ticket.InstructorsId == null) &&
                             !ticket.IsArchive && !ticket.IsReadOnly).ToList();

    /// <summary>
    /// Only tickets owned by the instructor match, archived ones included; unowned tickets do not.
    /// </summary>
    public IQueryable<Ticket> SelectByInstructorId(Guid instructorId) =>
        SelectAll()
            .Include(ticket => ticket.Questions)
            .Include(ticket => ticket.TestResults)
            .Where(x => x.InstructorsId == instructorId);

    public bool ExistsByInstructorIdAndNameAndCategoryName(Guid instructorId, string name, string categoryName) =>
        SelectByInstructorIdAndTicketNameAndCategoryName(instructorId, name, categoryName).Any();

    /// <summary>
    /// If any test result references the ticket, the ticket and its questions are archived and
    /// committed. Otherwise the questions are deleted first, since they point at the ticket through
    /// TicketId.
    /// </summary>
    public void DeleteSafe(Ticket ticket)
    {
        if (m_testResultService.Value.SelectAll().Any(a => a.TicketId == ticket.Id))
        {
            ticket.IsArchive = true;
            // Only questions loaded into ticket.Questions are archived.
            foreach (var question in ticket.Questions)
            {
                question.IsArchive = true;
            }

            UnitOfWork.CommitTransaction();
        }
        else
        {
            m_questionService.Value.DeleteAll(ticket.Questions, true);
            Delete(ticket, true);
        }
    }
}
