using System;
using AutoMapper;
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.IoC;
using Dorleria.NetExam.Infrastructure.LiteDB.LiteDb;
using Dorleria.Toolkit.Notifications;
using Unity;
using Unity.Lifetime;

namespace Dorleria.Tests.Support
{
    /// <summary>
    /// The data layer as the program composes it: DALInitializer registers it in a Unity container,
    /// and one unit of work from the registered factory is shared by all. The program's own
    /// registrator sits in the WPF assembly; this one maps the lifetimes as it does.
    /// </summary>
    internal static class Composition
    {
        private static readonly Lazy<IMapper> s_mapper = new Lazy<IMapper>(() => Register("Data Source=:memory:").Resolve<IMapper>());

        /// <summary>
        /// The object mapper DALInitializer builds; no database is opened for it.
        /// </summary>
        public static IMapper Mapper => s_mapper.Value;

        public static IUnityContainer Register(string connectionString, ILiteDbDatabase catalog = null)
        {
            var container = new UnityContainer();
            var registrator = new UnityRegistrator(container);
            container.RegisterInstance<IIoCContainer>(registrator);
            container.RegisterInstance<IDelayedNotificationService>(new Notifications());
            DALInitializer.Initialize(registrator, connectionString);
            if (catalog != null)
            {
                // The test's catalog outlives the container, which would dispose an instance of
                // its own.
                container.RegisterInstance(catalog, new ExternallyControlledLifetimeManager());
            }

            return container;
        }

        public static IUnityContainer Create(string connectionString, ILiteDbDatabase catalog = null)
        {
            var container = Register(connectionString, catalog);
            container.RegisterInstance(container.Resolve<IUnitOfWorkFactory>().Create());
            return container;
        }

        private sealed class UnityRegistrator : IIoCRegistrator, IIoCContainer
        {
            private readonly IUnityContainer m_container;

            public UnityRegistrator(IUnityContainer container)
            {
                m_container = container;
            }

            public IIoCRegistrator Register<TInterface, TTargetType>(EIoCLifetimeMode lifetimeMode = EIoCLifetimeMode.SingleRequest)
                where TInterface : class
                where TTargetType : class, TInterface
            {
                m_container.RegisterType<TInterface, TTargetType>(lifetimeMode == EIoCLifetimeMode.Transient
                    ? new TransientLifetimeManager()
                    : new ContainerControlledLifetimeManager());
                return this;
            }

            public IIoCRegistrator Register<TInterface>(TInterface instance) where TInterface : class
            {
                m_container.RegisterInstance(instance);
                return this;
            }

            public TIface Resolve<TIface>(Type type) where TIface : class => (TIface)m_container.Resolve(type);

            public TObject Resolve<TObject>() where TObject : class => m_container.Resolve<TObject>();

            public TIface Resolve<TObject, TIface>() where TObject : class, TIface where TIface : class =>
                m_container.Resolve<TObject>();

            public TObject BuildUp<TObject>(TObject x) where TObject : class => m_container.BuildUp(x);
        }
    }
}
