/*
 * Extension helpers for a Unity container: building up objects from ObjectFactory.Container
 * outside the designer, wrapping a container as the IIoCContainer and IIoCRegistrator interfaces,
 * registering eagerly created singletons, and injecting [Dependency] static properties. The nested
 * wrappers only forward calls to the container they hold. Registrator turns EIoCLifetimeMode
 * values into Unity lifetime managers. BuildUp reads the same static container as ObjectFactory,
 * so that container must be set before BuildUp runs outside design mode.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using Dorleria.NetExam.Infrastructure.IoC;
using Dorleria.Toolkit.Extensions;
using Dorleria.Toolkit.WPF.Extensions;
using Unity;
using Unity.Lifetime;

namespace Dorleria.IA_Testing
{
    internal static class UnityContainerExtensions
    {
        public static T BuildUp<T>(this T obj)
            where T : class
        {
            // An object that is not a DependencyObject casts to null, Return yields false, and it
            // is built up; only DependencyObjects in design mode are skipped.
            if (!(obj as DependencyObject).Return(x => x.IsInDesignMode(), false))
            {
                ObjectFactory.Container.BuildUp(obj);
            }
            return obj;
        }

        public static IUnityContainer RegisterSelfAsIoC<T>(this T container)
            where T : IUnityContainer
        {
            IIoCContainer iocContainer = container.AsIoCContainer();
            // The wrapper is registered under IIoCContainer so dependents can resolve the
            // container through that interface.
            return container.RegisterInstance(iocContainer);
        }

        public static IIoCContainer AsIoCContainer(this IUnityContainer container)
        {
            return new IoCWrapper(container);
        }

        public static IIoCRegistrator AsRegistrator(this IUnityContainer container)
        {
            return new Registrator(container);
        }

        public static IUnityContainer RegisterEagerSingleton<TType>(this IUnityContainer container)
            where TType : class
        {
            // Resolving here creates the object at registration time; RegisterInstance then makes
            // that same object the answer for TType from now on.
            TType instance = container.Resolve<TType>();
            return container.RegisterInstance(instance);
        }

        public static IUnityContainer RegisterEagerSingleton<TContract, TType>(this IUnityContainer container)
            where TType : class, TContract
        {
            var instance = container.Resolve<TType>();
            // The instance is registered under TContract only.
            return container.RegisterInstance<TContract>(instance);
        }

        public static void BuildUpStatic(this IUnityContainer container, Type staticClass)
        {
            if (container == null)
            {
                throw new NullReferenceException();
            }
            if (staticClass == null)
            {
                throw new ArgumentNullException("staticClass");
            }

            // A static class is both abstract and sealed in metadata, so only such types pass this
            // check.
            if (!staticClass.IsClass || !staticClass.IsAbstract || !staticClass.IsSealed)
            {
                throw new ArgumentException();
            }

            // Only public static properties with a setter and a DependencyAttribute, inherited
            // ones included, are filled.
            var properties = staticClass.GetProperties(BindingFlags.Public | BindingFlags.Static)
                                        .Where(
                                            x =>
                                            x.CanWrite && x.GetCustomAttributes(true).OfType<DependencyAttribute>().Any());

            foreach (PropertyInfo property in properties)
            {
                // Each property is resolved by its declared type with a null target, as it is
                // static; for ObjectFactory, this resolves IUnityContainer for Container.
                property.SetValue(null, container.Resolve(property.PropertyType), null);
            }
        }

        #region Nested

        private class IoCWrapper : IIoCContainer
        {
            private readonly IUnityContainer m_container;

            public IoCWrapper(IUnityContainer container)
            {
                m_container = container;
            }

            #region IIoCContainer Members

            public TIface Resolve<TIface>(Type type) where TIface : class
            {
                // The cast throws InvalidCastException if the resolved object is not a TIface.
                return (TIface)m_container.Resolve(type);
            }

            public TObject Resolve<TObject>() where TObject : class
            {
                return m_container.Resolve<TObject>();
            }

            public TIface Resolve<TObject, TIface>()
                where TObject : class, TIface
                where TIface : class
            {
                return (TIface)m_container.Resolve<TObject>();
            }

            TObject IIoCContainer.BuildUp<TObject>(TObject x)
            {
                return m_container.BuildUp(x);
            }

            #endregion
        }

        private class Registrator : IIoCRegistrator
        {
            private readonly IUnityContainer m_unityContainer;

            public Registrator(IUnityContainer container)
            {
                m_unityContainer = container;
            }

            #region IIoCRegistrator Members

            public IIoCRegistrator Register<TInterface, TTargetType>(EIoCLifetimeMode lifetimeMode = EIoCLifetimeMode.SingleRequest)
                where TInterface : class
                where TTargetType : class, TInterface
            {
                // The default SingleRequest maps to ExternallyControlledLifetimeManager, which
                // keeps only a weak reference, so an instance is reused only while something else
                // still holds it.
                m_unityContainer.RegisterType<TInterface, TTargetType>(GetLifetimeManager(lifetimeMode));
                return this;
            }

            public IIoCRegistrator Register<TInterface>(TInterface instance) where TInterface : class
            {
                m_unityContainer.RegisterInstance<TInterface>(instance);
                return this;
            }

            private ITypeLifetimeManager GetLifetimeManager(EIoCLifetimeMode lifetimeMode)
            {
                switch (lifetimeMode)
                {
                    case EIoCLifetimeMode.Shared:
                        return new ContainerControlledLifetimeManager();
                    case EIoCLifetimeMode.SingleRequest:
                        return new ExternallyControlledLifetimeManager();
                    case EIoCLifetimeMode.Transient:
                        return new TransientLifetimeManager();
                }
                // An enum value not matched above falls back to one shared instance per container.
                return new ContainerControlledLifetimeManager();
            }

            #endregion
        }

        #endregion
    }
}
