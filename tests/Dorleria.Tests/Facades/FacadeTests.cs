/*
 * Two test classes. CatalogFacadeTests calls the ticket, question and image facades over a
 * TestCatalog alone, passing null for their user-database parts. UserDatabaseFacadeTests builds a
 * DataLayer over a TestCatalog's database and resolves the facades from its container. Those
 * facades read instructors' own rows from SQLite and, for images, also from the catalog. Every
 * test creates its own catalog and disposes it at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dorleria.NetExam.Infrastructure.Common.Enums;
using Dorleria.NetExam.Infrastructure.EF.Shared;
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using Dorleria.NetExam.Infrastructure.EF.Shared.Services;
using Dorleria.NetExam.Infrastructure.Facades.Image;
using Dorleria.NetExam.Infrastructure.Facades.Question;
using Dorleria.NetExam.Infrastructure.Facades.Ticket;
using Dorleria.Tests.Catalog;
using Dorleria.Tests.Support;
using Unity;
using Xunit;

namespace Dorleria.Tests.Facades
{
    /// <summary>
    /// The facades over the official catalog alone, as the program calls them; their user-database
    /// halves need SQLite and are in <see cref="UserDatabaseFacadeTests"/>.
    /// </summary>
    public class CatalogFacadeTests
    {
        [Fact]
        public async Task OfficialTicketsOfAPackComeNumberedInCatalogOrder()
        {
            using var catalog = new TestCatalog();
            // The null argument is the user-database part; the official ticket list never reaches
            // it.
            var facade = new TicketFacade(catalog.CreateCatalogizer(), null, Composition.Mapper);

            // Asks by the pack's record Id, not its StableId.
            var tickets = (await facade.GetTicketListAsync(catalog.Pack.Id)).ToList();

            Assert.Equal(new[] { catalog.Ticket1.Id, catalog.Ticket2.Id }, tickets.Select(x => x.Id));
            // OriginalNum is each ticket's position in the ticket group's list: Ticket1 first
            // gives 0, Ticket2 next gives 1.
            Assert.Equal(new int?[] { 0, 1 }, tickets.Select(x => x.OriginalNum));
        }

        [Fact]
        public async Task QuestionsOfAnOfficialTicketMarkTheRightAnswerFromItsOneBasedNumber()
        {
            using var catalog = new TestCatalog();
            var facade = new QuestionFacade(catalog.CreateCatalogizer(), Composition.Mapper, null);

            var questions = (await facade.GetQuestionListByTicketIdAsync(catalog.Ticket1.Id)).ToList();

            // Ticket1 lists the stable ids of Q1 and Q2. The current Q1 record comes back, not
            // Q1Replaced, which shares its stable id.
            Assert.Equal(new[] { "Q1", "Q2" }, questions.Select(x => x.Text));
            Assert.Equal(new int?[] { 0, 1 }, questions.Select(x => x.OriginalNum));
            Assert.Equal(catalog.Picture.Id, questions[0].ImageId);
            // The answers are numbered from 0 by their position in the catalog question's list.
            Assert.Equal(new[] { 0, 1, 2 }, questions[0].Answers.Select(x => x.OrdinalNumber));
            // Q1's CorrectAnswer is 2 counted from 1, so only the answer at index 1 is marked
            // right.
            Assert.Equal(new[] { false, true, false }, questions[0].Answers.Select(x => x.IsCorrect));
            // The synchronous call must return the same questions in the same order as the async
            // one.
            Assert.Equal(questions.Select(x => x.Id), facade.GetQuestionListByTicketId(catalog.Ticket1.Id).Select(x => x.Id));
        }

        [Fact]
        public async Task ImageLibraryGetsTheThemesAndThePicturesOfATheme()
        {
            using var catalog = new TestCatalog();
            var facade = new ImageFacade(null, null, catalog.CreateCatalogizer(), null, Composition.Mapper);

            var themes = await facade.GetImageThemeListAsync();

            // The themes come in the pack's order, the one the themes group shares.
            Assert.Equal(new[] { catalog.Theme1.Name, catalog.Theme2.Name }, themes.Select(x => x.Name));
            // Theme1 holds Q1, which carries Picture, and Q4, which has none. Theme2 holds Q2 and
            // Q3, which have no picture, so its list is empty.
            Assert.Equal(new[] { catalog.Picture.Id }, facade.GetImageIdListByThemeId(catalog.Theme1.Id));
            Assert.Empty(facade.GetImageIdListByThemeId(catalog.Theme2.Id));
        }
    }

    [Collection(SqliteCollection.Name)]
    public class UserDatabaseFacadeTests
    {
        [SqliteFact]
        public void EveryContractDalInitializerRegistersResolvesOverOneUnitOfWork()
        {
            using var catalog = new TestCatalog();
            // The DataLayer opens the SQLite user database and is given the catalog's database
            // instance.
            using var data = new DataLayer(catalog.Database);

            foreach (var registration in data.Container.Registrations)
            {
                // Resolving every registered contract proves that each one's dependencies are
                // registered too.
                Assert.NotNull(data.Container.Resolve(registration.RegisteredType));
            }

            // The repositories, the services and the version service must all work on the one
            // UnitOfWork instance and its database.
            Assert.Same(data.UnitOfWork, data.Groups.UnitOfWork);
            Assert.Same(data.UnitOfWork, data.Container.Resolve<IService<IRepository<Ticket, Guid>, Ticket, Guid>>().UnitOfWork);
            Assert.Same(data.UnitOfWork.Database, data.Container.Resolve<IDbVersionService>().Database);
        }

        [SqliteFact]
        public async Task InstructorsOwnTicketsComeMarkedCustomAllOrOfOneCategory()
        {
            var instructor = Guid.NewGuid();
            var first = new TicketCategory { Id = Guid.NewGuid(), Name = "F" + Guid.NewGuid().ToString("N").Substring(0, 8) };
            var second = new TicketCategory { Id = Guid.NewGuid(), Name = "S" + Guid.NewGuid().ToString("N").Substring(0, 8) };
            using var catalog = new TestCatalog();
            using var data = new DataLayer(catalog.Database);
            data.Categories.BatchInsert(new[] { first, second });
            // Of the four tickets, only the first two should come back: the archived one and the
            // read-only result copy are left out.
            data.Tickets.BatchInsert(new[]
            {
                new Ticket { Id = Guid.NewGuid(), Name = "own 1", CategoryId = first.Id, InstructorsId = instructor },
                new Ticket { Id = Guid.NewGuid(), Name = "own 2", CategoryId = second.Id, InstructorsId = instructor },
                new Ticket { Id = Guid.NewGuid(), Name = "archived", CategoryId = first.Id, InstructorsId = instructor, IsArchive = true },
                new Ticket { Id = Guid.NewGuid(), Name = "result copy", CategoryId = first.Id, InstructorsId = instructor, IsReadOnly = true }
            });
            var facade = data.Container.Resolve<ITicketFacade>();

            var all = (await facade.GetUserTicketListAsync(instructor)).ToList();
            Assert.Equal(new[] { "own 1", "own 2" }, all.Select(x => x.Name).OrderBy(x => x));
            // A returned ticket is custom because it is not read-only; see MappingTests.
            Assert.All(all, x => Assert.True(x.IsCustom));
            // Filtering by the first category's name leaves "own 1". An empty category name
            // filters nothing, so both own tickets remain.
            Assert.Equal(new[] { "own 1" }, (await facade.GetUserTicketListAsync(first.Name, instructor)).Select(x => x.Name));
            Assert.Equal(2, (await facade.GetUserTicketListAsync("", instructor)).Count());
        }

        [SqliteFact]
        public async Task QuestionsOfAnOwnTicketComeInOrderWithoutTheArchivedOnes()
        {
            var ticket = Guid.NewGuid();
            // "second" is inserted first and its answers out of order, so the ordering seen on
            // reading comes from OriginalNum and OrdinalNumber, not from insertion order.
            var second = new Question { Id = Guid.NewGuid(), Text = "second", TicketId = ticket, OriginalNum = 1 };
            second.Answers.Add(new Answer { Id = Guid.NewGuid(), Text = "y", OrdinalNumber = 1, IsCorrect = true });
            second.Answers.Add(new Answer { Id = Guid.NewGuid(), Text = "x", OrdinalNumber = 0 });
            using var catalog = new TestCatalog();
            using (var data = new DataLayer(catalog.Database))
            {
                data.Questions.BatchInsert(new[]
                {
                    second,
                    new Question { Id = Guid.NewGuid(), Text = "first", TicketId = ticket, OriginalNum = 0 },
                    new Question { Id = Guid.NewGuid(), Text = "old", TicketId = ticket, OriginalNum = 0, IsArchive = true }
                });
            }

            // A second DataLayer reads the rows back from the database rather than the instances
            // the first one inserted.
            using (var data = new DataLayer(catalog.Database))
            {
                var questions = (await data.Container.Resolve<IQuestionFacade>().GetQuestionListByTicketIdAsync(ticket, true)).ToList();

                // Sorted by OriginalNum and without the archived "old" question, which also has
                // OriginalNum 0.
                Assert.Equal(new[] { "first", "second" }, questions.Select(x => x.Text));
                Assert.Equal(new[] { "x", "y" }, questions[1].Answers.Select(x => x.Text));
                Assert.Equal(new[] { false, true }, questions[1].Answers.Select(x => x.IsCorrect));
            }
        }

        [SqliteFact]
        public async Task UserImageComesFirstAndTheCatalogsOtherwise()
        {
            using var catalog = new TestCatalog();
            using var data = new DataLayer(catalog.Database);
            var own = new Image { Id = Guid.NewGuid(), BigImage = new byte[] { 1 }, SmallImage = new byte[] { 2 }, IsUserOwner = true };
            data.Images.Insert(own);
            var facade = data.Container.Resolve<IImageFacade>();

            // The assertions pair the type names: Full and Big give BigImage, Short gives
            // SmallImage.
            Assert.Equal(own.BigImage, await facade.GetImageAsync(own.Id, EImageType.Full));
            Assert.Equal(own.SmallImage, facade.GetImage(own.Id, EImageType.Short));
            // Picture's id has no user image row, so its bytes come from the catalog file uploaded
            // under $images, and the preview from $previews.
            Assert.Equal(TestCatalog.LargeBytes, facade.GetImage(catalog.Picture.Id, EImageType.BigImage));
            Assert.Equal(TestCatalog.PreviewBytes, await facade.GetImageAsync(catalog.Picture.Id, EImageType.Small));
            // An id in neither database gives null rather than an exception.
            Assert.Null(await facade.GetImageAsync(Guid.NewGuid(), EImageType.Big));
        }
    }
}
