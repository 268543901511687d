/*
 * Checks the rules of the services against the run's shared SQLite database through DataLayer.
 * Each step of a test runs in a new DataLayer, so every read comes from the database and not from
 * entities that an earlier unit of work still holds. Seed inserts a linked set of rows and commits
 * them once. Unique names and new Guids keep each test's rows apart from the rows that other tests
 * leave behind.
 */
using System;
using System.Linq;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using Dorleria.NetExam.Infrastructure.EF.Shared.Repositories;
using Dorleria.Tests.Support;
using Xunit;

namespace Dorleria.Tests.UserDatabase
{
    [Collection(SqliteCollection.Name)]
    public class ServiceRulesTests
    {
        /// <summary>
        /// A fixed moment, so results can be looked up by the exact date later.
        /// </summary>
        private static readonly DateTime s_testDt = new DateTime(2024, 5, 17, 10, 30, 0);

        /// <summary>
        /// The prefix followed by eight hex characters of a new Guid, for example "nick" +
        /// "3f2a9c1b".
        /// </summary>
        private static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// An instructor with a group of one student, a ticket of one question with two answers,
        /// and the student's result on that question.
        /// </summary>
        private sealed class Seed
        {
            public Instructor Instructor;
            public TicketCategory Category;
            public Group Group;
            public Student Student;
            public Ticket Ticket;
            public Question Question;
            /// <summary>
            /// Stays null when the seed is built with withResult set to false.
            /// </summary>
            public TestResult Result;

            /// <summary>
            /// Rows are inserted parents first: the instructor and category before the group, and
            /// the group before its link and student. Each insert passes false, and the rows reach
            /// the database with the single CommitTransaction at the end.
            /// </summary>
            public Seed(DataLayer data, bool withResult = true)
            {
                Instructor = new Instructor { Id = Guid.NewGuid(), Nick = Unique("nick") };
                Category = new TicketCategory { Id = Guid.NewGuid(), Name = Unique("C"), OrdinalNum = 1 };
                Group = new Group { Id = Guid.NewGuid(), Name = Unique("G"), Created = s_testDt, TicketCategoriesId = Category.Id };
                Student = new Student { Id = Guid.NewGuid(), Name = "Student", GroupId = Group.Id, Code = 1 };
                Ticket = new Ticket { Id = Guid.NewGuid(), Name = "Ticket", CategoryId = Category.Id, InstructorsId = Instructor.Id };
                Question = new Question { Id = Guid.NewGuid(), Text = "Question", TicketId = Ticket.Id, OriginalNum = 0 };
                data.Instructors.Insert(Instructor, false);
                data.Categories.Insert(Category, false);
                data.Groups.Insert(Group, false);
                data.Links.Insert(new InstructorsToGroupsLink { Id = Guid.NewGuid(), GroupsId = Group.Id, InstructorsId = Instructor.Id }, false);
                data.Students.Insert(Student, false);
                data.Tickets.Insert(Ticket, false);
                data.Questions.Insert(Question, false);
                data.Answers.Insert(new Answer { Id = Guid.NewGuid(), QuestionId = Question.Id, Text = "Yes", IsCorrect = true }, false);
                // Only the second answer gets OrdinalNumber 1. The first keeps the default, and
                // the archive test relies on that to order "Yes" before "No".
                data.Answers.Insert(new Answer { Id = Guid.NewGuid(), QuestionId = Question.Id, Text = "No", OrdinalNumber = 1 }, false);
                if (withResult)
                {
                    Result = new TestResult
                    {
                        Id = Guid.NewGuid(), QuestionId = Question.Id, StudentId = Student.Id, TicketId = Ticket.Id,
                        TestDt = s_testDt, IsRightAnswer = 1
                    };
                    data.Results.Insert(Result, false);
                }

                data.UnitOfWork.CommitTransaction();
            }
        }

        [SqliteFact]
        public void GroupNameTakesTheFirstFreeNumber()
        {
            // A prefix unique to this test, so groups named by other tests take none of its
            // numbers.
            var prefix = Unique("N");
            using (var data = new DataLayer())
            {
                data.Groups.Insert(new Group { Id = Guid.NewGuid(), Name = prefix + 1, Created = s_testDt });
                data.Groups.Insert(new Group { Id = Guid.NewGuid(), Name = prefix + 3, Created = s_testDt });

                // With prefix1 and prefix3 taken, the gap 2 is chosen and not 4, the number after
                // the highest.
                Assert.Equal(prefix + 2, data.Groups.GenerateGroupName(prefix));
            }
        }

        [SqliteFact]
        public void DeleteSafeRemovesTheGroupWithItsStudentsResultsAndLinks()
        {
            Seed seed;
            using (var data = new DataLayer())
            {
                seed = new Seed(data);
            }

            using (var data = new DataLayer())
            {
                // The group is read in the same DataLayer, so DeleteSafe gets an entity this unit
                // of work tracks.
                data.Groups.DeleteSafe(data.Groups.Get(seed.Group.Id));
            }

            using (var data = new DataLayer())
            {
                Assert.False(data.Groups.Exists(seed.Group.Id));
                Assert.False(data.Students.Exists(seed.Student.Id));
                Assert.False(data.Results.Exists(seed.Result.Id));
                // The link rows go too, so the instructor below lists no group.
                Assert.False(data.Links.Any(x => x.GroupsId == seed.Group.Id));
                Assert.Empty(data.Groups.GetGroupsByInstructor(seed.Instructor.Id));
            }
        }

        [SqliteFact]
        public void TicketWithResultsIsArchivedAndOneWithoutIsDeleted()
        {
            // Only "used" has a result on its question; "unused" has none.
            Seed used, unused;
            using (var data = new DataLayer())
            {
                used = new Seed(data);
                unused = new Seed(data, withResult: false);
            }

            using (var data = new DataLayer())
            {
                // Each seed has its own instructor with one ticket, so Single holds.
                data.Tickets.DeleteSafe(data.Tickets.SelectByInstructorId(used.Instructor.Id).Single());
                data.Tickets.DeleteSafe(data.Tickets.SelectByInstructorId(unused.Instructor.Id).Single());
            }

            using (var data = new DataLayer())
            {
                // The ticket with a result stays, marked as archived together with its question,
                // while the ticket without one is removed along with its question.
                Assert.True(data.Tickets.Get(used.Ticket.Id).IsArchive);
                Assert.True(data.Questions.Get(used.Question.Id).IsArchive);
                Assert.False(data.Tickets.Exists(unused.Ticket.Id));
                Assert.False(data.Questions.Exists(unused.Question.Id));
            }
        }

        [SqliteFact]
        public void DeletedStudentTakesItsResults()
        {
            Seed seed;
            using (var data = new DataLayer())
            {
                seed = new Seed(data);
            }

            using (var data = new DataLayer())
            {
                // A plain Delete on the student also removes the student's results.
                data.Students.Delete(data.Students.Get(seed.Student.Id));
            }

            using (var data = new DataLayer())
            {
                Assert.False(data.Students.Exists(seed.Student.Id));
                Assert.False(data.Results.Any(x => x.StudentId == seed.Student.Id));
            }
        }

        [SqliteFact]
        public void QuestionWithResultsIsArchivedAsACopyThatTakesTheResults()
        {
            Seed seed;
            using (var data = new DataLayer())
            {
                seed = new Seed(data);
                // A question with a result must be archived; an id that matches no question gives
                // false.
                Assert.True(data.Questions.MustBeArchived(seed.Question.Id));
                Assert.False(data.Questions.MustBeArchived(Guid.NewGuid()));
            }

            using (var data = new DataLayer())
            {
                // ArchiveQuestion leaves saving to the caller, so the commit follows it.
                data.Questions.ArchiveQuestion(data.Questions.Get(seed.Question.Id));
                data.UnitOfWork.CommitTransaction();
            }

            using (var data = new DataLayer())
            {
                // The copy is the only archived question on the ticket, and its answers in
                // OrdinalNumber order are "Yes" then "No".
                var copy = data.Questions.Single(x => x.TicketId == seed.Ticket.Id && x.IsArchive);
                Assert.Equal(new[] { "Yes", "No" }, copy.Answers.OrderBy(x => x.OrdinalNumber).Select(x => x.Text));
                // The result now points at the copy, so the original has no results left and no
                // longer has to be archived.
                Assert.Equal(copy.Id, data.Results.Get(seed.Result.Id).QuestionId);
                Assert.False(data.Questions.MustBeArchived(seed.Question.Id));
            }
        }

        [SqliteFact]
        public void TicketLoadedWithoutIncludesReadsItsQuestionsAndInstructor()
        {
            Seed seed;
            using (var data = new DataLayer())
            {
                seed = new Seed(data, withResult: false);
            }

            using (var data = new DataLayer())
            {
                // Get with no includes still reaches the ticket's Questions and Instructor.
                var ticket = data.Tickets.Get(seed.Ticket.Id);
                Assert.Equal(seed.Question.Id, ticket.Questions.Single().Id);
                Assert.Equal(seed.Instructor.Nick, ticket.Instructor.Nick);
            }
        }

        [SqliteFact]
        public void QuestionDeletedWithoutSavingKeepsItsAnswersUntilTheCommit()
        {
            Seed seed;
            using (var data = new DataLayer())
            {
                seed = new Seed(data, withResult: false);
            }

            using (var data = new DataLayer())
            {
                // Delete is called with false and the DataLayer is disposed without a commit, so
                // both answers are still there in the next DataLayer.
                data.Questions.Delete(data.Questions.Get(seed.Question.Id), false);
            }

            using (var data = new DataLayer())
            {
                Assert.Equal(2, data.Answers.Count(x => x.QuestionId == seed.Question.Id));
            }
        }

        [SqliteFact]
        public void ImageIsFoundByNameOrThroughItsMapping()
        {
            var name = Unique("new") + ".png";
            var oldName = Unique("old") + ".png";
            using (var data = new DataLayer())
            {
                var image = new Image { Id = Guid.NewGuid(), Name = name, SmallImage = new byte[] { 1 } };
                data.Images.Insert(image);
                // Maps the old file name to the image's current name through the same unit of
                // work.
                new ImageMappingRepository(data.UnitOfWork)
                    .Insert(new ImageMapping { SourceFileName = oldName, TargetFileName = name });

                Assert.Equal(image.Id, data.Images.GetByName(name).Id);
                Assert.Equal(image.Id, data.Images.GetByName(oldName).Id);
                Assert.Null(data.Images.GetByName(Unique("none")));
            }
        }

        [SqliteFact]
        public void LoginIsTakenWhateverItsCaseAndSpacesButNotByItsOwner()
        {
            var login = Unique("Login");
            using (var data = new DataLayer())
            {
                var instructor = new Instructor { Id = Guid.NewGuid(), Nick = login };
                data.Instructors.Insert(instructor);

                // A padded, lowercased form of the login still counts as taken. Guid.Empty
                // excludes no owner.
                Assert.True(data.Instructors.UserExists(" " + login.ToLowerInvariant() + " ", Guid.Empty));
                var cyrillic = new Instructor { Id = Guid.NewGuid(), Nick = Unique("Иван") };
                data.Instructors.Insert(cyrillic);
                // Lowercasing a Cyrillic nick still matches, so the comparison ignores case beyond
                // ASCII letters.
                Assert.True(data.Instructors.UserExists(cyrillic.Nick.ToLower(), Guid.Empty));
                // Passing the owner's id leaves the owner's own row out, so the login is not taken
                // by its owner.
                Assert.False(data.Instructors.UserExists(login, instructor.Id));
                Assert.False(data.Instructors.UserExists(Unique("Other"), Guid.Empty));
            }
        }

        [SqliteFact]
        public void CustomCategoriesLeaveOutDangerousGoodsAndComeInOrder()
        {
            // Inserted out of their OrdinalNum order (1002, 1001, 1000). The third name starts
            // with "ОГ. ", which the list below leaves out.
            var second = new TicketCategory { Id = Guid.NewGuid(), Name = Unique("B"), OrdinalNum = 1002 };
            var first = new TicketCategory { Id = Guid.NewGuid(), Name = Unique("A"), OrdinalNum = 1001 };
            var dangerous = new TicketCategory { Id = Guid.NewGuid(), Name = "ОГ. " + Unique(""), OrdinalNum = 1000 };
            using (var data = new DataLayer())
            {
                data.Categories.BatchInsert(new[] { second, first, dangerous });

                var list = data.Categories.GetCustomCategoryList().Select(x => x.Id).ToList();
                // Other tests' categories may be in the list, so only the relative order of the
                // two, by OrdinalNum, is checked.
                Assert.True(list.IndexOf(first.Id) < list.IndexOf(second.Id) && list.IndexOf(first.Id) >= 0);
                Assert.DoesNotContain(dangerous.Id, list);
                // Lookup by id refuses the left-out category as well.
                Assert.Null(data.Categories.GetCustomCategoryById(dangerous.Id));
                // Lookup by name ignores case.
                Assert.Equal(first.Id, data.Categories.GetByName(first.Name.ToLowerInvariant()).Id);
            }
        }

        [SqliteFact]
        public void ResultsAreFoundByDateGroupAndStudent()
        {
            Seed seed;
            using (var data = new DataLayer())
            {
                seed = new Seed(data);
            }

            using (var data = new DataLayer())
            {
                // Date, group and student find the single result, with its Question loaded.
                var found = data.Results.SelectByDateAndGroupAndStudent(s_testDt, seed.Group, seed.Student).Single();
                Assert.Equal(seed.Result.Id, found.Id);
                Assert.Equal("Question", found.Question.Text);
                // A null student gives every result of the group on that date; the next day gives
                // none.
                Assert.Single(data.Results.SelectByDateAndGroupAndStudent(s_testDt, seed.Group, null));
                Assert.Empty(data.Results.SelectByDateAndGroupAndStudent(s_testDt.AddDays(1), seed.Group, null));
                Assert.True(data.Results.ExistsByGroupId(seed.Group.Id));
                // SelectWithQuestion also loads the result's Ticket.
                Assert.Equal("Ticket", data.Results.SelectWithQuestion().Single(x => x.Id == seed.Result.Id).Ticket.Name);
            }
        }
    }
}
