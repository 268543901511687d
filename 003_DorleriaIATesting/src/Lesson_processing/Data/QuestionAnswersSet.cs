using System;
using System.Collections.Generic;

namespace Dorleria.IA_Testing.Lesson_processing.Data
{
	/// <summary>
	/// Данные по коллекции ответов на один вопрос
	/// </summary>
	public class QuestionAnswersSet
	{
		/// <summary>
		/// ID вопроса, по которому были получены ответы
		/// </summary>
		public Guid QuestionId { get; set; } = Guid.Empty;

		/// <summary>
		/// Ответы на этот вопрос
		/// </summary>
		public readonly Dictionary<Guid, List<LessonAnswer>> QuestionAnswers = new Dictionary<Guid, List<LessonAnswer>>();

		/// <summary>
		/// Добавить ответ к коллекции
		/// </summary>
		/// <param name="id">ID персонажа - владельца ответа</param>
		/// <param name="lessonAnswer">описатель ответа</param>
		public void Add(Guid id, LessonAnswer lessonAnswer)
		{
			// Adding keeps every attempt per person in order, whereas Update replaces only the
			// last one.
			if (!QuestionAnswers.TryGetValue(id, out var answerList))
			{
				answerList = new List<LessonAnswer>();
				QuestionAnswers[id] = answerList;
			}
			answerList.Add(lessonAnswer);
		}

		/// <summary>
		/// Обновить ответ на вопрос
		/// </summary>
		/// <param name="id">ID персонажа - владельца ответа</param>
		/// <param name="lessonAnswer">описатель ответа</param>
		public void Update(Guid id, LessonAnswer lessonAnswer)
		{
			// Update on a person with no answers behaves like Add: the list is created and the
			// answer appended.
			if (!QuestionAnswers.TryGetValue(id, out var answerList))
			{
				answerList = new List<LessonAnswer>();
				QuestionAnswers[id] = answerList;
			}
			// Only the most recent answer is overwritten; earlier entries stay, so a list of three
			// keeps its first two.
			if (answerList.Count == 0)
				answerList.Add(lessonAnswer);
			else
				answerList[answerList.Count - 1] = lessonAnswer;
		}
	}
}
