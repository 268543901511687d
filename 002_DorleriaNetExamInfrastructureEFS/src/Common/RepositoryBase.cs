using System;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Common
{
	/// <summary>
	/// Базовый класс репозитриев
	/// </summary>
	public abstract class RepositoryBase<TEntity> : RepositoryBase<TEntity, Guid>, IRepository<TEntity>
		where TEntity : class, IEntity
	{
		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="unitOfWork">Объект UnitOfWork</param>
		protected RepositoryBase(IUnitOfWork unitOfWork)
			: base(unitOfWork)
		{
		}
	}
}
