/*
 * Moves tests between the database and XML files built on the TicketFile data set, for the current
 * instructor. Import reads a chosen file, and BrieflyValidateTicketFile turns each ticket row into
 * an ImportTicket marked as a plain add, a name clash or a missing category. After the user
 * confirms in ImportForm, ImportTickets writes the checked entries inside one transaction, and
 * ImportQuestions, ImportImage and ImportAnswers build each test's questions, images and answers.
 * Export goes the other way: it fills ticket, question and answer rows linked by ids and writes
 * them where a save dialog points. MainWindow.ViewModel.IsBusy is raised around the slow steps and
 * lowered before any dialog or message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Dorleria.IA_Testing.Modal_Windows;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using Dorleria.NetExam.Infrastructure.EF.Shared.Services;
using Dorleria.Toolkit.Extensions;
using Dorleria.Toolkit.Localization;
using Unity;

using Dorleria.NetExam.Infrastructure.EF.Shared.Extensions;

namespace Dorleria.IA_Testing.Tickets_processing.ExportImport
{
    /// <summary>
    /// логика экспорта и импорта тестов вынесена в отдельный класс, чтобы разгрузить MainWindowViewModel
    /// </summary>
    class Replication
    {
        
        #region dependencies
        /// <summary>
        /// Unity fills these properties through [Dependency] only when the instance is built or
        /// built up by a container. A Replication created with plain new leaves them null, and the
        /// import methods would fail on first use; Export uses none of them.
        /// </summary>
        [Dependency]
        public ITicketCategoryService TicketCategoryService { get; set; }

        [Dependency]
        public ITicketService TicketService { get; set; }

        [Dependency]
        public IInstructorService InstructorService { get; set; }

        [Dependency]
        public IImagesService ImagesService { get; set; }

        [Dependency]
        public IAnswerService AnswerService { get; set; }

        [Dependency]
        public ITestResultService TestResultService { get; set; }

        [Dependency]
        public IQuestionService QuestionService { get; set; }

        [Dependency]
        public IQuestionCategoryService QuestionCategoryService { get; set; }

        #endregion

        /// <summary>
        /// поверхностная проверка тестового файла: если файл содержит корректные данные, то метод вернет DataSet для дальнейших манипуляций
        /// </summary>
        List<ImportTicket> BrieflyValidateTicketFile(TicketFile dataSet)
        {
            var tmpImportTickets = new List<ImportTicket>();
            // Only custom categories are fetched, so a ticket row whose category ordinal matches
            // none of them is reported as MissingCategory.
            var allCat = TicketCategoryService.GetCustomCategoryList();
            foreach (TicketFile.TicketsRow ticket in dataSet.Tickets)
            {
                Ticket updateTicket = null;
                ImportTicketAction action;

                // A clash is a non-archived test of the current instructor with the same name and
                // the same category ordinal. The match is kept in UpdateTicket so ImportTickets
                // can delete and replace it when the user keeps the original name.
                if (TicketService.SelectByInstructorId(ClientContext.CurrentInstructorId).Any(t => !t.IsArchive && t.Name == ticket.name && t.TicketCategory.OrdinalNum == ticket.category_orginal_num))
                {
                    updateTicket = TicketService.SelectByInstructorId(ClientContext.CurrentInstructorId).First(t => !t.IsArchive && t.Name == ticket.name && t.TicketCategory.OrdinalNum == ticket.category_orginal_num);
                    action = ImportTicketAction.ErrorName;
                }
                else
                {
                    action = ImportTicketAction.Add;
                }
                TicketCategory category = allCat.FirstOrDefault(t =>  t.OrdinalNum == ticket.category_orginal_num);
                if (category == null)
                {
                    // MissingCategory overrides ErrorName. Since there is no category name to
                    // localise, the category column shows the raw ordinal as text, for example
                    // "7".
                    action = ImportTicketAction.MissingCategory;
                    tmpImportTickets.Add(new ImportTicket
                        {
                            TicketName = ticket.name,
                            Action = action,
                            CategoryName = ticket.category_orginal_num.ToString(),
                            QuestionsCount = dataSet.Questions.Count(q => q.ticket_id == ticket.id),
                            TicketsRow = ticket,
                            UpdateTicket = updateTicket
                        }
                    );
                }
                else 
                    tmpImportTickets.Add(new ImportTicket
                    {
                        TicketName = ticket.name,
                        Action = action,
                        CategoryName = CategoryMapper.GetLocalizableName(category.Name),
                        QuestionsCount = dataSet.Questions.Count(q => q.ticket_id == ticket.id),
                        TicketsRow = ticket,
                        UpdateTicket = updateTicket
                    }
                );
            }
            // One entry per ticket row; an empty list means the file has no tickets, which Import
            // reports as a damaged or wrongly formatted file.
            return tmpImportTickets;
        }

        /// <summary>
        /// метод добавляет тесты из заранее созданного (в xml-фомате) файла в базу приложения
        /// возвращает true, если после операции стало доступно для закрытия главное окно и обновления списка тестов
        /// </summary>
        public bool Import()
        {
            var dialog = new Microsoft.Win32.OpenFileDialog
                {
                    DefaultExt = ".xml",
                    Filter = "Тесты (.xml)|*.xml"
                };
            // Cancelling the dialog returns false before the busy flag is touched.
            if (dialog.ShowDialog() != true)
                return false;
            MainWindow.ViewModel.IsBusy = true;
            var dataSet = new TicketFile();
            try
            {
                // Any read failure, such as malformed XML, is shown with the exception message and
                // ends the import with nothing written.
                dataSet.ReadXml(dialog.FileName);
            }
            catch (Exception exception)
            {
                LocalizableString msg =
                    LocalizableString.Create("Import.InvalidFileFormat", "Ошибка чтения файла. Возможно файл поврежден.\n{0}");
                msg.SetFormatArguments(exception.Message);
                MainWindow.ViewModel.IsBusy = false;
                MsgWindow.Show(Application.Current.MainWindow, msg, "", EMsgWindowType.Informaton);
                return false;
            }
            List<ImportTicket> importTickets = BrieflyValidateTicketFile(dataSet);
            bool changesSaved = false;
            if (importTickets.Any())
            {
                // Busy is lowered while ImportForm waits for the user, and it is raised again only
                // if the user confirms; a refusal falls through with changesSaved still false.
                MainWindow.ViewModel.IsBusy = false;
                if (ImportForm.ShowImportData(importTickets))
                {
                    MainWindow.ViewModel.IsBusy = true;
                    try
                    {
                        // ImportImage fills this with the names of images that are neither in the
                        // database nor carried in the file. Those questions are saved without an
                        // image, and the names are listed afterwards.
                        var skippedImages = new List<string>();
                        System.Threading.Thread.Sleep(0);
                        ImportTickets(importTickets, dataSet, skippedImages);
                        changesSaved = true;
                        MainWindow.ViewModel.IsBusy = false;
                        if (skippedImages.Any())
                        {
                            LocalizableString msg =
                                LocalizableString.Create("Import.ImagesMissing", "Следующие изображения не найдены:\n{0}");
                            msg.SetFormatArguments(string.Join(Environment.NewLine, skippedImages));
                            MsgWindow.Show(Application.Current.MainWindow, msg, "", EMsgWindowType.Informaton);
                        }
                    }
                    catch
                    {
                        // The exception itself is swallowed. The user sees only the generic
                        // corrupted-data message, and the method reports that nothing changed.
                        TicketService.UnitOfWork.RollbackTransaction();
                        MainWindow.ViewModel.IsBusy = false;
                        MsgWindow.Show(Application.Current.MainWindow,
                                       LocalizableString.Create("Import.DataCorrupted",
                                                                "Файл тестов содержит поврежденные данные."),
                                       "",
                                       EMsgWindowType.Informaton);
                        return false;
                    }
                }
            }
            else
            {
                MainWindow.ViewModel.IsBusy = false;
                MsgWindow.Show(Application.Current.MainWindow,
                               LocalizableString.Create("Import.FileCorrupted",
                                                        "Файл тестов либо поврежден, либо имеет не соответствующий формат."),
                               "",
                               EMsgWindowType.Informaton);
                return false;
            }
            // True only when the user checked at least one test and the write succeeded. The main
            // window's question list and data are reloaded before returning.
            if (importTickets.Any(x => x.IsChecked) && changesSaved)
            {
                MainWindow.Current.ForceQuestionListUpdate();
                MainWindow.Current.LoadDb();
                return true;
            }
            return false;
        }

        /// <summary>
        /// вставляет импортируемые тесты в БД. проверки на пересечение уже должны быть сделаны до вызова метода.
        /// </summary>
        void ImportTickets(IEnumerable<ImportTicket> importTickets, TicketFile dataSet, List<string> imagesSkipped)
        {
            // The progress window stays up for the whole import and is closed in the finally
            // block, whether the import succeeds or throws.
            MsgWindow.Show(Application.Current.MainWindow,
                           LocalizableString.Create("Import.PleaseWait", "Пожалуйста, подождите..."), "", EMsgWindowType.Progress);
            // Change tracking is switched off for the whole batch so that each Insert call does
            // not rescan every tracked entity; the original setting is put back before the commit.
            bool buffAutoDetectChangesEnabled = QuestionService.UnitOfWork.Database.AutoDetectChangesEnabled;
            QuestionService.UnitOfWork.Database.AutoDetectChangesEnabled = false;
            try
            {
                // One transaction for the whole import, committed at the end, so that Import's
                // rollback undoes all of it (the test results of a replaced test included).
                TicketService.UnitOfWork.StartTransaction();
                var allCat = TicketCategoryService.GetCustomCategoryList();
                // Only entries the user checked in ImportForm are written; the rest are ignored.
                foreach (ImportTicket impTicket in importTickets.Where(t => t.IsChecked))
                {
                    // The clashing test is replaced: it is reloaded by id, its test results are
                    // deleted, then the test itself. ToList takes a snapshot, so the loop walks a
                    // fixed list while results are deleted. If the test is gone, First throws and
                    // Import rolls the whole batch back.
                    if (impTicket.Action == ImportTicketAction.ErrorName &&
                        impTicket.UseAnalogName == false)
                    {
                        Ticket ticket = TicketService.SelectByInstructorId(ClientContext.CurrentInstructorId).First(t => t.Id == impTicket.UpdateTicket.Id);
                        ticket.TestResults.ToList().ForEach(t => TestResultService.Delete(t, false));
                        TicketService.Delete(ticket, false);
                    }

                    TicketFile.TicketsRow curTicketRow = impTicket.TicketsRow;
                    // The category is looked up again by ordinal among the custom categories.
                    // First throws when none matches, which aborts the whole import.
                    TicketCategory category = allCat.First(t => t.OrdinalNum == curTicketRow.category_orginal_num);
                    // The file name is kept for a plain add and for a replacement; any other
                    // action takes the trimmed AnalogName. For example, a clash where the user
                    // typed " Quiz 2 " as the analog name gives a new test named "Quiz 2" beside
                    // the old one.
                    var newTicket = new Ticket
                        {
                            Id = Guid.NewGuid(),
                            InstructorsId = ClientContext.CurrentInstructorId,
                            Instructor = InstructorService.Get(ClientContext.CurrentInstructorId),
                            TicketCategory = category,
                            CategoryId = category.Id,
                            Name =
                                (impTicket.Action == ImportTicketAction.Add ||
                                 impTicket.Action == ImportTicketAction.ErrorName &&
                                 impTicket.UseAnalogName == false)
                                    ? curTicketRow.name
                                    : impTicket.AnalogName.Trim(),
                            IsReadOnly = false
                        };

                    // The test's questions, images and answers are built and queued before the
                    // test itself is inserted.
                    ImportQuestions(dataSet, curTicketRow, newTicket, imagesSkipped);
                    TicketService.Insert(newTicket, false);
                    // Written inside the transaction, so the next test's image lookup finds the
                    // images this one added.
                    TicketService.UnitOfWork.Database.SaveChanges();
                }

                QuestionService.UnitOfWork.Database.AutoDetectChangesEnabled = buffAutoDetectChangesEnabled;
                // The transaction is committed here, once every checked test is in place; when
                // one fails, Import rolls them all back.
                TicketService.UnitOfWork.CommitTransaction();
            }
            finally
            {
                // Restored again here, so an exception before the commit still leaves change
                // detection as it was found.
                QuestionService.UnitOfWork.Database.AutoDetectChangesEnabled = buffAutoDetectChangesEnabled;
                MsgWindow.Close();
            }
        }

        private void ImportQuestions(TicketFile dataSet, TicketFile.TicketsRow curTicketRow, Ticket newTicket, List<string> imagesSkipped)
        {
            var questsToInsert = new List<Question>();
            // Questions belong to the test when their ticket_id equals the row's id, which is the
            // link Export writes.
            List<TicketFile.QuestionsRow> importQuestions = dataSet.Questions.Where(q => q.ticket_id == curTicketRow.id).ToList();
            // One query fetches every existing image named by this test's questions (names
            // deduplicated, empty names left out) into a name-keyed dictionary. ImportImage reads
            // this dictionary and adds to it.
            Dictionary<string, Image> cachedImageList =
                ImagesService.GetByNames(importQuestions.Where(w => string.IsNullOrEmpty(w.image_name) == false)
                                                         .Select(q => q.image_name)
                                                         .Distinct().ToList()).ToDictionary(s => s.Name, s=>s);
            foreach (TicketFile.QuestionsRow question in importQuestions)
            {
                // Comments that are empty or only whitespace are stored as null.
                var newQuestion = new Question
                    {
                        Id = Guid.NewGuid(),
                        TicketId = newTicket.Id,
                        Ticket = newTicket,
                        Text = question.text,
                        IsReadOnly = false,
                        OriginalNum = question.OriginalNum,
                        Comments = string.IsNullOrWhiteSpace(question.comments) ? null : question.comments
                    };
                ImportImage(question, newQuestion, imagesSkipped, cachedImageList);
                questsToInsert.Add(newQuestion);
                // Answers are inserted one by one as each question is built, while the questions
                // themselves go in with one batch insert after the loop.
                ImportAnswers(dataSet, question, newQuestion);
            }
            QuestionService.BatchInsert(questsToInsert, false);
        }

        void ImportImage(TicketFile.QuestionsRow question, Question newQuestion, List<string> imagesSkipped, IDictionary<string, Image> imagesCache)
        {
            // A null or empty image name means the question has no image. This matches the empty
            // string Export writes for such questions.
            if (string.IsNullOrEmpty(question.image_name) == false)
            {
                var imagesToInsert = new List<Image>();
                // An existing image with the same name is reused, so the file's bytes are ignored
                // when the name is already known.
                newQuestion.Image = imagesCache.FirstOrDefault(i => i.Key == question.image_name).Value;
                if (newQuestion.Image == null)
                {
                    // When the name is unknown and the file carries no bytes, the name is recorded
                    // as skipped and the question keeps no image. Export writes bytes only for
                    // user-owned images, so any other image must already exist by name in the
                    // database.
                    if (question.image == null)
                    {
                        imagesSkipped.Add(question.image_name);
                    }
                    else
                    {
                        // BigImage and SmallImage both get the file bytes, which are the BigImage
                        // Export wrote. The category comes from question_category_id, which Export
                        // also writes only for user-owned images.
                        var newImage = new Image
                        {
                            Id = Guid.NewGuid(),
                            IsUserOwner = true,
                            Name = question.image_name,
                            QuestionCategory = QuestionCategoryService.Get(question.question_category_id),
                            CategoryId = question.question_category_id,
                            BigImage = question.image,
                            SmallImage = question.image
                        };
                        imagesToInsert.Add(newImage);
                        newQuestion.Image = newImage;
                        imagesCache[newImage.Name] = newImage;
                    } 
                }
                newQuestion.ImageId = newQuestion.Image.Return(x => (Guid?)x.Id);
                // At most one new image is inserted per question. It joins the cache, so a later
                // question in the same ticket that uses the same new name takes it.
                ImagesService.BatchInsert(imagesToInsert, false);
            }
        }

        private void ImportAnswers(TicketFile dataSet, TicketFile.QuestionsRow question, Question newQuestion)
        {
            // Answers are linked to their question when question_id equals the question row's id,
            // as Export writes them.
            foreach (TicketFile.AnswersRow answer in dataSet.Answers.Where(a => a.question_id == question.id))
            {
                var newAnswer = new Answer
                    {
                        Id = Guid.NewGuid(),
                        IsCorrect = answer.isCorrect,
                        Text = answer.text,
                        OrdinalNumber = answer.Num,
                        Question = newQuestion,
                        QuestionId = newQuestion.Id
                    };
                AnswerService.Insert(newAnswer, false);
            }
        }

        /// <summary>
        /// метод выгружает один или несколько тестов в xml-файл по указанному в окне выбора файла пути
        /// </summary>
        /// <param name="tickets"></param> тесты, которые будут экспортированы
        public bool Export(IEnumerable<Ticket> tickets)
        {
            var dataSet = new TicketFile();
            // A null list returns false without opening the save dialog.
            if (tickets == null)
                return false;
            foreach (Ticket ticket in tickets)
            {
                var ticketRow = (TicketFile.TicketsRow)dataSet.Tickets.NewRow();
                ticketRow.id = ticket.Id;
                // A missing instructor is written as Guid.Empty and a missing category as ordinal
                // 0. On import the ordinal alone picks the category, so 0 matches only a custom
                // category with that ordinal; otherwise the test shows as MissingCategory.
                ticketRow.instructor_id = ticket.InstructorsId ?? Guid.Empty;
                ticketRow.category_orginal_num = ticket.TicketCategory?.OrdinalNum ?? 0;
                ticketRow.name = ticket.Name;
                dataSet.Tickets.AddTicketsRow(ticketRow);

                // Only questions returned by GetQuestionsWithoutArchived are written, each with
                // its answers.
                foreach (Question question in ticket.GetQuestionsWithoutArchived())
                {
                    var questionRow = (TicketFile.QuestionsRow)dataSet.Questions.NewRow();
                    questionRow.id = question.Id;
                    questionRow.text = question.Text;
                    // When the question has no comments, the row's comments column is left unset.
                    if (string.IsNullOrEmpty(question.Comments))
                        question.Comments = string.Empty;
                    else
                        questionRow.comments = question.Comments;
                    if (question.Image != null)
                    {
                        questionRow.image_name = question.Image.Name;
                        // Image bytes and the category id are written only for user-owned images.
                        // Other images travel by name alone, and the importer must already have
                        // them.
                        if (question.Image.IsUserOwner)
                        {
                            questionRow.image = question.Image.BigImage;
                            questionRow.question_category_id = question.Image.CategoryId;
                        }
                    }
                    else
                        questionRow.image_name = string.Empty;
                    questionRow.OriginalNum = question.OriginalNum ?? 0;
                    // ticket_id ties the question row to its ticket row, and ImportQuestions
                    // groups questions by this link.
                    questionRow.ticket_id = question.TicketId ?? Guid.Empty;
                    dataSet.Questions.AddQuestionsRow(questionRow);

                    foreach (Answer answer in question.Answers)
                    {
                        TicketFile.AnswersRow answerRow = dataSet.Answers.NewAnswersRow();
                        answerRow.id = answer.Id;
                        answerRow.isCorrect = answer.IsCorrect;
                        answerRow.question_id = answer.QuestionId;
                        answerRow.text = answer.Text;
                        answerRow.Num = answer.OrdinalNumber;
                        dataSet.Answers.AddAnswersRow(answerRow);
                    }
                }
            }
            var saveFileDialog = new Microsoft.Win32.SaveFileDialog
                {
                    DefaultExt = ".xml",
                    Filter = "Тесты (.xml)|*.xml"
                };
            // The whole data set is built before the dialog opens. Cancelling discards it and
            // returns false.
            if (saveFileDialog.ShowDialog() == true)
            {
                dataSet.WriteXml(saveFileDialog.FileName);
                return true;
            }
            return false;
        }
    }
}
