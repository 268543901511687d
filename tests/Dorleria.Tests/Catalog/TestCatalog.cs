/*
 * Builds a throwaway LiteDB catalog file for tests and hands out the program's own database and
 * catalogizer over it. The constructor first links groups, tickets, themes and questions by the
 * stable ids that Versioned gave them. It then writes every collection and the two picture files
 * through a direct LiteDatabase, which it closes before returning. Database opens the same file
 * lazily through TestCatalogDatabase, and CreateCatalogizer builds all four storages over that one
 * instance. Dispose therefore comes last: it closes that instance and deletes the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using AutoMapper;
using Dorleria.NetExam.Infrastructure.LiteDB.LiteDb;
using Dorleria.NetExam.Infrastructure.LiteDB.Services.Catalogizer.Data;
using Dorleria.NetExam.Infrastructure.LiteDB.Services.Catalogizer.Gibdd;
using Dorleria.NetExam.Infrastructure.LiteDB.Services.Secret;
using Dorleria.NetExam.Infrastructure.LiteDB.Storages.Catalog.Group;
using Dorleria.NetExam.Infrastructure.LiteDB.Storages.Catalog.ImageInfo;
using Dorleria.NetExam.Infrastructure.LiteDB.Storages.Catalog.LeafGroup;
using Dorleria.NetExam.Infrastructure.LiteDB.Storages.Catalog.Question;
using LiteDB;
using NetExamCDB.SharedDTO;

namespace Dorleria.Tests.Catalog
{
    /// <summary>
    /// The catalog database as the program opens it, on a file of the test's own.
    /// </summary>
    internal sealed class TestCatalogDatabase : LiteDbDatabaseBase
    {
        public TestCatalogDatabase(ISecretService secretService, string filePath)
            : base(secretService, filePath)
        {
        }

        /// <summary>
        /// Takes the official database password from the revealed secrets, the same value the
        /// static Password field reads, so a catalog written with the default password opens here.
        /// </summary>
        protected override string GetPassword(Secrets secrets)
        {
            return secrets.ConnectionStrings.OfficialDatabasePassword;
        }
    }

    /// <summary>
    /// A small catalog file laid out as GibddCatalogizer reads it: root group, a transport group,
    /// one category pack with a ticket group (tickets 1, 2) and two themes, also under the theme
    /// root group, questions (Q1 with three answers, the second right, and also in a replaced
    /// version), one picture with its large and preview files. Theme 1 also holds Q4, which no
    /// ticket of the pack holds.
    /// </summary>
    internal sealed class TestCatalog : IDisposable
    {
        /// <summary>
        /// Read once per test run; the constructor writes the file with it unless the caller passes
        /// another password, and Database opens the file with this one.
        /// </summary>
        public static readonly string Password = new SecretService().RevealSecrets().ConnectionStrings.OfficialDatabasePassword;
        /// <summary>
        /// These bytes are uploaded as the picture's large and preview files, and the image tests
        /// compare facade results against them byte for byte.
        /// </summary>
        public static readonly byte[] LargeBytes = Encoding.ASCII.GetBytes("large picture");
        public static readonly byte[] PreviewBytes = Encoding.ASCII.GetBytes("preview picture");

        /// <summary>
        /// A new Guid in "N" form (32 hex digits, no dashes) gives each instance its own file, so
        /// tests that each create a catalog never share one.
        /// </summary>
        public readonly string FilePath = Path.Combine(Path.GetTempPath(), "dorleria-catalog-" + Guid.NewGuid().ToString("N") + ".db");
        /// <summary>
        /// Field initializers run before the constructor body, so every record here already has its
        /// random Id and StableId when the constructor links them.
        /// </summary>
        public readonly Group Pack = Versioned(new Group { Name = "A, B, M" });
        public readonly LeafGroup Ticket1 = Versioned(new LeafGroup { Name = "1" });
        public readonly LeafGroup Ticket2 = Versioned(new LeafGroup { Name = "2" });
        public readonly LeafGroup Theme1 = Versioned(new LeafGroup { Name = "1. Общие положения" });
        public readonly LeafGroup Theme2 = Versioned(new LeafGroup { Name = "2. Дорожные знаки" });
        public readonly Question Q1 = Versioned(new Question { Text = "Q1", Answers = new List<string> { "a", "b", "c" }, CorrectAnswer = 2 });
        /// <summary>
        /// The constructor gives this record Q1's StableId and points ReplacedById at Q1's Id, so
        /// two question records share one stable id.
        /// </summary>
        public readonly Question Q1Replaced = Versioned(new Question { Text = "Q1 old" });
        public readonly Question Q2 = Versioned(new Question { Text = "Q2" });
        public readonly Question Q3 = Versioned(new Question { Text = "Q3" });
        public readonly Question Q4 = Versioned(new Question { Text = "Q4" });
        public readonly ImageInfo Picture = Versioned(new ImageInfo { LargeName = @"images\q1.png", PreviewName = @"previews\q1.png" });

        /// <summary>
        /// Stays null until Database is first read; Dispose closes it only in that case.
        /// </summary>
        private ILiteDbDatabase m_database;

        public TestCatalog(string password = null)
        {
            // Q1Replaced shares Q1's stable id but is inserted before Q1, so a lookup by stable id
            // has to pick the current record ("Q1"), as the facade test expects.
            Q1Replaced.StableId = Q1.StableId;
            Q1Replaced.ReplacedById = Q1.Id;
            Q1.ImageInfoId = Picture.Id;
            Q1.ImageInfoStableId = Picture.StableId;
            // Ticket and theme lists hold stable ids, not record ids. Q1 is in both Ticket1 and
            // Theme1, and Q4 is only in Theme1.
            Ticket1.QuestionList = new List<Guid> { Q1.StableId, Q2.StableId };
            Ticket2.QuestionList = new List<Guid> { Q3.StableId };
            Theme1.QuestionList = new List<Guid> { Q1.StableId, Q4.StableId };
            Theme2.QuestionList = new List<Guid> { Q2.StableId, Q3.StableId };
            // The ticket group is not a field; it is reached only as the Pack's single child
            // group.
            var ticketGroup = Versioned(new Group { Name = "Билеты", ChildLeafGroups = new List<Guid> { Ticket1.StableId, Ticket2.StableId } });
            Pack.ChildGroups = new List<Guid> { ticketGroup.StableId };
            Pack.ChildLeafGroups = new List<Guid> { Theme1.StableId, Theme2.StableId };
            var transport = Versioned(new Group { Name = "Категории", ChildGroups = new List<Guid> { Pack.StableId } });
            var root = Versioned(new Group { Name = "Теоретический экзамен в ГИБДД. Сетевая версия.", ChildGroups = new List<Guid> { transport.StableId } });
            // The themes group reuses the same list instance as Pack.ChildLeafGroups, so both list
            // Theme1 and then Theme2.
            var themes = Versioned(new Group { Name = "Темы", ChildLeafGroups = Pack.ChildLeafGroups });

            // The using declaration closes this connection when the constructor ends, before
            // Database opens the file a second time. A null password falls back to Password.
            using var db = new LiteDatabase($"filename={FilePath};password={password ?? Password}");
            // Each Insert call takes a single element type, and the collection name comes from
            // AttributeUtil for that type, so groups, leaf groups, questions and images go to
            // separate collections.
            Insert(db, root, transport, Pack, ticketGroup, themes);
            Insert(db, Ticket1, Ticket2, Theme1, Theme2);
            Insert(db, Q1Replaced, Q1, Q2, Q3, Q4);
            Insert(db, Picture);
            // The file ids begin with $images/ and $previews/, while Picture's names use
            // backslashed folders. The image test expects these two uploads back for Picture.Id.
            db.FileStorage.Upload("$images/q1.png", "q1.png", new MemoryStream(LargeBytes));
            db.FileStorage.Upload("$previews/q1.png", "q1.png", new MemoryStream(PreviewBytes));
        }

        /// <summary>
        /// Opened as the program opens it, with the password the secret service reveals.
        /// </summary>
        public ILiteDbDatabase Database => m_database ??= new TestCatalogDatabase(new SecretService(), FilePath);

        /// <summary>
        /// GibddCatalogizer over the catalog's storages, with the catalog maps of
        /// DALInitializer.ConfigureMappings.
        /// </summary>
        public GibddCatalogizer CreateCatalogizer()
        {
            // Maps both ways between the four storage record types and their catalog forms, so the
            // catalogizer can turn stored records into CatalogGroup, CatalogLeafGroup,
            // CatalogQuestion and CatalogImageInfo.
            var mapper = new MapperConfiguration(cfg =>
            {
                cfg.CreateMap<Group, CatalogGroup>().ReverseMap();
                cfg.CreateMap<LeafGroup, CatalogLeafGroup>().ReverseMap();
                cfg.CreateMap<Question, CatalogQuestion>().ReverseMap();
                cfg.CreateMap<ImageInfo, CatalogImageInfo>().ReverseMap();
            }).CreateMapper();
            // Every storage is given the same Database instance, so a catalogizer and a DataLayer
            // built from one catalog read through one open file.
            return new GibddCatalogizer(new LiteDbCatalogGroupReadOnlyStorage(Database), new LiteDbCatalogLeafGroupReadOnlyStorage(Database),
                new LiteDbCatalogQuestionReadOnlyStorage(Database), new LiteDbCatalogImageInfoReadOnlyStorage(Database), mapper);
        }

        public void Dispose()
        {
            m_database?.Dispose();
            // Runs only after the database instance, if opened, has been closed.
            File.Delete(FilePath);
        }

        /// <summary>
        /// Gives the element two fresh random Guids, Id and StableId, and returns it so the call
        /// can wrap an object initializer.
        /// </summary>
        private static T Versioned<T>(T element) where T : NetExamCDB.SharedDTO.Versioning.VersioningElementBase
        {
            element.Id = Guid.NewGuid();
            element.StableId = Guid.NewGuid();
            return element;
        }

        private static void Insert<T>(LiteDatabase db, params T[] documents)
        {
            db.GetCollection<T>(AttributeUtil.GetCollectionName(typeof(T))).Insert(documents);
        }
    }
}
