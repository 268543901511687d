/*
 * Manages questions through the shared service base. Deleting a question first deletes each of its
 * answers. Archiving copies the question and its answers into new rows marked IsArchive, then
 * moves every test result that pointed at the original question over to the copy. The answer and
 * test result services are resolved through factories and built only on their first use.
 * MustBeArchived checks whether any test result refers to a question.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using Dorleria.Toolkit.Patterns;

namespace Dorleria.NetExam.Infrastructure.EF.Shared.Services.Impl
{
    /// <summary>
    /// Question service implementation.
    /// </summary>
    public class QuestionService : ServiceBase<IRepository<Question>, Question>, IQuestionService
    {
        #region Attributes

        /// <summary>
        /// Built by the answer service factory on the first access to Value, not when this service
        /// is constructed.
        /// </summary>
        private readonly Lazy<IAnswerService> m_answerService;
        private readonly Lazy<ITestResultService> m_testResultService;

        #endregion

        #region Public methods

        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="repository">Repository.</param>
        /// <param name="unitOfWork">Unit of work.</param>
        /// <param name="answerServiceFactory">Answer service factory.</param>
        /// <param name="testResultServiceFactory">Test result service factory.</param>
        public QuestionService(
            IRepository<Question> repository,
            IUnitOfWork unitOfWork,
            IFactory<IAnswerService> answerServiceFactory,
            IFactory<ITestResultService> testResultServiceFactory) : 
            base(repository, unitOfWork)
        {
            // TestResultService takes an IQuestionService in its constructor, so passing Create
            // uncalled means neither service has to be built while the other is being built.
            m_answerService = new Lazy<IAnswerService>(answerServiceFactory.Create);
            m_testResultService = new Lazy<ITestResultService>(testResultServiceFactory.Create);
        }

        /// <summary>
        /// Deletes question.
        /// </summary>
        /// <param name="entity">Question.</param>
        /// <param name="saveAutomatically">Save changes automatically.</param>
        public override void Delete(Question entity, bool saveAutomatically = true)
        {
            // ToList takes a snapshot first because deleting an answer can remove it from
            // entity.Answers, which would change the collection while it is being enumerated.
            foreach (var answer in entity.Answers.ToList())
            {
                // Each answer is deleted with the caller's saveAutomatically flag.
                m_answerService.Value.Delete(answer, saveAutomatically);
            }

            // The question goes last, once no answers refer to it any more.
            base.Delete(entity, saveAutomatically);
        }

        /// <summary>
        /// Gets all original question numbers for tickets.
        /// </summary>
        /// <param name="ticketId">Ticket id.</param>
        /// <returns>Original question numbers list.</returns>
        public List<int> GetOrdinalsByTicketId(Guid ticketId)
        {
            // OriginalNum is nullable, and GetValueOrDefault turns a missing number into 0. For
            // example, questions numbered 3, null and 7 give [3, 0, 7]. Duplicates are kept.
            return SelectAll().Where(item => item.TicketId == ticketId).Select(item => item.OriginalNum).Select(x => x.GetValueOrDefault()).ToList();
        }

        /// <summary>
        /// Archives question.
        /// </summary>
        /// <param name="question">Question.</param>
        public void ArchiveQuestion(Question question)
        {
            // Copy question to archive
            Question clone = new Question
            {
                Id = Guid.NewGuid(),
                Text = question.Text,
                IsReadOnly = question.IsReadOnly,
                ImageId = question.ImageId,
                Comments = question.Comments,
                OriginalNum = question.OriginalNum,
                IsArchive = true,
                TicketId = question.TicketId,
                CategoryId = question.CategoryId
            };
            // The copy has a fresh Id and IsArchive set to true, and it keeps the ticket and
            // category of the original.
            Insert(clone);

            foreach (Answer answer in question.Answers)
            {
                // Each answer copy gets a fresh Id and is linked to the clone through the Question
                // navigation property rather than by an id value.
                Answer clonedAnswer = new Answer
                {
                    Id = Guid.NewGuid(),
                    Text = answer.Text,
                    IsCorrect = answer.IsCorrect,
                    OrdinalNumber = answer.OrdinalNumber,
                    Question = clone
                };
                m_answerService.Value.Insert(clonedAnswer);
            }

            // Update TestResults
            IQueryable<TestResult> testResults = m_testResultService.Value.SelectAll().Where(w => w.QuestionId == question.Id);
            // The query runs when the loop starts. Each result found is re-pointed at the archived
            // copy, so the original question no longer has those test results.
            foreach(TestResult testResult in testResults)
            {
                testResult.Question = clone;
            }
        }

        /// <summary>
        /// Checks if question must be archived.
        /// </summary>
        /// <param name="questionId">Question id.</param>
        /// <returns>True, if the question must be archived.</returns>
        public bool MustBeArchived(Guid questionId)
        {
            // True if any test result references this question id, whatever its date or student.
            return m_testResultService.Value.SelectAll().Any(x => x.QuestionId == questionId);
        }

        #endregion
    }
}
