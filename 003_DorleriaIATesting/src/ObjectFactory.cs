using System.ComponentModel;
using System.Windows;
using Dorleria.Toolkit.WPF.Extensions;
using Unity;

namespace Dorleria.IA_Testing
{
    internal static class ObjectFactory
    {
        /// <summary>
        /// Доступу к контейнеру.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Внешним объектам не стоит использовать этот контейнер для разрешения
        /// вложенных зависимостей.
        /// </para>
        /// <para>
        /// Если необходимо создать объект с зависимостями, то проще объявить поле
        /// или свойство как [Dependency]. Например.
        /// </para>
        /// <code>
        ///   // Хороший вариант использования
        ///   public class AnyClass
        ///   {
        ///     [Dependency]
        ///     public IService Service {get;private set;}
        ///   }
        /// </code>
        /// <para/>
        /// <code>
        ///   // Плохой вариант использования
        /// 
        ///   //  Не возможно прозрачно заменить зависимую службу
        ///   public class AnyClass
        ///   {
        ///     private readonly IService _;
        ///
        ///     public AnyClass()
        ///     {
        ///       _ = ObjectFactory.Container.Resolve&lt;IService&gt;();
        ///     }
        ///   }
        /// </code>
        /// </remarks>
        [Dependency]
        public static IUnityContainer Container { get; set; }

        /// <summary>
        /// Used only to ask whether code runs in the designer.
        /// </summary>
        private static readonly DependencyObject s_dummyDependencyObject = new DependencyObject();

        /// <summary>
        /// Returns default in the designer, where Container is not set; otherwise resolves from
        /// Container.
        /// </summary>
        public static TObject Resolve<TObject>()
        {
            if (s_dummyDependencyObject.IsInDesignMode())
            {
                return default;
            }

            return Container.Resolve<TObject>();
        }
    }
}
