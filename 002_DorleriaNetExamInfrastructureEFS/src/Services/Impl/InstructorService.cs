namespace Dorleria.NetExam.Infrastructure.EF.Shared.Services.Impl
{
    using System.Linq;
    using Common;
    using Entities;
    using System;

    /// <summary>
    /// service implementation
    /// </summary>
    public class InstructorService : ServiceBase<IRepository<Instructor>, Instructor>, IInstructorService
    {
        /// <summary>
        /// realization of constructor
        /// </summary>
        /// <param name="repository">items repository</param>
        /// <param name="unitOfWork">unit of work</param>
        public InstructorService(IRepository<Instructor> repository, IUnitOfWork unitOfWork)
            :base(repository, unitOfWork)
        {
        }

        /// <summary>
        /// Selects all items, from repository
        /// </summary>
        /// <returns>all instructors</returns>
        public override IQueryable<Instructor> SelectAll()
        {
            // Every query on instructors, including those from other services, comes sorted by
            // nick ignoring case.
            return (from item in base.SelectAll()
                    orderby item.Nick.ToUpper()
                    select item);
        }

        /// <summary>
        /// Returns value indicating whether user exists or not for given user name and session id
        /// </summary>
        /// <param name="login">user name</param>
        /// <param name="guid">session id</param>
        /// <returns>value indicating whether user exists or not for given user name and session id</returns>
        public bool UserExists(string login, Guid guid)
        {
            // Login comparison ignores surrounding spaces and case on both sides; a null login
            // throws here.
            login = login.Trim().ToUpper();
            // The instructor with the given id is excluded, so a user renaming to their own nick
            // is not counted as a duplicate.
            return SelectAll().Any(u => u.Nick.Trim().ToUpper() == login && guid != u.Id);
        }
    }
}
