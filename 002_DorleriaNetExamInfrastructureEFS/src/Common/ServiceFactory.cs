/*
 * Builds services by type from a table of factory delegates. The constructor registers four
 * services, and each later Create looks up the requested type, runs its delegate and casts the
 * result. Every run of a registered delegate asks the IUnitOfWorkFactory for a new unit of work.
 * It hands that same instance to a new repository and to the new service, so services from
 * separate Create calls never share a unit of work.
 */
using System;
using System.Collections.Generic;
using Dorleria.Toolkit.Extensions;
using Dorleria.Toolkit.Patterns;
using Dorleria.NetExam.Infrastructure.EF.Shared.Repositories;
using Dorleria.NetExam.Infrastructure.EF.Shared.Services.Impl;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Common
{
    public sealed class ServiceFactory : IServiceFactory
    {
        private readonly IUnitOfWorkFactory m_unitOfWorkFactory;
        /// <summary>
        /// Keyed by the exact TService a delegate was registered with, which for the constructor's
        /// entries is the concrete service class. Asking Create for an interface type finds nothing
        /// unless something was registered under that interface.
        /// </summary>
        private readonly Dictionary<Type, Func<IService>> m_dictionary = new Dictionary<Type, Func<IService>>();

        public ServiceFactory(IUnitOfWorkFactory unitOfWorkFactory)
        {
            m_unitOfWorkFactory = unitOfWorkFactory;
            Register(() => CreateService<Entities.Student, Guid, StudentService, StudentRepository>());
            Register(() => CreateService<Entities.Instructor, Guid, InstructorService, InstructorRepository>());
            Register(() => CreateService<Entities.QuestionCategory, Guid, QuestionCategoryService, QuestionCategoryRepository>());
            Register(() => CreateService<Entities.Image, Guid, ImagesService, ImageRepository>());
        }

        public void Register<TService>(Func<TService> factory) where TService : IService
        {
            // The indexer assignment replaces any earlier delegate for the same type instead of
            // throwing.
            m_dictionary[typeof(TService)] = new Func<IService>(() => (IService)factory());
        }

        private TService CreateService<TEntity, TKey, TService, TRepository>()
            where TEntity : class, IEntity<TKey>
            where TRepository : IRepository<TEntity, TKey>
        {
            var unitOfWork = CreateUnitOfWork();
            // Activator matches public constructors by argument: the repository needs one taking
            // the unit of work, and the service one taking the repository and then the unit of
            // work. Without such a constructor, MissingMethodException is thrown.
            var repository = (TRepository)Activator.CreateInstance(typeof(TRepository), unitOfWork);

            var service = (TService)Activator.CreateInstance(typeof(TService), repository, unitOfWork);

            return service;
        }

        private IUnitOfWork CreateUnitOfWork()
        {
            return m_unitOfWorkFactory.Create();
        }

        public TObject Create<TObject>() where TObject : IService
        {
            // A null lookup result throws InvalidOperationException; otherwise a fresh service is
            // built on every call.
            var factory = m_dictionary.GetValueOrDefault(typeof(TObject));
            if (factory == null) throw new InvalidOperationException();

            return (TObject)factory();
        }
    }
}
