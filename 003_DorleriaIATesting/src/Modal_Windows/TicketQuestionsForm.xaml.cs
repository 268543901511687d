/*
 * Modal dialog for picking a ticket, or a question inside a ticket, from a category pack. The
 * constructor fills the category box from the catalogue. Choosing a category loads tickets, either
 * standard or the instructor's own as the ticket-type box says, and choosing a ticket loads its
 * questions. SelectTicket and SelectQuestion set the mode, show the dialog and read the chosen
 * items back only when OK has passed validation.
 */
using Dorleria.NetExam.Infrastructure.Common.Data;
using Dorleria.NetExam.Infrastructure.Facades.Question;
using Dorleria.NetExam.Infrastructure.Facades.Ticket;
using Dorleria.NetExam.Infrastructure.LiteDB.Services.Catalogizer;
using Dorleria.NetExam.Infrastructure.EF.Shared.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AutoMapper;
using Unity;

namespace Dorleria.IA_Testing.Modal_Windows
{
	/// <summary>
	/// Логика взаимодействия для TicketQuestionsForm.xaml
	/// </summary>
	public partial class TicketQuestionsForm : Window
	{
		private ETicketQuestionsFormMode m_mode;
		/// <summary>
		/// Mode is set in object initializers, after the constructor, so the controls already
		/// exist; Tickets mode collapses the question row to zero height.
		/// </summary>
		private ETicketQuestionsFormMode Mode { 
			get => m_mode; 
			set {
				m_mode = value;
				if (m_mode == ETicketQuestionsFormMode.Tickets)
				{
					rowQuestions.Height = new GridLength(0);//https://stackoverflow.com/questions/36106300/are-rowsdefinitions-heights-not-inherited-in-a-tabitem-template#:~:text=Setting%20the%20Height%20property%20of%20the%20RowDefinition%20to%200%20worked
					Txt_Header.Text = "Копирование теста";
				}
				else
				{
					Txt_Header.Text = "Копирование вопроса";
				}
			}
		}
		/// <summary>
		/// Индекс выбранной категории
		/// </summary>
		private int m_selectedIndex = -1;

		/// <summary>
		/// This form's question list ScrollViewer; it stays null until the question list has
		/// scrolled once.
		/// </summary>
		private ScrollViewer? m_scvComboBox;

		/// <summary>
		/// Ticket-type index that loads the instructor's own tickets; any other index loads tickets
		/// by category Id.
		/// </summary>
		private const int CustomTicketTypeIndex = 1;

		/// <summary>
		/// Lists the catalogue's category packs in the order of FakeTicketContainer's category box,
		/// whose index SelectTicket passes on; standard tickets are listed first.
		/// </summary>
		public TicketQuestionsForm()
		{
			// Must run before Catalogizer and Mapper, both [Dependency] properties, are used
			// below.
			this.BuildUp();
			InitializeComponent();
			cbCategories.ItemsSource = Catalogizer.GetCategoryPackList()
				.Select(pack => Mapper.Map<TransportCategoryPack>(pack)).ToList();
			// Selecting a type up front lets cbCategories_SelectionChanged load tickets, since it
			// skips loading while no type is selected.
			cbTicketType.SelectedIndex = 0;
		}

        [Dependency]
        public ITicketCategoryService TicketCategoryService { get; set; }

		[Dependency]
		public ICatalogizer Catalogizer { get; set; }

		[Dependency]
		public ITicketFacade TicketFacade { get; set; }

		[Dependency]
		public IQuestionFacade QuestionFacade { get; set; }

        [Dependency]
        public IMapper Mapper { get; set; }

		/// <summary>
		/// Отображает диалоговое окно для выбора вопроса
		/// </summary>
		public static (Question? Question, TransportCategoryPack? Category) SelectQuestion()
		{
			var form = new TicketQuestionsForm { Mode = ETicketQuestionsFormMode.Questions };
			// Any dialog result other than true yields (null, null).
			if (!(bool) form.ShowDialog())
				return (null, null);
			return (Question: form.cbQuestions.SelectedItem as Question, Category: form.cbCategories.SelectedItem as TransportCategoryPack);
		}


        private async void cbCategories_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbTicketType.SelectedIndex != -1 &&
                (cbCategories.SelectedItem is TransportCategoryPack category))
            {
                // With exactly one category in the box, the custom lookup passes an empty name
                // instead of category.Name, together with the current instructor Id.
                cbTickets.ItemsSource = (cbTicketType.SelectedIndex == CustomTicketTypeIndex ?
                                            await TicketFacade.GetUserTicketListAsync(cbCategories.Items.Count == 1? "": category.Name, ClientContext.CurrentInstructorId) :
                                            await TicketFacade.GetTicketListAsync(category.Id));
            }
            else
            {
                // A missing ticket type or category clears the ticket list.
                cbTickets.ItemsSource = null;
            }
        }

        private async void cbTickets_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbTickets.SelectedItem is not Ticket ticket)
                return;
            // The custom flag picks which question store is read. If the list has scrolled before,
            // its captured ScrollViewer is reset to the top.
            cbQuestions.ItemsSource = (await QuestionFacade.GetQuestionListByTicketIdAsync(ticket.Id, cbTicketType.SelectedIndex == CustomTicketTypeIndex));		
            m_scvComboBox?.ScrollToHome();
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
		{
			string msg = string.Empty;

			// Checks run from category down to the deepest selection the mode needs, and only the
			// first gap becomes the message. For example, in Questions mode with a ticket but no
			// question, the user is asked for a question.
			if (cbCategories.SelectedItem == null)
				msg = "Выберите комплект билетов.";
			else
			{
				switch (Mode)
				{
					case ETicketQuestionsFormMode.Tickets:
						if (cbTickets.SelectedItem == null)
							msg = "Выберите тест.";
						break;
					case ETicketQuestionsFormMode.Questions:
						if (cbTickets.SelectedItem == null)
							msg = "Выберите тест.";
						else if (cbQuestions.SelectedItem == null)
							msg = "Выберите вопрос.";
						break;
				}
			}

			if (!string.IsNullOrEmpty(msg))
			{
				MsgWindow.Show(this, msg, "", EMsgWindowType.Informaton);
				return;
			}

			// Closes the modal window, so ShowDialog returns true.
			DialogResult = true;
		}

		private void BtnCancel_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
		}

		internal static (Ticket? Ticket, TransportCategoryPack? Category) SelectTicket(int categoryIndex)
		{
			// m_selectedIndex is stored here but applied in Window_Loaded.
			var form = new TicketQuestionsForm { Mode = ETicketQuestionsFormMode.Tickets, m_selectedIndex = categoryIndex };
			
			// The null-forgiving cast relies on OK validation having required a ticket. The with
			// expression copies the ticket with IsCustom set, leaving the list item untouched.
			return form.ShowDialog().GetValueOrDefault()
				? ((form.cbTickets.SelectedItem as Ticket)! with { IsCustom = form.cbTicketType.SelectedIndex == CustomTicketTypeIndex}, form.cbCategories.SelectedItem as TransportCategoryPack)
				: (null, null);
		}

		private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			DragMove();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			switch (Mode)
			{
				case ETicketQuestionsFormMode.Tickets:
					// Assigning the index raises cbCategories_SelectionChanged, which loads that
					// category's tickets.
					cbCategories.SelectedIndex = m_selectedIndex;
					break;
				default:
					break;
			}
		}

		private void CbQuestions_OnScrollChanged(object sender, ScrollChangedEventArgs e)
		{
			// Stores the scrolling source for cbTickets_SelectionChanged; it becomes null if that
			// source is not a ScrollViewer.
			m_scvComboBox = e.OriginalSource as ScrollViewer;
		}
	}
}
