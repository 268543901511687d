/*
 * Checks the catalog read side against LiteDB files: one test runs the program's container over a
 * copy of the shipped database, and the others build a small catalog with TestCatalog and read it
 * through the group storage, the catalogizer and the image service. Each test owns its file and
 * releases it at the end of its block, so no state passes between tests. The expected names, ids
 * and counts are those of the data held by the shipped file or by TestCatalog.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Dorleria.NetExam.Common;
using Dorleria.NetExam.Infrastructure.Common.Enums;
using Dorleria.NetExam.Infrastructure.LiteDB.Services.Catalogizer;
using Dorleria.NetExam.Infrastructure.LiteDB.Services.Image;
using Dorleria.NetExam.Infrastructure.LiteDB.Services.Secret;
using Dorleria.NetExam.Infrastructure.LiteDB.Storages.Catalog.Group;
using Dorleria.NetExam.Infrastructure.LiteDB.Storages.Catalog.Image;
using Dorleria.Tests.Support;
using LiteDB;
using Unity;
using Xunit;

namespace Dorleria.Tests.Catalog
{
    public class CatalogTests
    {
        [Fact]
        public async Task ShippedCatalogListsThePacksOfTheUserDatabaseWithTheirTicketsAndThemes()
        {
            // Put in place as the program does where no catalog is installed: a copy of the file
            // beside the program.
            var filePath = Path.Combine(Path.GetTempPath(), "dorleria-shipped-" + Guid.NewGuid().ToString("N") + ".db");
            // The test works on a copy so the shipped file is never written; the GUID in the name
            // keeps runs apart, and the finally block deletes the copy even when an assertion
            // fails.
            File.Copy(Path.Combine(AppContext.BaseDirectory, CommonConfiguration.DatabaseName), filePath);
            try
            {
                using var database = new TestCatalogDatabase(new SecretService(), filePath);
                // Only the catalog is backed by the copied file; the connection string passed
                // first names an in-memory data source.
                var catalogizer = Composition.Register("Data Source=:memory:", database).Resolve<ICatalogizer>();

                var packs = catalogizer.GetCategoryPackList();
                Assert.Equal(new[] { "AB", "CD" }, packs.Select(p => p.Name));
                // Each pack is expected to hold the same two tickets and two themes, and the first
                // ticket of each holds three questions.
                foreach (var pack in packs)
                {
                    var tickets = await catalogizer.GetTicketListAsync(pack.Id);
                    Assert.Equal(new[] { "1", "2" }, tickets.Select(t => t.Name));
                    Assert.Equal(3, (await catalogizer.GetQuestionListByTicketIdAsync(tickets[0].Id)).Count);
                    Assert.Equal(2, (await catalogizer.GetThemeListAsync(pack.Id)).Count);
                }
                // Without a pack id, the theme names come in their numbered form, unlike the bare
                // ticket names checked above.
                Assert.Equal(new[] { "1. Тема 1", "2. Тема 2" }, (await catalogizer.GetThemeListAsync()).Select(t => t.Name));
            }
            finally
            {
                File.Delete(filePath);
            }
        }

        [Fact]
        public async Task CatalogOpensWithThePasswordTheSecretServiceReveals()
        {
            using var catalog = new TestCatalog();

            // A lookup has to open the file with the password, so its success shows the password
            // matched; groups hold their children by stable id, hence the comparison with
            // Pack.StableId.
            var transport = await new LiteDbCatalogGroupReadOnlyStorage(catalog.Database).GetGroupByNameAsync("Категории");

            Assert.Equal(catalog.Pack.StableId, Assert.Single(transport.ChildGroups));
        }

        [Fact]
        public async Task CatalogWrittenWithAnotherPasswordIsRefused()
        {
            using var catalog = new TestCatalog("another password");
            var storage = new LiteDbCatalogGroupReadOnlyStorage(catalog.Database);

            // The failure is expected on the first read, not when the storage is created; the
            // message is matched case-insensitively.
            var error = await Assert.ThrowsAsync<LiteException>(() => storage.GetGroupByNameAsync("Категории"));
            Assert.Contains("password", error.Message, StringComparison.OrdinalIgnoreCase);
        }

        [Fact]
        public async Task CategoryPackGivesItsTicketsAndThemesInOrderAndByNumber()
        {
            using var catalog = new TestCatalog();
            var catalogizer = catalog.CreateCatalogizer();

            var pack = Assert.Single(catalogizer.GetCategoryPackList());
            Assert.Equal(catalog.Pack.Id, pack.Id);
            Assert.Equal(new[] { "1", "2" }, (await catalogizer.GetTicketListAsync(pack.Id)).Select(t => t.Name));
            Assert.Equal(new[] { catalog.Theme1.Id, catalog.Theme2.Id }, (await catalogizer.GetThemeListAsync(pack.Id)).Select(t => t.Id));
            // Ticket and theme numbers start at 1, so number 2 gives the second ticket and the
            // second theme.
            Assert.Equal(catalog.Ticket2.Id, (await catalogizer.GetTicketAsync(pack.Id, 2)).Id);
            Assert.Equal(catalog.Theme2.Id, (await catalogizer.GetThemeAsync(pack.Id, 2)).Id);
            // A theme lists the ids of the packs that refer to it; here that is the one pack.
            Assert.Equal(new[] { pack.Id }, (await catalogizer.GetThemeAsync(catalog.Theme1.Id)).TransportCategoryPackIdList);
            // A number past the last ticket is expected to throw NullReferenceException rather
            // than return null.
            await Assert.ThrowsAsync<NullReferenceException>(() => catalogizer.GetTicketAsync(pack.Id, 3));
        }

        [Fact]
        public async Task TicketAndThemeGiveTheCurrentVersionsOfTheirQuestions()
        {
            using var catalog = new TestCatalog();
            var catalogizer = catalog.CreateCatalogizer();
            var packId = catalog.Pack.Id;

            var ticketQuestions = await catalogizer.GetQuestionListByTicketIdAsync(catalog.Ticket1.Id);
            Assert.Equal(new[] { "Q1", "Q2" }, ticketQuestions.Select(q => q.Text));
            // ImageInfoId carries the picture's version Id, not its StableId.
            Assert.Equal(catalog.Picture.Id, ticketQuestions[0].ImageInfoId);
            Assert.Equal(new[] { "Q1", "Q2" }, catalogizer.GetQuestionListByTicketId(catalog.Ticket1.Id).Select(q => q.Text));
            // The result keeps the order of the stable ids asked for, Q3 before Q1, not the order
            // of the ticket.
            Assert.Equal(new[] { "Q3", "Q1" }, (await catalogizer.GetQuestionListByStableIdListAsync(new[] { catalog.Q3.StableId, catalog.Q1.StableId })).Select(q => q.Text));
            // This lookup takes the version Id of a question, whereas the call above takes stable
            // ids.
            Assert.Equal("Q2", (await catalogizer.GetQuestionByIdAsync(catalog.Q2.Id)).Text);
            // Theme 1 holds Q1 and Q4; only Q1 is in a ticket of the pack.
            Assert.Equal(new[] { "Q1" }, (await catalogizer.GetQuestionListByThemeIdAsync(packId, catalog.Theme1.Id)).Select(q => q.Text));
        }

        [Fact]
        public async Task QuestionFindsItsThemeInThePack()
        {
            using var catalog = new TestCatalog();
            var catalogizer = catalog.CreateCatalogizer();

            Assert.Equal(catalog.Theme2.Id, (await catalogizer.GetThemeByQuestionIdAsync(catalog.Pack.Id, catalog.Q3.Id)).Id);
            // The sync call is checked on a question of the other theme, so both themes are found.
            Assert.Equal(catalog.Theme1.Id, catalogizer.GetThemeByQuestionId(catalog.Pack.Id, catalog.Q1.Id).Id);
        }

        [Fact]
        public async Task ImageServiceGivesLargeAndPreviewFilesUnderEveryNameOfThePicture()
        {
            using var catalog = new TestCatalog();
            // The catalogizer and the image storage both work on the same catalog database.
            var images = new ImageService(catalog.CreateCatalogizer(), new ImageStorage(catalog.Database));
            var id = catalog.Picture.Id;

            Assert.Equal(TestCatalog.LargeBytes, await images.GetImageAsync(id, EImageType.Large));
            Assert.Equal(TestCatalog.PreviewBytes, images.GetImage(id, EImageType.Preview));
            // Big gives the same bytes as Large, and Short the same as Preview, through the sync
            // and the async call alike.
            Assert.Equal(TestCatalog.LargeBytes, await images.GetImageAsync(id, EImageType.Big));
            Assert.Equal(TestCatalog.PreviewBytes, images.GetImage(id, EImageType.Short));
        }
    }
}
