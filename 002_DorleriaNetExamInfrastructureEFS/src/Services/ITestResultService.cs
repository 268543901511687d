/*
 * Test result service contract that adds lookups by date, by group, and by date, group and
 * student, along with a student count per date and a check by group. SelectWithQuestion stays an
 * IQueryable so callers can compose more filters on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Services
{
    public interface ITestResultService : IService<TestResult>
    {
        List<TestResult> SelectByDate(DateTime dt);
        IEnumerable<TestResult> SelectByGroupId(Guid groupId);

        int StudentsCount(DateTime dateTime);
        bool ExistsByGroupId(Guid groupId);

        List<TestResult> SelectByDateAndGroupAndStudent(DateTime dt, Group group, Student student);
        IQueryable<TestResult> SelectWithQuestion();
    }
}
