using System;
using System.Collections.Generic;
using System.Linq;
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Services.Impl
{
    /// <summary>
    /// Service for student.
    /// </summary>
    public class StudentService : ServiceBase<IRepository<Student>, Student>, IStudentService
    {
        #region Attributes

        /// <summary>
        /// The result service is passed in directly, unlike the lazy services used by the question
        /// service.
        /// </summary>
        private readonly ITestResultService m_testResultService;

        #endregion

        #region Public methods

        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="repository">Repository.</param>
        /// <param name="unitOfWork">Unit of work.</param>
        /// <param name="testResultService">TestResult service.</param>
        public StudentService(
            IRepository<Student> repository, 
            IUnitOfWork unitOfWork,
            ITestResultService testResultService) 
            : base(repository, unitOfWork)
        {
            m_testResultService = testResultService;
        }

        /// <summary>
        /// Deletes student.
        /// </summary>
        /// <param name="student">Student entity.</param>
        /// <param name="saveAutomatically">Save changes automatically.</param>
        public override void Delete(Student student, bool saveAutomatically = true)
        {
            // The results are copied into a list first because each delete can change the
            // student's TestResults collection.
            foreach (var testResult in student.TestResults.ToList())
            {
                // Each result is deleted without saving, so the deletes are collected and written
                // in one commit below.
                m_testResultService.Delete(testResult, false);
            }
            // Results are committed before the student is deleted, so the student is never removed
            // while results still refer to it.
            if (saveAutomatically)
                m_testResultService.UnitOfWork.CommitTransaction();
            
            base.Delete(student, saveAutomatically);
        }

        /// <summary>
        /// Gets student codes by group id.
        /// </summary>
        /// <param name="groupId">Group id.</param>
        /// <returns>Student codes by group id.</returns>
        public List<int> GetStudentCodesByGroupId(Guid groupId)
        {
            // Distinct removes repeated codes, so the count of codes can be lower than the number
            // of students in the group.
            return SelectAll().Where(x => x.GroupId == groupId).Select(x => x.Code).Distinct().ToList();
        }

        /// <summary>
        /// Gets all students by group id.
        /// </summary>
        /// <param name="groupId">Group id.</param>
        /// <returns>Collection of students entities.</returns>
        public List<Student> SelectByGroupId(Guid groupId)
        {
            IQueryable<Student> students = SelectAll().Where(s => s.GroupId == groupId).OrderBy(s => s.Name);
            return students.ToList();
        }

        #endregion
    }
}
