/*
 * Checks that CategoryMapper, built over the user database's category repository, returns the name
 * of a stored category by its id and null for an id with no row.
 */
using System;
using Dorleria.IA_Testing;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using Dorleria.Tests.Support;
using Xunit;

namespace Dorleria.Tests.Categories
{
    [Collection(SqliteCollection.Name)]
    public class CategoryMapperTests
    {
        [SqliteFact]
        public void NameOfAnIdNotYetCachedIsLookedUp()
        {
            // The random suffix gives a name that no other row in the SQLite database uses.
            var category = new TicketCategory { Id = Guid.NewGuid(), Name = "C" + Guid.NewGuid().ToString("N").Substring(0, 8), OrdinalNum = 7 };
            using (var data = new DataLayer())
            {
                data.Categories.Insert(category);
                var mapper = new CategoryMapper(data.Categories);

                Assert.Equal(category.Name, mapper.GetCategoryName(category.Id));
                Assert.Null(mapper.GetCategoryName(Guid.NewGuid()));
            }
        }
    }
}
