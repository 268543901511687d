using Dorleria.Toolkit.Extensions;
using System;
using System.Collections.Generic;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Common
{
    /// <summary>
    /// Агрегированый класс UnitOfWork
    /// </summary>
    internal class AggregatedUnitOfWork : IAggregatedUnitOfWork
    {
        /// <summary>
        /// Database is always taken from the root, while attached units are only tracked in the
        /// list.
        /// </summary>
        private readonly IUnitOfWork m_root;

        private readonly List<IUnitOfWork> m_unitsOfWork = new List<IUnitOfWork>();

        /// <summary>
        /// Конструктор агрегированного класса UnitOfWork
        /// </summary>
        /// <param name="root">Корневой объект UnitOfWork</param>
        public AggregatedUnitOfWork(IUnitOfWork root)
        {
            m_root = root;
        }

        /// <summary>
        /// Подключение
        /// </summary>
        /// <param name="additionalUnitOfWork">Вспомогательный класс реализации паттерна UnitOfWork</param>
        public void Attach(IUnitOfWork additionalUnitOfWork)
        {
            // Only units of work of the same concrete type as the root may join, since they are
            // meant to share the root's database; a mismatch throws with an empty message naming
            // the parameter.
            if(m_root.GetType() != additionalUnitOfWork.GetType())
            {
                throw new ArgumentException(string.Empty, nameof(additionalUnitOfWork));
            }

            // Adding the same unit twice keeps a single entry.
            m_unitsOfWork.AddIfUnique(additionalUnitOfWork);
        }

        /// <summary>
        /// Закоммитить транзакцию
        /// </summary>
        public void CommitTransaction()
        {
            // Transactions are not handled here: start, commit and rollback all throw
            // NotImplementedException, so callers must not rely on them.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Начать транзакцию
        /// </summary>
        public void StartTransaction()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Откатить транзакцию
        /// </summary>
        public void RollbackTransaction()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Работа с EF
        /// </summary>
        public IDatabase Database => m_root.Database;

        /// <summary>
        /// Наследованный метод
        /// </summary>
        public void Dispose()
        {
            m_root.Dispose();
            m_unitsOfWork.ForEach(x => x.Dispose());
        }
    }
}
