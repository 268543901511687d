/*
 * Creates a new test for the current instructor, either empty or as a copy of an existing test's
 * questions, answers and images. After its services are injected, the constructor fills the tcList
 * resource with category packs from the catalogizer. Changes to SelectedCategory set CanSave, and
 * CanSave together with a non-blank name enables Save. The copy button stores a source test in
 * m_copyTicket, and Save deep-copies from it when it is set. Save rejects a duplicate name and
 * category, inserts the test, then reloads the main window's list and selects the new test.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AutoMapper;
using Dorleria.IA_Testing.Modal_Windows;
using Dorleria.NetExam.Infrastructure.Collections;
using Dorleria.NetExam.Infrastructure.Common.Data;
using Dorleria.NetExam.Infrastructure.Common.Enums;
using Dorleria.NetExam.Infrastructure.EF.Shared;
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.EF.Shared.Entities;
using Dorleria.NetExam.Infrastructure.EF.Shared.Services;
using Dorleria.NetExam.Infrastructure.Facades.Image;
using Dorleria.NetExam.Infrastructure.Facades.Question;
using Dorleria.NetExam.Infrastructure.LiteDB.Services.Catalogizer;
using Dorleria.Toolkit;
using Dorleria.Toolkit.Extensions;
using Unity;
using Answer = Dorleria.NetExam.Infrastructure.EF.Shared.Entities.Answer;
using Image = Dorleria.NetExam.Infrastructure.EF.Shared.Entities.Image;
using Ticket = Dorleria.NetExam.Infrastructure.EF.Shared.Entities.Ticket;

namespace Dorleria.IA_Testing.Tickets_processing
{
    /// <summary> Логика взаимодействия для FakeTicketContainer.xaml</summary>
    public partial class FakeTicketContainer : UserControl
    {
        /// <summary>
        /// Source test picked through the copy button; while set, Save copies its questions into
        /// the new test. It is cleared after a copy and on Cancel.
        /// </summary>
        private NetExam.Infrastructure.Common.Data.Ticket m_copyTicket;
        /// <summary>
        /// Set by any key release in the name box and cleared by ClearFields; it decides whether
        /// picking a copy source may overwrite the name.
        /// </summary>
        private bool m_edited;

        public FakeTicketContainer()
        {
            // LoadDb uses the injected Catalogizer and Mapper, so BuildUp runs first;
            // InitializeComponent must also precede LoadDb, which reads the tcList resource
            // declared in XAML.
            this.BuildUp();
            InitializeComponent();
            // A failing catalogue load is reported, leaving the control with an empty category
            // list rather than failing construction.
            try
            {
                LoadDb();
            }
            catch (Exception e)
            {
                MsgWindow.Show(e.Message);
            }
        }

        [Dependency]
        public ITicketCategoryService TicketCategoryService { get; set; }

        [Dependency]
        public IInstructorService InstructorService { get; set; }

        [Dependency]
        public ITicketService TicketService { get; set; }
        
        [Dependency]
        public IQuestionFacade QuestionFacade { get; set; }

        [Dependency]
        public IImageFacade ImageFacade { get; set; }

        [Dependency]
        public ICatalogizer Catalogizer { get; set; }

        [Dependency]
        public IImagesService ImagesService { get; set; }

        [Dependency]
        public IQuestionCategoryService QuestionCategoryService { get; set; }

        [Dependency]
        public IMapper Mapper { get; set; }

        private void LoadDb()
        {
            TicketCategoriesList tcList = (TicketCategoriesList)Resources["tcList"];
            // Clearing first keeps a repeated load from adding the packs twice.
            tcList.Clear();
            Catalogizer.GetCategoryPackList().ForEach(category =>
            {              
                tcList.Add(Mapper.Map<TransportCategoryPack>(category));
            });

            // With exactly one pack it is selected at once, so CanSave becomes true without the
            // user choosing.
            if (tcList.Count == 1)
            {
                SelectedCategory = tcList.First();
            }
        }

        /// <summary>
        /// Read-only to callers; only the private setter changes it, and it tracks whether
        /// SelectedCategory is non-null.
        /// </summary>
        public static readonly DependencyPropertyKey CanSaveProperty =
            DependencyProperty.RegisterReadOnly("CanSave", typeof(bool), typeof(FakeTicketContainer),
                new UIPropertyMetadata(false));

        public bool CanSave
        {
            get => (bool)GetValue(CanSaveProperty.DependencyProperty);
            private set => SetValue(CanSaveProperty, value);
        }

        public static readonly DependencyProperty SelectedCategoryProperty =
            DependencyProperty.Register("SelectedCategory", typeof(TransportCategoryPack), typeof(FakeTicketContainer),
                new UIPropertyMetadata(null, OnSelectedCategoryPropertyChanged));

        public TransportCategoryPack SelectedCategory
        {
            get => (TransportCategoryPack)GetValue(SelectedCategoryProperty);
            set
            {
                // With a single item in the box, null is ignored, so ClearFields and opening the
                // add form keep the only pack selected and saving possible.
                if (value == null && categoryBox.Items.Count == 1) return;
                SetValue(SelectedCategoryProperty, value);
            }
        }

        private static void OnSelectedCategoryPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            (obj as FakeTicketContainer).IfIsOfType<FakeTicketContainer>(x => x.OnSelectedCategoryPropertyChanged());
        }

        private void OnSelectedCategoryPropertyChanged()
        {
            // Save needs both a category and a non-blank name, so the button state is recomputed
            // here as well as on text changes.
            CanSave = SelectedCategory != null;
            UpdateInterface();
        }
        
        private void ClearFields()
        {
            nameBox.Text = string.Empty;
            categoryBox.SelectedIndex = 0;
            SelectedCategory = null;
            m_edited = false;
        }

        private async void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            // The category comes from the box's selected item, and at this point it is only a
            // mapped value; it is replaced with the stored entity before the insert.
            TicketCategory cat = Mapper.Map<TicketCategory>(categoryBox.SelectedItem as TransportCategoryPack);
            
            // The name is trimmed for both the check and the new test, so " Exam " clashes with an
            // existing "Exam" in the same category; on a clash nothing is saved and the form stays
            // open.
            if (TicketService.ExistsByInstructorIdAndNameAndCategoryName(ClientContext.CurrentInstructorId, nameBox.Text.Trim(), cat.Name))
            {
                MsgWindow.Show(Application.Current.MainWindow, "Тест с таким названием и категорией уже существует.", "", EMsgWindowType.Informaton);
                return;
            }

            Ticket ticket = new Ticket
            {
                Id = Guid.NewGuid(),
                Name = nameBox.Text.Trim(),
                TicketCategory = cat,
                InstructorsId = ClientContext.CurrentInstructorId,
                Instructor = InstructorService.Get(ClientContext.CurrentInstructorId)
            };

            if (m_copyTicket != null)
            {
                // A null IsCustom on the source is treated as false.
                var questionList = await QuestionFacade.GetQuestionListByTicketIdAsync(m_copyTicket.Id, m_copyTicket.IsCustom ?? false);

                foreach (var question in questionList)
                {
                    // The check runs for each copied question, but the default question category
                    // is inserted only while it is missing.
                    if (!QuestionCategoryService.Exists(Guid.Empty))
                    {
                        QuestionCategoryService.Insert(new QuestionCategory
                        {
                            Id = Guid.Empty,
                            Name = "Default collection",
                            Ordinal = 0
                        });
                    }
                    // Each copy gets a fresh id, belongs to the new test and is editable and
                    // unarchived. A stored image with the same id is reused; otherwise the small
                    // and big images are fetched and added as a new user-owned image under that id
                    // with a random name.
                    var newQuestion = new NetExam.Infrastructure.EF.Shared.Entities.Question
                    {
                        Id = Guid.NewGuid(),
                        ImageId = question.ImageId,
                        IsReadOnly = false,
                        OriginalNum = question.OriginalNum,
                        TicketId = ticket.Id,
                        Ticket = ticket,
                        Text = question.Text,
                        Comments = question.Comments,
                        IsArchive = false,
                        Image = question.ImageId.HasValue
                            ? ImagesService.Exists(question.ImageId.Value)
                                ? ImagesService.Get(question.ImageId.Value)
                                : new Image
                                {
                                    Id = question.ImageId.Value,
                                    SmallImage = await ImageFacade.GetImageAsync(question.ImageId.Value, EImageType.Small),
                                    BigImage = await ImageFacade.GetImageAsync(question.ImageId.Value, EImageType.Big),
                                    IsUserOwner = true,
                                    Name = Guid.NewGuid().ToString()
                                }
                            : null
                    };

                    ticket.Questions.Add(newQuestion);

                    // Answers get new ids but keep their text, correctness and ordinal, so the
                    // order of the source is preserved.
                    foreach (var answer in question.Answers)
                    {
                        Answer newAnswer = new Answer {
                            Id = Guid.NewGuid(),
                            IsCorrect = answer.IsCorrect,
                            OrdinalNumber = answer.OrdinalNumber,
                            Question = newQuestion,
                            QuestionId = newQuestion.Id,
                            Text = answer.Text
                        };
                        newQuestion.Answers.Add(newAnswer);
                    }
                }

                // Clearing the source means the next Save creates an empty test unless another
                // copy is picked.
                m_copyTicket = null;
            }

            // Swaps in the stored category whose name matches the pack; e.g. pack "B" with no
            // stored "B" falls back to the first stored category.
            ticket.TicketCategory = TicketCategoryService.FirstOrDefault(category => category.Name == ticket.TicketCategory.Name) ?? TicketCategoryService.First();
            ticket.CategoryId = ticket.TicketCategory.Id;

            TicketService.Insert(ticket);

            // Unchecking closes the add form; the reload is needed before the new test can be
            // selected in the list.
            addTestButton.IsChecked = false;
            MainWindow.Current.LoadDb();
            MainWindow.Current.ticketsList.SelectedItem = ticket;
        }

        private void nameBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateInterface();
        }
        
        private void UpdateInterface()
        {
            // E.g. a name of only spaces keeps Save disabled even with a category chosen.
            BtnSave.IsEnabled = !string.IsNullOrWhiteSpace(nameBox.Text) && CanSave;
        }

        private void addTestButton_Checked(object sender, RoutedEventArgs e)
        {
            // Acts only when the toggle is actually checked.
            if (!(addTestButton.IsChecked ?? false)) return;
            // Starts the form without a category, except that a single pack stays selected because
            // the setter ignores null.
            this.SelectedCategory = null;
            nameBox.Text = string.Empty;
            nameBox.SelectAll();
            nameBox.Focus();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            ClearFields();
            addTestButton.IsChecked = false;
            // Dropping the copy source keeps a cancelled copy from reaching a later Save.
            m_copyTicket = null;
        }

        private void BtnCopyTicket_Click(object sender, RoutedEventArgs e)
        {
            (NetExam.Infrastructure.Common.Data.Ticket ticket, TransportCategoryPack category) = TicketQuestionsForm.SelectTicket(categoryBox.SelectedIndex);
            m_copyTicket = ticket;
            if (m_copyTicket == null) return;

            // E.g. after the user types "Exam" and then picks a test to copy, the name and
            // category are left as they are.
            if (String.IsNullOrEmpty(nameBox.Text) || !m_edited)
            {
                nameBox.Text = m_copyTicket.Name;
                categoryBox.SelectedItem = category;
            }
        }

        private void NameBox_OnPreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Any key counts, including arrows or Tab, so merely moving in the box marks it as
            // edited.
            m_edited = true;
        }
    }
}
