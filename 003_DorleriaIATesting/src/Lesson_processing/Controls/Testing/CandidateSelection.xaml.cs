/*
 * A WPF control that lets the user pick a person and then ask for testing to start for them.
 * Setting Persons chooses what is shown: a null list shows the label, and any list shows the
 * selector. A list with exactly one person selects that person; any other list clears the
 * selection and shows a placeholder. The placeholder is plain combo box text in gray, tracked by
 * m_isWatermarkActive: focus clears it, and losing focus with empty text puts it back. The start
 * click passes the current selection to StartTestingRequested, then clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Dorleria.IA_Testing.Lesson_processing.Data;

namespace Dorleria.IA_Testing.Lesson_processing.Controls.Testing
{
    public partial class CandidateSelection
    {
        private const string WatermarkText = "Выберите курсанта";
        private const string PersonTitleText = "Курсант";

        private static readonly SolidColorBrush s_watermarkColor = Brushes.Gray;
        private static readonly SolidColorBrush s_textColor = Brushes.Black;

        public static readonly DependencyProperty CurrentStudentNumberProperty = DependencyProperty.Register(
            nameof(CurrentStudentNumber), typeof(int), typeof(CandidateSelection), new PropertyMetadata(0));

        /// <summary>
        /// Changing this property runs OnPersonsChanged, which switches the visible view and resets
        /// or picks the selection.
        /// </summary>
        public static readonly DependencyProperty PersonsProperty = DependencyProperty.Register(
            nameof(Persons), typeof(IEnumerable<IPerson>), typeof(CandidateSelection), new PropertyMetadata(
                null, OnPersonsChanged));

        public static readonly DependencyProperty SelectedPersonProperty = DependencyProperty.Register(
            nameof(SelectedPerson), typeof(IPerson), typeof(CandidateSelection), new PropertyMetadata(null));

        /// <summary>
        /// Starts true, so the first focus on the combo box clears the placeholder text.
        /// </summary>
        private bool m_isWatermarkActive = true;

        public CandidateSelection()
        {
            InitializeComponent();
            // Until Persons is set, the control looks the same as in the null branch of
            // OnPersonsChanged: label shown, selector collapsed.
            CurrentCandidateLabel.Visibility = Visibility.Visible;
            CandidateSelectionControl.Visibility = Visibility.Collapsed;
        }

        public string PersonTitle
        {
            get { return PersonTitleText; }
        }

        public int CurrentStudentNumber
        {
            get { return (int)GetValue(CurrentStudentNumberProperty); }
            set { SetValue(CurrentStudentNumberProperty, value); }
        }

        public IEnumerable<IPerson> Persons
        {
            get { return (IEnumerable<IPerson>)GetValue(PersonsProperty); }
            set { SetValue(PersonsProperty, value); }
        }

        public IPerson SelectedPerson
        {
            get { return (IPerson)GetValue(SelectedPersonProperty); }
            set { SetValue(SelectedPersonProperty, value); }
        }

        public event EventHandler<IPerson> StartTestingRequested;

        /// <summary>
        /// Handlers may receive null if nothing is selected; clearing afterwards makes the next run
        /// need a new choice.
        /// </summary>
        private void OnStartTestingClick(object sender, RoutedEventArgs e)
        {
            StartTestingRequested?.Invoke(this, SelectedPerson);
            SelectedPerson = null;
        }

        /// <summary>
        /// Traces: null shows the label only; an empty or three-item list shows the selector with
        /// no selection and the placeholder; a one-item list selects that person and drops the
        /// placeholder state.
        /// </summary>
        private static void OnPersonsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (CandidateSelection)d;
            var persons = e.NewValue as IEnumerable<IPerson>;

            if (persons == null)
            {
                HideCombobox(control);
                return;
            }

            ShowCombobox(control);
            // Taking one snapshot means the count check and First() read the same items, even from
            // a lazy sequence.
            var personList = persons.ToArray();

            if (personList.Length != 1)
            {
                ResetCombobox(control);
                return;
            }

            var person = personList.First();
            control.SelectedPerson = person;
            control.ComboBox.Foreground = s_textColor;
            // Clearing the flag here stops a later focus from wiping the auto-selected person's
            // text.
            control.m_isWatermarkActive = false;
        }

        private static void ShowCombobox(CandidateSelection control)
        {
            control.CurrentCandidateLabel.Visibility = Visibility.Collapsed;
            control.CandidateSelectionControl.Visibility = Visibility.Visible;
        }

        private static void HideCombobox(CandidateSelection control)
        {
            control.CurrentCandidateLabel.Visibility = Visibility.Visible;
            control.CandidateSelectionControl.Visibility = Visibility.Collapsed;
        }

        private static void ResetCombobox(CandidateSelection control)
        {
            control.SelectedPerson = null;
            // Clears the collection view's current item so no entry appears selected; the
            // null-conditional covers a null view.
            CollectionViewSource.GetDefaultView(control.Persons)?.MoveCurrentToPosition(-1);
            control.SetWatermark();
        }

        /// <summary>
        /// Only the placeholder is erased on focus; text the user typed or selected is left alone.
        /// </summary>
        private void ComboBox_OnGotFocus(object sender, RoutedEventArgs e)
        {
            if (!m_isWatermarkActive)
            {
                return;
            }

            ComboBox.Text = string.Empty;
            ComboBox.Foreground = s_textColor;
            m_isWatermarkActive = false;
        }

        private void ComboBox_OnLostFocus(object sender, RoutedEventArgs e)
        {
            // Non-blank text survives losing focus; only empty or whitespace text is replaced by
            // the placeholder.
            if (!string.IsNullOrWhiteSpace(ComboBox.Text))
            {
                return;
            }

            SetWatermark();
        }

        /// <summary>
        /// Text, color and flag change together; the flag alone is what tells the focus handler
        /// that the text is a placeholder.
        /// </summary>
        private void SetWatermark()
        {
            ComboBox.Text = WatermarkText;
            ComboBox.Foreground = s_watermarkColor;
            m_isWatermarkActive = true;
        }
    }
}
