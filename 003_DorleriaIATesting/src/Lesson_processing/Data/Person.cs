using System;

namespace Dorleria.IA_Testing.Lesson_processing.Data
{
	/// <summary>
	/// Представляет конкретного экзаменующегося
	/// </summary>
	class Person : IPerson
	{
		/// <summary>
		/// Идентификатор экзаменующегося
		/// </summary>
		public Guid Id { get; set; }

		/// <summary>
		/// Имя
		/// </summary>
		public string Name { get; set; }
        /// <summary>
        /// Номер по порядку
        /// </summary>
        public int SequenceNumber { get; set; }
    }
}
