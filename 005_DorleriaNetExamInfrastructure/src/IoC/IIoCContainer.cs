/*
 * Resolves an object whose type is given as a Type argument, as one type, or as an implementation
 * with its interface.
 */
using System;

namespace Dorleria.NetExam.Infrastructure.IoC
{
    /// <summary>
    /// Resolves objects from the program's container.
    /// </summary>
    public interface IIoCContainer
    {
        TIface Resolve<TIface>(Type type) where TIface : class;

        TObject Resolve<TObject>() where TObject : class;

        /// <summary>
        /// TObject must implement TIface, so the result is typed as the interface.
        /// </summary>
        TIface Resolve<TObject, TIface>()
            where TObject : class, TIface
            where TIface : class;

        TObject BuildUp<TObject>(TObject x) where TObject : class;
    }
}
