/*
 * Round-trips a TicketFile dataset through XML. The test fills one ticket, two questions and one
 * answer, writes them to a temporary file, reads that file into a fresh TicketFile, and compares
 * every field, including those that were left unset.
 */
using System;
using System.IO;
using System.Linq;
using Dorleria.IA_Testing.Tickets_processing.ExportImport;
using Xunit;

namespace Dorleria.Tests.ExportImport
{
    public class TicketFileTests
    {
        /// <summary>
        /// Fills the rows as Replication.Export does: a question with a comment and a user image,
        /// and one with neither, whose image name is empty.
        /// </summary>
        [Fact]
        public void ExportedFileReadsBackWithItsRowsAndEmptyFieldsAsNull()
        {
            var exported = new TicketFile();
            // NewRow returns an untyped DataRow, so it is cast to the typed row to reach the named
            // columns; the row is only part of the table after AddTicketsRow.
            var ticket = (TicketFile.TicketsRow)exported.Tickets.NewRow();
            ticket.id = Guid.NewGuid();
            ticket.instructor_id = Guid.NewGuid();
            ticket.category_orginal_num = 2;
            ticket.name = "Тест 1";
            exported.Tickets.AddTicketsRow(ticket);

            var withImage = NewQuestion(exported, ticket.id, 0);
            withImage.comments = "Пункт 6.2";
            withImage.image_name = "user image";
            // The bytes include 0 and 255, the two ends of the byte range, and must come back
            // unchanged.
            withImage.image = new byte[] { 1, 2, 3, 0, 255 };
            withImage.question_category_id = Guid.NewGuid();
            exported.Questions.AddQuestionsRow(withImage);
            var bare = NewQuestion(exported, ticket.id, 1);
            // The empty name must read back as null or empty, and the checks at the end accept
            // either.
            bare.image_name = string.Empty;
            exported.Questions.AddQuestionsRow(bare);

            var answer = exported.Answers.NewAnswersRow();
            answer.id = Guid.NewGuid();
            answer.question_id = bare.id;
            answer.text = "Да";
            answer.isCorrect = true;
            answer.Num = 1;
            exported.Answers.AddAnswersRow(answer);

            // GetTempFileName creates an empty file that WriteXml overwrites; the finally block
            // removes it even when an assertion fails.
            var file = Path.GetTempFileName();
            try
            {
                exported.WriteXml(file);
                var imported = new TicketFile();
                imported.ReadXml(file);

                var readTicket = imported.Tickets.Single();
                Assert.Equal((ticket.id, ticket.instructor_id, 2, "Тест 1"),
                    (readTicket.id, readTicket.instructor_id, readTicket.category_orginal_num, readTicket.name));

                var readWithImage = imported.Questions.Single(q => q.id == withImage.id);
                Assert.Equal((ticket.id, "Q0", 0, "Пункт 6.2", "user image"),
                    (readWithImage.ticket_id, readWithImage.text, readWithImage.OriginalNum, readWithImage.comments,
                        readWithImage.image_name));
                Assert.Equal(withImage.image, readWithImage.image);
                Assert.Equal(withImage.question_category_id, readWithImage.question_category_id);

                var readBare = imported.Questions.Single(q => q.id == bare.id);
                // The bare question's comments, image and category were never set; the test
                // expects null, null and Guid.Empty from the typed accessors rather than an
                // exception.
                Assert.Null(readBare.comments);
                Assert.Null(readBare.image);
                Assert.True(string.IsNullOrEmpty(readBare.image_name));
                Assert.Equal(Guid.Empty, readBare.question_category_id);

                var readAnswer = imported.Answers.Single();
                Assert.Equal((bare.id, "Да", true, 1),
                    (readAnswer.question_id, readAnswer.text, readAnswer.isCorrect, readAnswer.Num));
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Builds a question row without adding it, so the caller can set further columns first.
        /// For example, number 0 gives text "Q0" and OriginalNum 0, as the read-back check expects.
        /// </summary>
        private static TicketFile.QuestionsRow NewQuestion(TicketFile file, Guid ticketId, int number)
        {
            var question = (TicketFile.QuestionsRow)file.Questions.NewRow();
            question.id = Guid.NewGuid();
            question.ticket_id = ticketId;
            question.text = "Q" + number;
            question.OriginalNum = number;
            return question;
        }
    }
}
