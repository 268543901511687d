/*
 * A placeholder Answer whose AddNewAnswer raises AddNewAnswerEvent, doing nothing when no handler
 * is attached.
 */
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

namespace Dorleria.IA_Testing.Tickets_processing.Questions_processing
{
    class FakeAnswer : Answer
    {
        public delegate void AddNewAnswerDelegate();
        public event AddNewAnswerDelegate AddNewAnswerEvent;

        private void OnAddNewAnswer()
        {
            AddNewAnswerEvent?.Invoke();
        }

        public void AddNewAnswer()
        {
            OnAddNewAnswer();
        }
    }
}
