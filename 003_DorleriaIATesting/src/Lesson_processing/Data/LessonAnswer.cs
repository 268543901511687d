using System;

namespace Dorleria.IA_Testing.Lesson_processing.Data
{
	public class LessonAnswer
	{
		/// <summary>
		/// The numeric values are fixed: right is 1, wrong is 0 and missed is -1.
		/// </summary>
		public enum ENAnswer : int
		{
			Right = 1,
			Error = 0,
			Miss = -1,
		}
		public Guid QuestionId { get; set; }

		public Guid PersonId { get; set; }

		/// <summary>
		/// Это номер ответа 
		/// </summary>
		public int AnswerNumber { get; set; }

		/// <summary>
		/// The time from asking the question to calling the CountAnswers method by the question manager.
		/// </summary>
		public TimeSpan AnswerTime { get; set; }

		/// <summary>
		/// Description of the answer
		/// </summary>
		public ENAnswer Answer { get; set; }

		public bool IsRightAnswer
		{
			get => Answer == ENAnswer.Right;
			// Setting false records Error, never Miss, so a miss can only be set through Answer.
			set => Answer = value ? ENAnswer.Right : ENAnswer.Error;
		}

		public bool IsMissAnswer
		{
			get => Answer == ENAnswer.Miss;
		}
		/// <summary>
		/// Indicates whether the answer has been saved by the backup mechanism
		/// </summary>
		public bool IsSaved { get; set; } = false;
	}
}
