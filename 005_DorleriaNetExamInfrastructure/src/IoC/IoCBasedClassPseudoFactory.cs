using Dorleria.Toolkit.Patterns;

namespace Dorleria.NetExam.Infrastructure.IoC
{
    /// <summary>
    /// A factory that hands out what the container resolves for T, so the lifetime of the result
    /// is that of T's registration.
    /// </summary>
    public class IoCBasedClassPseudoFactory<T> : IFactory<T> where T : class
    {
        private readonly IIoCContainer m_container;

        public IoCBasedClassPseudoFactory(IIoCContainer container)
        {
            m_container = container;
        }

        public T Create()
        {
            return m_container.Resolve<T>();
        }
    }
}
