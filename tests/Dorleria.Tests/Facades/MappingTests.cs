/*
 * Checks the shared mapper, Composition.Mapper, across three kinds of records: the program's
 * Common.Data types, the user-database entities and the catalog records. Each test maps one way
 * and then, where it matters, back, and compares the fields that the conversion changes: custom
 * against read-only, answer numbering and the position of the right answer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using Dorleria.NetExam.Infrastructure.Common.Data;
using Dorleria.NetExam.Infrastructure.LiteDB.Services.Catalogizer.Data;
using Dorleria.Tests.Support;
using Xunit;
using Entities = Dorleria.NetExam.Infrastructure.EF.Shared.Entities;

namespace Dorleria.Tests.Facades
{
    public class MappingTests
    {
        private readonly IMapper m_mapper = Composition.Mapper;

        [Fact]
        public void CustomTicketIsTheOneThatIsNotReadOnly()
        {
            // IsCustom is the negation of IsReadOnly in both directions.
            Assert.True(m_mapper.Map<Ticket>(new Entities.Ticket { IsReadOnly = false }).IsCustom);
            Assert.False(m_mapper.Map<Ticket>(new Entities.Ticket { IsReadOnly = true }).IsCustom);
            Assert.False(m_mapper.Map<Entities.Ticket>(new Ticket { IsCustom = true }).IsReadOnly);
            Assert.True(m_mapper.Map<Entities.Ticket>(new Ticket { IsCustom = false }).IsReadOnly);
        }

        [Fact]
        public void QuestionGoesToTheUserDatabaseWithItsAnswersAndBack()
        {
            // The answers carry numbers 5 and 7, which the mapping does not keep.
            var question = new Question
            {
                Id = Guid.NewGuid(), Text = "Q", Comments = "C", ImageId = Guid.NewGuid(), OriginalNum = 3,
                Answers = new List<Answer> { new Answer(5, "wrong", false), new Answer(7, "right", true) }
            };

            var entity = m_mapper.Map<Entities.Question>(question);

            Assert.Equal((question.Text, question.Comments, question.ImageId, question.OriginalNum),
                (entity.Text, entity.Comments, entity.ImageId, entity.OriginalNum));
            var answers = entity.Answers.ToList();
            // The entity renumbers the answers 0 and 1 by list position, whatever numbers they
            // had.
            Assert.Equal(new[] { 0, 1 }, answers.Select(x => x.OrdinalNumber));
            Assert.Equal(new[] { false, true }, answers.Select(x => x.IsCorrect));
            // Each answer entity gets the question's Id as its QuestionId and an Id of its own.
            Assert.All(answers, x => Assert.Equal(question.Id, x.QuestionId));
            Assert.NotEqual(answers[0].Id, answers[1].Id);

            var back = m_mapper.Map<Question>(entity);
            // Mapping back keeps the answers in order, with the wrong one first.
            Assert.Equal(new[] { "wrong", "right" }, back.Answers.Select(x => x.Text));
            Assert.Equal(question.ImageId, back.ImageId);
        }

        [Fact]
        public void CatalogRecordsBecomeTheProgramsRecords()
        {
            var imageId = Guid.NewGuid();
            // The positional arguments end with three answers and CorrectAnswer 2, counted from 1.
            var catalogQuestion = new CatalogQuestion(Guid.NewGuid(), Guid.NewGuid(), "Q", "why", imageId, Guid.NewGuid(),
                new[] { "a", "b", "c" }, 2);

            var question = m_mapper.Map<Question>(catalogQuestion);

            Assert.Equal((catalogQuestion.Id, "why", (Guid?)imageId), (question.Id, question.Comments, question.ImageId));
            Assert.Equal(new[] { 0, 1, 2 }, question.Answers.Select(x => x.OrdinalNumber));
            // CorrectAnswer 2 marks the answer at index 1, the second of three.
            Assert.Equal(new[] { false, true, false }, question.Answers.Select(x => x.IsCorrect));

            // A catalog group maps to a transport category pack and keeps its name.
            var pack = m_mapper.Map<TransportCategoryPack>(new CatalogGroup(Guid.NewGuid(), Guid.NewGuid(), "A, B", "", null, null));
            Assert.Equal("A, B", pack.Name);
            // The theme takes its Id from the catalog leaf group's Id; imageId is just a Guid
            // reused here.
            var theme = m_mapper.Map<Theme>(new CatalogLeafGroup(Id: imageId, Name: "1. Общие"));
            Assert.Equal((imageId, "1. Общие"), (theme.Id, theme.Name));
        }

        [Fact]
        public void StoredQuestionKeepsItsRightAnswerInCatalogForm()
        {
            // A stored question numbers its answers from 0; the catalog counts the right one from 1.
            var stored = new Entities.Question { Id = Guid.NewGuid(), Text = "Q", Answers = new List<Entities.Answer>
            {
                new Entities.Answer { Text = "a", OrdinalNumber = 0, IsCorrect = true }, new Entities.Answer { Text = "b", OrdinalNumber = 1 }
            } };

            var catalogQuestion = m_mapper.Map<CatalogQuestion>(stored);

            // The right answer has OrdinalNumber 0, so the catalog form gets CorrectAnswer 0 + 1 =
            // 1.
            Assert.Equal((stored.Id, "Q", 1), (catalogQuestion.Id, catalogQuestion.Text, catalogQuestion.CorrectAnswer));
            // Mapping the catalog form on to a program question marks the first answer again, so
            // nothing shifts over the round trip.
            Assert.Equal(new[] { true, false }, m_mapper.Map<Question>(catalogQuestion).Answers.Select(x => x.IsCorrect));
        }
    }
}
