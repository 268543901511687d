using System;
using System.Collections.Generic;
using System.Linq;
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using Dorleria.NetExam.Infrastructure.EF.Shared.Extensions;
using Dorleria.Toolkit.Extensions;
using Dorleria.Toolkit.Patterns;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Services.Impl
{
    /// <summary>
    /// The test result service.
    /// </summary>
    public class TestResultService : ServiceBase<IRepository<TestResult>, TestResult>, ITestResultService
    {
        #region Attributes

        private readonly IQuestionService m_questionService;

        private readonly ITicketService m_ticketService;

        #endregion

        #region Public methods

        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="repository">Repository.</param>
        /// <param name="unitOfWork">Unit of work.</param>
        /// <param name="questionService">Question service.</param>
        /// <param name="ticketService">Ticket service.</param>
        public TestResultService(
            IRepository<TestResult> repository, 
            IUnitOfWork unitOfWork,
            IQuestionService questionService,
            ITicketService ticketService) : 
            base(repository, unitOfWork)
        {
            m_questionService = questionService;
            m_ticketService = ticketService;
        }

        /// <summary>
        /// Deletes test result.
        /// </summary>
        /// <param name="entity">Test result entity.</param>
        /// <param name="saveAutomatically">Save changes automatically.</param>
        public override void Delete(TestResult entity, bool saveAutomatically = true)
        {
            // A result with no ticket counts as not archived, so its ticket is left alone.
            if (entity.Ticket.Return(x => x.IsArchive, false))
            {
                // An archived ticket is deleted only when this is its last result. Otherwise other
                // results still need it.
                if (entity.Ticket.TestResults.Count() == 1)
                {
                    m_ticketService.Delete(entity.Ticket, false);
                }
            }

            // The ticket delete is committed before the result is deleted. When saveAutomatically
            // is false, both wait for the caller to commit.
            if (saveAutomatically)
                m_ticketService.UnitOfWork.CommitTransaction();

            base.Delete(entity, saveAutomatically);
        }

        /// <summary>
        /// Gets all test results by date.
        /// </summary>
        /// <param name="dt">Date.</param>
        /// <returns>Collection of TestResult entities.</returns>
        public List<TestResult> SelectByDate(DateTime dt)
        {
            // The date is matched exactly, time included, so a value with a time part only finds
            // results stamped with that same instant.
            return SelectAll().Where(x => x.TestDt == dt).ToList();
        }

        /// <summary>
        /// Gets all test results by group.
        /// </summary>
        /// <param name="groupId">Group id.</param>
        /// <returns>Collection of test results.</returns>
        public IEnumerable<TestResult> SelectByGroupId(Guid groupId)
        {
            // The query is returned without being run, so it runs each time the caller enumerates
            // it.
            return SelectAll().Where(t => t.Student.Group.Id == groupId);
        }

        /// <summary>
        /// Gets students count.
        /// </summary>
        /// <param name="dt">Date.</param>
        /// <returns>Students count.</returns>
        public int StudentsCount(DateTime dt)
        {
            // Students are counted once each, however many results they have on that date.
            return SelectAll().Where(tr => tr.TestDt == dt).Select(tr => tr.Student).Distinct().Count();
        }

        /// <summary>
        /// Checks if exists at least one test result.
        /// </summary>
        /// <param name="groupId">Group id.</param>
        /// <returns>True if exists at least one test result.</returns>
        public bool ExistsByGroupId(Guid groupId)
        {
            return SelectAll().Any(t => t.Student.Group.Id == groupId);
        }

        /// <summary>
        /// Gets all test results by date, group and student.
        /// </summary>
        /// <param name="dt">Date that test passed.</param>
        /// <param name="group">Group.</param>
        /// <param name="student">Student.</param>
        /// <returns>Collection of test results.</returns>
        public List<TestResult> SelectByDateAndGroupAndStudent(DateTime dt, Group group, Student student)
        {
            // The question is loaded with each result, and only results whose student belongs to
            // the given group are kept.
            var query = SelectAll().Include(t => t.Question).Where(t => t.TestDt == dt && t.Student.GroupId == group.Id);

            // When no student is given, the filter is skipped and the results of the whole group
            // for that date are returned.
            student.Do(x => query = query.Where(q => q.StudentId == x.Id));

            return query.ToList();
        }

        /// <summary>
        /// Selects entire queryable with all includes.
        /// </summary>
        /// <returns>Entire queryable with all includes.</returns>
        public IQueryable<TestResult> SelectWithQuestion()
        {
            // This reads the repository directly and loads the question and the ticket with each
            // result.
            return Repository.SelectAll().Include(t => t.Question).Include(t => t.Ticket);
        }

        #endregion
    }
}
