namespace Dorleria.NetExam.Infrastructure.Common.Data
{
    public class Answer
    {
        public Answer()
        {
        }

        public Answer(int ordinalNumber, string text, bool isCorrect)
        {
            OrdinalNumber = ordinalNumber;
            Text = text;
            IsCorrect = isCorrect;
        }

        /// <summary>
        /// Zero-based position of the answer in its question.
        /// </summary>
        public int OrdinalNumber { get; set; }

        public string Text { get; set; }

        public bool IsCorrect { get; set; }

        /// <summary>
        /// Chosen by the candidate during keyboard testing.
        /// </summary>
        public bool IsSelected { get; set; }
    }
}
