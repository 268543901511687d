namespace Dorleria.NetExam.Infrastructure.EF.Shared.Services.Impl
{
    using System.Collections.Generic;
    using System.Linq;
    using Common;
    using Entities;

    /// <summary>
    /// EF service implementation
    /// </summary>
    public class QuestionCategoryService : ServiceBase<IRepository<QuestionCategory>, QuestionCategory>,
        IQuestionCategoryService
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="repository">questionCategorys repository</param>
        /// <param name="unitOfWork">unit of work</param>
        public QuestionCategoryService(IRepository<QuestionCategory> repository, IUnitOfWork unitOfWork)
            : base(repository, unitOfWork)
        {
        }

        /// <summary>
        /// Returns list of question categories, ordered by ordinal number
        /// </summary>
        /// <returns>list of question categories</returns>
        public List<QuestionCategory> GetSubjectList()
        {
            // Categories come back sorted by Ordinal ascending, and the list is empty when none
            // exist.
            return SelectAll().OrderBy(item => item.Ordinal).ToList();
        }
    }
}
