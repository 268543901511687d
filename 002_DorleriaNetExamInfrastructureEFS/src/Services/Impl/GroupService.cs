namespace Dorleria.NetExam.Infrastructure.EF.Shared.Services.Impl
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Common;
    using Entities;
    using Extensions;
    using Dorleria.Toolkit.Extensions;

    /// <summary>
    /// EF service implementation
    /// </summary>
    public class GroupService : ServiceBase<IRepository<Group>, Group>, IGroupService
    {
        private readonly IInstructorService m_instructorService;
        private readonly IStudentService m_studentService;
        private readonly IInstructorsToGroupsLinkService m_instructorsToGroupsLinkService;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="repository">groups repository</param>
        /// <param name="unitOfWork">unit of work</param>
        /// <param name="studentService">students service</param>
        /// <param name="instructorService">instructors service</param>
        /// <param name="instructorsToGroupsLinkService">instructors to groups link service</param>
        public GroupService(IRepository<Group> repository, IUnitOfWork unitOfWork, IStudentService studentService, IInstructorService instructorService, IInstructorsToGroupsLinkService instructorsToGroupsLinkService)
            : base(repository, unitOfWork)
        {
            m_instructorService = instructorService;
            m_studentService = studentService;
            m_instructorsToGroupsLinkService = instructorsToGroupsLinkService;
        }

        /// <summary>
        /// Deletes group, deletes all linked students before
        /// </summary>
        /// <param name="entity">object to delete</param>
        public void DeleteSafe(Group entity)
        {
            // ToList takes a copy first, because deleting students while enumerating the live
            // collection would change it during the loop.
            foreach (var student in entity.Students.ToList())
            {
                m_studentService.Delete(student);
            }

            // Students and instructor links are removed before the group itself, so no row is left
            // pointing at a deleted group.
            m_instructorsToGroupsLinkService.DeleteByGroupId(entity.Id);

            Delete(entity);
        }

        /// <summary>
        /// Returns list of groups, belonging to given instructor
        /// </summary>
        /// <param name="instructorId">id of instructor, whose groups should be found</param>
        /// <returns>list of found groups</returns>
        public IEnumerable<Group> GetGroupsByInstructor(Guid instructorId)
        {
            // Groups come ordered by category ordinal, then by name ignoring case.
            return SelectAll().Include(it => it.TicketCategory).Include(it => it.InstructorsToGroupsLinks).
                Where(g => g.InstructorsToGroupsLinks.Any(i => i.InstructorsId == instructorId)).
                OrderBy(o => o.TicketCategory.OrdinalNum).ThenBy(o => o.Name.ToUpper()).ToList();
        }

        /// <summary>
        /// Returns group, which includes student with given id
        /// </summary>
        /// <param name="studentId">student id</param>
        /// <returns>group (null if no such group exists)</returns>
        public Group GetGroupByStudentId(Guid studentId)
        {
            // Return yields null when no student has this id instead of dereferencing it.
            return m_studentService.Get(studentId).Return(x => x.Group, null);
        }

        /// <summary>
        /// Generates unused group name
        /// </summary>
        /// <param name="prefix">prefix, which is added to group name numerator</param>
        /// <returns>unused group name</returns>
        public string GenerateGroupName(string prefix)
        {
            // All existing names are loaded once and the numbers are then checked in memory,
            // avoiding a query for each candidate.
            var nameNumbers = SelectAll().Select(x => x.Name).Distinct().ToList();
            var i = 1;
            while (true)
            {
                // Numbering starts at 1 and takes the first gap, e.g. with "G1" and "G3" present
                // and prefix "G" the result is "G2".
                var name = prefix + i;
                if (!nameNumbers.Contains(name))
                {
                    return name;
                }
                i++;
            }
        }

        /// <summary>
        /// Selects groups using given parameters
        /// </summary>
        /// <param name="instructorId">instructor id</param>
        /// <param name="groupName">group name</param>
        /// <param name="categoryId">category id</param>
        /// <returns>selected groups</returns>
        public IQueryable<Group> SelectByInstructorIdAndNameAndTicketCategoryId(Guid instructorId, string groupName, Guid categoryId)
        {
            // The query stays deferred, so callers can add filters before it runs.
            return SelectAll().Where(g => g.InstructorsToGroupsLinks.Any(i => i.InstructorsId == instructorId)
                && g.Name == groupName && g.TicketCategoriesId == categoryId);
        }
    }
}
