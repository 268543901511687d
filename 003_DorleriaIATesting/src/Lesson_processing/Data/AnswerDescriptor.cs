/*
 * Holds a list of answer strings and a separate list of right-answer flags.
 */
using System.Collections.Generic;

namespace Dorleria.IA_Testing.Lesson_processing.Data
{
	public class AnswerDescriptor
	{
		public readonly List<bool> IsRightAnswer = new();
		public readonly List<string> AnswerList = new();
	}
}
