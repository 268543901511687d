/*
 * Registers the data layer with an IoC container: a SQLite-backed relational store with its
 * repositories, services and facades, LiteDB-backed read-only catalog storages, and one AutoMapper
 * mapper that converts between shared catalog DTOs, catalog records, relational entities and the
 * common data types. Initialize is the only public entry and runs the private steps in a fixed
 * sequence, each chaining Register calls on the same registrator. Besides the container,
 * RegisterDb also sets two static current instances, which are process-wide state read by any code
 * using those static properties. Every type-to-type registration here uses
 * EIoCLifetimeMode.Persistant, while the unit-of-work factory and the mapper are registered as
 * already-built objects.
 */
using System;
using System.Linq;
using AutoMapper;
using Dorleria.NetExam.Infrastructure.EF.Shared;
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using Dorleria.NetExam.Infrastructure.EF.Shared.Repositories;
using Dorleria.NetExam.Infrastructure.EF.Shared.Services;
using Dorleria.NetExam.Infrastructure.EF.Shared.Services.Impl;
using Dorleria.NetExam.Infrastructure.Facades.Image;
using Dorleria.NetExam.Infrastructure.Facades.Question;
using Dorleria.NetExam.Infrastructure.Facades.Ticket;
using Dorleria.NetExam.Infrastructure.LiteDB.LiteDb;
using Dorleria.NetExam.Infrastructure.LiteDB.Services.Catalogizer;
using Dorleria.NetExam.Infrastructure.LiteDB.Services.Catalogizer.Data;
using Dorleria.NetExam.Infrastructure.LiteDB.Services.Catalogizer.Gibdd;
using Dorleria.NetExam.Infrastructure.LiteDB.Services.Image;
using Dorleria.NetExam.Infrastructure.LiteDB.Services.Secret;
using Dorleria.NetExam.Infrastructure.LiteDB.Storages.Catalog.Group;
using Dorleria.NetExam.Infrastructure.LiteDB.Storages.Catalog.Image;
using Dorleria.NetExam.Infrastructure.LiteDB.Storages.Catalog.ImageInfo;
using Dorleria.NetExam.Infrastructure.LiteDB.Storages.Catalog.LeafGroup;
using Dorleria.NetExam.Infrastructure.LiteDB.Storages.Catalog.Question;
using Dorleria.NetExam.Infrastructure.Sqlite;
using IMapper = AutoMapper.IMapper;
using Entities = Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using NetExamSharedDTO = NetExamCDB.SharedDTO;

namespace Dorleria.NetExam.Infrastructure.IoC
{
    /// <summary>
    /// Holds no state of its own; everything it sets up lives either in the registrator passed in
    /// or in the two static properties assigned in RegisterDb.
    /// </summary>
    public static class DALInitializer
    {
        /// <summary>
        /// The connection string reaches only the unit-of-work factory; the rest of the setup does
        /// not depend on it.
        /// </summary>
        public static void Initialize(IIoCRegistrator iocRegistrator, string connectionString)
        {
            RegisterDb(iocRegistrator, connectionString);
            RegisterRepositories(iocRegistrator);
            RegisterServices(iocRegistrator);
            RegisterServiceInterfaces(iocRegistrator);
            RegisterFactories(iocRegistrator);
            RegisterStorages(iocRegistrator);
            RegisterMiscellaneous(iocRegistrator);
            ConfigureMappings(iocRegistrator);
        }

        private static void RegisterDb(
            IIoCRegistrator iocRegistrator,
            string connectionString)
        {
            // These are static assignments, not container registrations, so they take effect for
            // the whole process at once, and a later call replaces whatever factory and creator
            // were set before.
            SqlDatabaseConnectionFactory.CurrentFactory = new SqliteDatabaseConnectionFactory();
            SqlDatabaseCreator.CurrentCreator = new SqliteDatabaseCreatorWrapper();

            // The migration service is registered by type, while the unit-of-work factory is one
            // object built here around the connection string, so every resolution of
            // IUnitOfWorkFactory gets that same instance and string.
            iocRegistrator
                .Register<IDbMigrationService, SqliteMigrationService>(EIoCLifetimeMode.Persistant)
                .Register<IUnitOfWorkFactory>(new SqliteUnitOfWorkFactory(connectionString));
        }

        /// <summary>
        /// Each repository is keyed by its entity type. DbVersion is the only one keyed by the
        /// two-argument IRepository form with an int key; the others use the one-argument form, so
        /// a consumer must ask for exactly the key written here.
        /// </summary>
        private static void RegisterRepositories(IIoCRegistrator iocRegistrator)
        {
            iocRegistrator
                .Register<IRepository<Answer>, AnswerRepository>(EIoCLifetimeMode.Persistant)
                .Register<IRepository<Group>, GroupRepository>(EIoCLifetimeMode.Persistant)
                .Register<IRepository<ImageMapping>, ImageMappingRepository>(EIoCLifetimeMode.Persistant)
                .Register<IRepository<Image>, ImageRepository>(EIoCLifetimeMode.Persistant)
                .Register<IRepository<Instructor>, InstructorRepository>(EIoCLifetimeMode.Persistant)
                .Register<IRepository<QuestionCategory>, QuestionCategoryRepository>(EIoCLifetimeMode.Persistant)
                .Register<IRepository<Question>, QuestionRepository>(EIoCLifetimeMode.Persistant)
                .Register<IRepository<Student>, StudentRepository>(EIoCLifetimeMode.Persistant)
                .Register<IRepository<TestResult>, TestResultRepository>(EIoCLifetimeMode.Persistant)
                .Register<IRepository<TicketCategory>, TicketCategoryRepository>(EIoCLifetimeMode.Persistant)
                .Register<IRepository<Ticket>, TicketRepository>(EIoCLifetimeMode.Persistant)
                .Register<IRepository<DbVersion, int>, DbVersionRepository>(EIoCLifetimeMode.Persistant)
                .Register<IRepository<InstructorsToGroupsLink>, InstructorsToGroupsLinkRepository>(EIoCLifetimeMode.Persistant);
        }

        /// <summary>
        /// Besides the entity services, this also registers the image, ticket and question facades,
        /// the secret service and IImageService. IImagesService and IImageService are separate keys
        /// with separate implementations, so the two names must not be swapped.
        /// </summary>
        private static void RegisterServices(IIoCRegistrator iocRegistrator)
        {
            iocRegistrator
                .Register<IAnswerService, AnswerService>(EIoCLifetimeMode.Persistant)
                .Register<IGroupService, GroupService>(EIoCLifetimeMode.Persistant)
                .Register<IImagesService, ImagesService>(EIoCLifetimeMode.Persistant)
                .Register<IInstructorService, InstructorService>(EIoCLifetimeMode.Persistant)
                .Register<IQuestionCategoryService, QuestionCategoryService>(EIoCLifetimeMode.Persistant)
                .Register<IQuestionService, QuestionService>(EIoCLifetimeMode.Persistant)
                .Register<IStudentService, StudentService>(EIoCLifetimeMode.Persistant)
                .Register<ITestResultService, TestResultService>(EIoCLifetimeMode.Persistant)
                .Register<ITicketCategoryService, TicketCategoryService>(EIoCLifetimeMode.Persistant)
                .Register<ITicketService, TicketService>(EIoCLifetimeMode.Persistant)
                .Register<IDbVersionService, DbVersionService>(EIoCLifetimeMode.Persistant)
                .Register<IInstructorsToGroupsLinkService, InstructorsToGroupsLinkService>(EIoCLifetimeMode.Persistant)
                .Register<IImageFacade, ImageFacade>(EIoCLifetimeMode.Persistant)
                .Register<ISecretService, SecretService>(EIoCLifetimeMode.Persistant)
                .Register<ITicketFacade, TicketFacade>(EIoCLifetimeMode.Persistant)
                .Register<IQuestionFacade, QuestionFacade>(EIoCLifetimeMode.Persistant)
                .Register<IImageService, ImageService>(EIoCLifetimeMode.Persistant);
        }

        /// <summary>
        /// The same service classes are registered again under the generic IService interface,
        /// keyed by repository, entity and key type, so code written against IService can resolve a
        /// service from those types alone. DbVersion uses int as its key type; the rest use Guid.
        /// </summary>
        private static void RegisterServiceInterfaces(IIoCRegistrator iocRegistrator)
        {
            iocRegistrator
                .Register<IService<IRepository<Answer, Guid>, Answer, Guid>, AnswerService>(EIoCLifetimeMode.Persistant)
                .Register<IService<IRepository<Group, Guid>, Group, Guid>, GroupService>(EIoCLifetimeMode.Persistant)
                .Register<IService<IRepository<Image, Guid>, Image, Guid>, ImagesService>(EIoCLifetimeMode.Persistant)
                .Register<IService<IRepository<Instructor, Guid>, Instructor, Guid>, InstructorService>(EIoCLifetimeMode.Persistant)
                .Register<IService<IRepository<QuestionCategory, Guid>, QuestionCategory, Guid>, QuestionCategoryService>(EIoCLifetimeMode.Persistant)
                .Register<IService<IRepository<Question, Guid>, Question, Guid>, QuestionService>(EIoCLifetimeMode.Persistant)
                .Register<IService<IRepository<Student, Guid>, Student, Guid>, StudentService>(EIoCLifetimeMode.Persistant)
                .Register<IService<IRepository<TestResult, Guid>, TestResult, Guid>, TestResultService>(EIoCLifetimeMode.Persistant)
                .Register<IService<IRepository<TicketCategory, Guid>, TicketCategory, Guid>, TicketCategoryService>(EIoCLifetimeMode.Persistant)
                .Register<IService<IRepository<Ticket, Guid>, Ticket, Guid>, TicketService>(EIoCLifetimeMode.Persistant)
                .Register<IService<IRepository<DbVersion, int>, DbVersion, int>, DbVersionService>(EIoCLifetimeMode.Persistant)
                .Register<IService<IRepository<InstructorsToGroupsLink, Guid>, InstructorsToGroupsLink, Guid>, InstructorsToGroupsLinkService>(EIoCLifetimeMode.Persistant);
        }

        /// <summary>
        /// Each IFactory key resolves to IoCBasedClassPseudoFactory for the same interface. Only
        /// the listed interfaces have a factory: ISecretService, ITicketFacade, IQuestionFacade and
        /// IImageService get none here, so a new service that is needed through IFactory needs its
        /// own line.
        /// </summary>
        private static void RegisterFactories(IIoCRegistrator iocRegistrator)
        {
            iocRegistrator
                .Register<Toolkit.Patterns.IFactory<IAnswerService>, IoCBasedClassPseudoFactory<IAnswerService>>(EIoCLifetimeMode.Persistant)
                .Register<Toolkit.Patterns.IFactory<IGroupService>, IoCBasedClassPseudoFactory<IGroupService>>(EIoCLifetimeMode.Persistant)
                .Register<Toolkit.Patterns.IFactory<IImagesService>, IoCBasedClassPseudoFactory<IImagesService>>(EIoCLifetimeMode.Persistant)
                .Register<Toolkit.Patterns.IFactory<IInstructorService>, IoCBasedClassPseudoFactory<IInstructorService>>(EIoCLifetimeMode.Persistant)
                .Register<Toolkit.Patterns.IFactory<IQuestionCategoryService>, IoCBasedClassPseudoFactory<IQuestionCategoryService>>(EIoCLifetimeMode.Persistant)
                .Register<Toolkit.Patterns.IFactory<IQuestionService>, IoCBasedClassPseudoFactory<IQuestionService>>(EIoCLifetimeMode.Persistant)
                .Register<Toolkit.Patterns.IFactory<IStudentService>, IoCBasedClassPseudoFactory<IStudentService>>(EIoCLifetimeMode.Persistant)
                .Register<Toolkit.Patterns.IFactory<ITestResultService>, IoCBasedClassPseudoFactory<ITestResultService>>(EIoCLifetimeMode.Persistant)
                .Register<Toolkit.Patterns.IFactory<ITicketCategoryService>, IoCBasedClassPseudoFactory<ITicketCategoryService>>(EIoCLifetimeMode.Persistant)
                .Register<Toolkit.Patterns.IFactory<ITicketService>, IoCBasedClassPseudoFactory<ITicketService>>(EIoCLifetimeMode.Persistant)
                .Register<Toolkit.Patterns.IFactory<IDbVersionService>, IoCBasedClassPseudoFactory<IDbVersionService>>(EIoCLifetimeMode.Persistant)
                .Register<Toolkit.Patterns.IFactory<IInstructorsToGroupsLinkService>, IoCBasedClassPseudoFactory<IInstructorsToGroupsLinkService>>(EIoCLifetimeMode.Persistant)
                .Register<Toolkit.Patterns.IFactory<IImageFacade>, IoCBasedClassPseudoFactory<IImageFacade>>(EIoCLifetimeMode.Persistant);
        }

        /// <summary>
        /// Four catalog storages are registered under read-only interfaces, plus the image storage.
        /// </summary>
        private static void RegisterStorages(IIoCRegistrator iocRegistrator)
        {
            iocRegistrator
                .Register<ICatalogGroupReadOnlyStorage, LiteDbCatalogGroupReadOnlyStorage>(EIoCLifetimeMode.Persistant)
                .Register<ICatalogLeafGroupReadOnlyStorage, LiteDbCatalogLeafGroupReadOnlyStorage>(EIoCLifetimeMode.Persistant)
                .Register<ICatalogQuestionReadOnlyStorage, LiteDbCatalogQuestionReadOnlyStorage>(EIoCLifetimeMode.Persistant)
                .Register<ICatalogImageInfoReadOnlyStorage, LiteDbCatalogImageInfoReadOnlyStorage>(EIoCLifetimeMode.Persistant)
                .Register<IImageStorage, ImageStorage>(EIoCLifetimeMode.Persistant);
        }

        /// <summary>
        /// Registers the LiteDB database these storages work with and GibddCatalogizer as the
        /// single ICatalogizer.
        /// </summary>
        private static void RegisterMiscellaneous(IIoCRegistrator iocRegistrator)
        {
            iocRegistrator
                .Register<ICatalogizer, GibddCatalogizer>(EIoCLifetimeMode.Persistant)
                .Register<ILiteDbDatabase, OfficialLiteDbDatabase>(EIoCLifetimeMode.Persistant);
        }

        /// <summary>
        /// All maps go into one configuration and one mapper, built once here. A type pair with no
        /// map below cannot be converted by this mapper, and ReverseMap adds the opposite direction
        /// by matching member names.
        /// </summary>
        private static void ConfigureMappings(IIoCRegistrator iocRegistrator)
        {
            IMapper mapper = new MapperConfiguration(cfg =>
            {
                cfg.CreateMap<NetExamSharedDTO.Group, CatalogGroup>()
                    .ReverseMap();

                cfg.CreateMap<NetExamSharedDTO.LeafGroup, CatalogLeafGroup>()
                    .ReverseMap();

                cfg.CreateMap<NetExamSharedDTO.Question, CatalogQuestion>()
                    .ReverseMap();

                cfg.CreateMap<NetExamSharedDTO.ImageInfo, CatalogImageInfo>()
                    .ReverseMap();

                // CatalogGroup and the TicketCategory entity both map to and from
                // TransportCategoryPack, so the pack is the shared form for moving a category
                // between the catalog and the relational store.
                cfg.CreateMap<CatalogGroup, Common.Data.TransportCategoryPack>()
                    .ReverseMap();

                cfg.CreateMap<TicketCategory, Common.Data.TransportCategoryPack>()
                    .ReverseMap();

                // The two directions are written out separately because the flag is inverted each
                // way: an entity with IsReadOnly true gives IsCustom false, and a common ticket
                // with IsCustom true gives IsReadOnly false. ReverseMap would not carry the
                // negation.
                cfg.CreateMap<Entities.Ticket, Common.Data.Ticket>()
                    .ForMember(dest => dest.IsCustom, opt => opt.MapFrom(src => !src.IsReadOnly));
                cfg.CreateMap<Common.Data.Ticket, Entities.Ticket>()
                    .ForMember(dest => dest.IsReadOnly, opt => opt.MapFrom(src => !src.IsCustom));

                // A leaf catalog group maps, by matching member names, both to a common Ticket and
                // to a common Theme.
                cfg.CreateMap<CatalogLeafGroup, Common.Data.Ticket>().ReverseMap();

                cfg.CreateMap<CatalogLeafGroup, Common.Data.Theme>()
                    .ReverseMap();

                // ImageId is named explicitly for the entity-to-common direction, and ReverseMap
                // adds the common-to-entity direction.
                cfg.CreateMap<Entities.Question, Common.Data.Question>()
                    .ForMember(dest => dest.ImageId, opt => opt.MapFrom(src => src.ImageId))
                    .ReverseMap();

                // The catalog form is a record built through its constructor, so each parameter
                // without a same-named source member is given here. A stored record has one id,
                // which stands for its stable id too. CorrectAnswer is the 0-based OrdinalNumber
                // of the first answer flagged correct, plus one, as the catalog counts from 1; 0
                // when none is flagged. Only the first flagged answer counts if several are
                // flagged. The catalog form keeps just the answer texts, in the order the Answers
                // collection yields them.
                cfg.CreateMap<Entities.Question, CatalogQuestion>()
                    .ForCtorParam("StableId", opt => opt.MapFrom(src => src.Id))
                    .ForCtorParam("ImageInfoId", opt => opt.MapFrom(src => src.ImageId))
                    .ForCtorParam("ImageInfoStableId", opt => opt.MapFrom(src => src.ImageId))
                    .ForCtorParam("Answers", opt => opt.MapFrom(src => src.Answers.Select(a => a.Text).ToList()))
                    .ForCtorParam("CorrectAnswer", opt => opt.MapFrom(src => src.Answers.FirstOrDefault(a => a.IsCorrect).OrdinalNumber + 1))
                    .ForCtorParam("Comment", opt => opt.MapFrom(src => src.Comments));

                // Each common answer becomes a new entity answer with a fresh Guid, the question's
                // Id as QuestionId and its 0-based position as OrdinalNumber. For answers [A, B,
                // C] the ordinals are 0, 1 and 2, and mapping the same question twice gives
                // different answer ids each time.
                cfg.CreateMap<Common.Data.Question, Entities.Question>()
                    .ForMember(dest => dest.Answers, opt => opt.MapFrom(src => src.Answers.Select((answer, index) => new Answer
                    {
                        Id = Guid.NewGuid(),
                        QuestionId = src.Id,
                        Text = answer.Text,
                        IsCorrect = answer.IsCorrect,
                        OrdinalNumber = index
                    }).ToList()));

                // Each answer text becomes a common Answer with its index as ordinal, flagged
                // correct when index plus one equals CorrectAnswer. With CorrectAnswer 2 only the
                // second text (index 1) is flagged; with CorrectAnswer 0, or a value beyond the
                // list, none is. ImageInfoId becomes ImageId, and ImageInfoStableId is not used.
                cfg.CreateMap<CatalogQuestion, Common.Data.Question>()
                    .ForMember(dest => dest.Answers, opt => opt.MapFrom(src => src.Answers.Select((answer, index) => new Common.Data.Answer(index, answer, index + 1 == src.CorrectAnswer)).ToList()))
                    .ForMember(dest => dest.ImageId, opt => opt.MapFrom(src => src.ImageInfoId))
                    .ForMember(dest => dest.Comments, opt => opt.MapFrom(src => src.Comment));

                // Reduces an answer to its text, dropping its ordinal and correctness.
                cfg.CreateMap<Common.Data.Answer, string>()
                    .ConvertUsing(answer => answer.Text);
                // The source string itself becomes Text; no other member is set from it here.
                cfg.CreateMap<string, Common.Data.Answer>()
                    .ForMember(dest => dest.Text, opt => opt.MapFrom(src => src));

                // Common and entity answers are converted by matching member names in both
                // directions.
                cfg.CreateMap<Common.Data.Answer, Entities.Answer>()
                    .ReverseMap();
            }).CreateMapper();

            // The mapper is registered as one built instance, so every consumer resolves the same
            // mapper and the same set of maps.
            iocRegistrator.Register(mapper);
        }
    }
}
