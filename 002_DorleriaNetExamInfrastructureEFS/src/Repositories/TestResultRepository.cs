/*
 * Repository for TestResult entities; it passes the unit of work to RepositoryBase, which supplies
 * every operation.
 */
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Repositories;

public class TestResultRepository : RepositoryBase<TestResult>
{
    #region Ctor

    public TestResultRepository(IUnitOfWork context) : base(context) { }

    #endregion
}
