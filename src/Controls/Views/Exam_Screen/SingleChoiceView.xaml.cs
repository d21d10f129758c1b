/*
 * A WPF user control that shows one single-choice Question taken from its DataContext. When the
 * context changes, it builds one ExamRadioView per answer, labels each with the HeaderText entry
 * at the same index, and renders the question and answer HTML as documents. Checking a radio
 * button, pressing a letter or digit key, or clearing the answers all update the question's
 * UserAnswer and StoredAnswer, which updateSessionItem copies into the matching attempt of the
 * current session and passes to SessionItemRepository.UpdateAsync. SetAnswerPanelVisible shows or
 * hides the hint panel, and when the exam is locked it also shows the correct answer and marks it
 * among the options. RefreshLayout stacks the question and answers or places them side by side,
 * and runs again each time AppSettings.LayoutChanged fires while the control is loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Simulator.DataClasses;
using Simulator.ServiceClasses;
using Simulator.Repos;
using Control = System.Windows.Controls.Control;

namespace Simulator.Controls.Views.Exam_Screen
{
    /// <summary>
    /// Interaction logic for SingleChoiceView.xaml
    /// </summary>
    public partial class SingleChoiceView : UserControl
    {
        public SingleChoiceView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Rebuilds all answer options from scratch for the new question, so nothing from the
        /// previous question's options is reused.
        /// </summary>
        private void IQuestion_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs before the null check, so the layout follows the current setting even when the
            // new context is not a Question.
            RefreshLayout();

            Question iQuestion = DataContext as Question;

            if (iQuestion != null)
            {
                // On a locked exam the answer panel opens for every question shown. Otherwise it
                // starts collapsed, and only SetAnswerPanelVisible opens it.
                if (ExamViewModel.Instance.IsLocked) AnswerPanel.Visibility = Visibility.Visible; else AnswerPanel.Visibility = Visibility.Collapsed;
                AnswerList.Children.Clear();
                for (int i = 0; i < iQuestion.Answers.Count; i++)
                {
                    ExamRadioView newChoice = new ExamRadioView();
                    newChoice.DataContext = iQuestion.Answers[i];
                    // The label for answer i is HeaderText[i], so HeaderText needs at least as
                    // many entries as Answers or indexing throws. For example, the third answer (i
                    // = 2) gets HeaderText[2]. Key handling and restoring both compare against
                    // these labels.
                    newChoice.TitleText.Text = ExamViewModel.Instance.HeaderText[i].ToString();
                    newChoice.DocumentViewer.Document = XamlTextHelper.HtmlToDocument(iQuestion.Answers[i].Answer);
                    // One group per question, so checking an option unchecks the others.
                    newChoice.AnswerRadio.GroupName = iQuestion.Id.ToString();
                    // Restores an earlier choice by matching labels against UserAnswer. The
                    // handler is attached only on the next line, so restoring a checked state does
                    // not re-save the answer.
                    newChoice.AnswerRadio.IsChecked = (iQuestion.UserAnswer == newChoice.TitleText.Text);
                    newChoice.AnswerRadio.Checked += RadioButton_Checked;
                    AnswerList.Children.Add(newChoice);
                }
                QuestionViewer.Document = XamlTextHelper.HtmlToDocument(iQuestion.QuestionHtml);
                // PART_ContentHost may be absent, or the template may not be applied yet, in which
                // case q is null and the scroll-to-top is skipped.
                var q = QuestionViewer.Template.FindName("PART_ContentHost", QuestionViewer) as ScrollViewer;
                q?.ScrollToHome();
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // LayoutChanged is subscribed on load and removed on unload, so the static event
            // neither calls into nor holds a control that has left the visual tree.
            AppSettings.LayoutChanged += AppSettings_LayoutChanged;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            AppSettings.LayoutChanged -= AppSettings_LayoutChanged;
        }

        private void AppSettings_LayoutChanged(object sender, EventArgs e)
        {
            RefreshLayout();
        }

        /// <summary>
        /// In Horizontal mode the question spans row 0 across three columns and the answers span
        /// row 2, which puts the question above the answers. Otherwise the question spans three
        /// rows and the answers sit in column 2, which puts them side by side. QuestionViewer's
        /// column is never set here, so it keeps its markup value. AnswerBorder always mirrors
        /// AnswerScroll's cell.
        /// </summary>
        public void RefreshLayout()
        {
            if (AppSettings.GetInstance().Layout == AppSettings.LayoutDirection.Horizontal)
            {
                Grid.SetRow(QuestionViewer, 0);
                Grid.SetColumnSpan(QuestionViewer, 3);
                Grid.SetRowSpan(QuestionViewer, 1);
                HorizontalSplitter.Visibility = Visibility.Visible;
                VerticalSplitter.Visibility = Visibility.Collapsed;

                Grid.SetRow(AnswerScroll, 2);
                Grid.SetColumn(AnswerScroll, 0);
                Grid.SetColumnSpan(AnswerScroll, 3);
                Grid.SetRowSpan(AnswerScroll, 1);

                Grid.SetRow(AnswerBorder, 2);
                Grid.SetColumn(AnswerBorder, 0);
                Grid.SetColumnSpan(AnswerBorder, 3);
                Grid.SetRowSpan(AnswerBorder, 1);

                QuestionViewer.Margin = new Thickness(50, 0, 10, 0);
                AnswerScroll.Margin = new Thickness(50, 0, 10, 0);
            }
            else
            {
                Grid.SetRow(QuestionViewer, 0);
                Grid.SetColumnSpan(QuestionViewer, 1);
                Grid.SetRowSpan(QuestionViewer, 3);
                HorizontalSplitter.Visibility = Visibility.Collapsed;
                VerticalSplitter.Visibility = Visibility.Visible;

                Grid.SetRow(AnswerScroll, 0);
                Grid.SetColumn(AnswerScroll, 2);
                Grid.SetColumnSpan(AnswerScroll, 1);
                Grid.SetRowSpan(AnswerScroll, 3);

                Grid.SetRow(AnswerBorder, 0);
                Grid.SetColumn(AnswerBorder, 2);
                Grid.SetColumnSpan(AnswerBorder, 1);
                Grid.SetRowSpan(AnswerBorder, 3);

                QuestionViewer.Margin = new Thickness(20, 0, 0, 0);
                AnswerScroll.Margin = new Thickness(0, 0, 0, 0);
            }
        }

        /// <summary>
        /// Checked is raised only for the newly checked button. readNewUserAnswer therefore rescans
        /// every option instead of relying on the sender.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            Question iQuestion = DataContext as Question;
            if (iQuestion != null)
            {
                readNewUserAnswer();

                // The hint is refreshed only while the panel is showing; a collapsed panel is
                // updated when it is next opened.
                if(AnswerPanel.Visibility == Visibility.Visible)
                {
                    AnswerPanel.RefreshHint();
                }
            }
        }

        /// <summary>
        /// Does a linear scan and returns the first option whose label equals displayLabel, or null
        /// if there is none. Every child is an ExamRadioView because the DataContextChanged handler
        /// adds only those.
        /// </summary>
        public ExamRadioView FindAnswerItem(string displayLabel)
        {
            foreach (ExamRadioView ctrl in AnswerList.Children)
            {
                if (ctrl.TitleText.Text == displayLabel) return ctrl;
            }
            return null;
        }

        /// <summary>
        /// Letter keys A to Z pick the option with that label. Digit keys 1 to 9, on both the top
        /// row and the numpad, pick A to I. For example, C, D3 and NumPad3 all choose "C". A key
        /// whose label no option has, such as Z on a four-answer question, or any unlisted key,
        /// does nothing.
        /// </summary>
        internal void ProcessKeyPress(Key key)
        {
            Question iQuestion = DataContext as Question;

            if (iQuestion == null) return;

            ExamRadioView selectedUI = null;
            switch (key)
            {
                case Key.A:
                case Key.D1:
                case Key.NumPad1:
                    selectedUI = FindAnswerItem("A");
                    break;
                case Key.B:
                case Key.D2:
                case Key.NumPad2:
                    selectedUI = FindAnswerItem("B");
                    break;
                case Key.C:
                case Key.D3:
                case Key.NumPad3:
                    selectedUI = FindAnswerItem("C");
                    break;
                case Key.D:
                case Key.D4:
                case Key.NumPad4:
                    selectedUI = FindAnswerItem("D");
                    break;
                case Key.E:
                case Key.D5:
                case Key.NumPad5:
                    selectedUI = FindAnswerItem("E");
                    break;
                case Key.F:
                case Key.D6:
                case Key.NumPad6:
                    selectedUI = FindAnswerItem("F");
                    break;
                case Key.G:
                case Key.D7:
                case Key.NumPad7:
                    selectedUI = FindAnswerItem("G");
                    break;
                case Key.H:
                case Key.D8:
                case Key.NumPad8:
                    selectedUI = FindAnswerItem("H");
                    break;
                case Key.I:
                case Key.D9:
                case Key.NumPad9:
                    selectedUI = FindAnswerItem("I");
                    break;
                case Key.J:
                    selectedUI = FindAnswerItem("J");
                    break;
                case Key.K:
                    selectedUI = FindAnswerItem("K");
                    break;
                case Key.L:
                    selectedUI = FindAnswerItem("L");
                    break;
                case Key.M:
                    selectedUI = FindAnswerItem("M");
                    break;
                case Key.N:
                    selectedUI = FindAnswerItem("N");
                    break;
                case Key.O:
                    selectedUI = FindAnswerItem("O");
                    break;
                case Key.P:
                    selectedUI = FindAnswerItem("P");
                    break;
                case Key.Q:
                    selectedUI = FindAnswerItem("Q");
                    break;
                case Key.R:
                    selectedUI = FindAnswerItem("R");
                    break;
                case Key.S:
                    selectedUI = FindAnswerItem("S");
                    break;
                case Key.T:
                    selectedUI = FindAnswerItem("T");
                    break;
                case Key.U:
                    selectedUI = FindAnswerItem("U");
                    break;
                case Key.V:
                    selectedUI = FindAnswerItem("V");
                    break;
                case Key.W:
                    selectedUI = FindAnswerItem("W");
                    break;
                case Key.X:
                    selectedUI = FindAnswerItem("X");
                    break;
                case Key.Y:
                    selectedUI = FindAnswerItem("Y");
                    break;
                case Key.Z:
                    selectedUI = FindAnswerItem("Z");
                    break;
            }
            if (selectedUI != null)
            {                
                // Selection goes through the option's own click handler, with this control as
                // sender and no event args, instead of setting IsChecked here.
                selectedUI.HandleActionClick(this, null);
            }
        }
         
        /// <summary>
        /// With no argument the panel toggles. For example, a collapsed panel gives show = true.
        /// Passing true or false forces that state instead.
        /// </summary>
        internal void SetAnswerPanelVisible(bool? showAnswer=null)
        {
            bool show = (AnswerPanel.Visibility == Visibility.Collapsed);
            if (showAnswer != null) show = showAnswer.Value;

                if (show)
            {
                Question iQuestion = DataContext as Question;
                // Showing needs a Question; without one the method returns and nothing changes.
                if (iQuestion == null) return;
                AnswerPanel.Visibility = Visibility.Visible;
                AnswerPanel.RefreshHint();
                // Only a locked exam reveals the result, explanation and comment sections. Each
                // option is then marked or unmarked by comparing its label with the whole
                // RightAnswers string.
                if (ExamViewModel.Instance.IsLocked)
                {
                    AnswerPanel.ResultHeader.Visibility = Visibility.Visible;
                    AnswerPanel.CorrectAnswer.Visibility = Visibility.Visible;
                    AnswerPanel.Explanation.Visibility = Visibility.Visible;
                    AnswerPanel.ExplanationHeader.Visibility = Visibility.Visible;
                    AnswerPanel.CommentPanel.Visibility = Visibility.Visible;
                    // Loop through the answers and mark the correct one
                    foreach (ExamRadioView item in AnswerList.Children)
                    {
                        if (item.TitleText.Text == iQuestion.RightAnswers)
                        {
                            item.SetPlaceholderVisibility(true);
                        }
                        else
                        {
                            item.SetPlaceholderVisibility(false);
                        }
                    }

                }
                else
                {
                    AnswerPanel.ResultHeader.Visibility = Visibility.Collapsed;
                    AnswerPanel.CorrectAnswer.Visibility = Visibility.Collapsed;
                    AnswerPanel.Explanation.Visibility = Visibility.Collapsed;
                    AnswerPanel.ExplanationHeader.Visibility = Visibility.Collapsed;
                    AnswerPanel.CommentPanel.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                // Hiding is ignored when saved sessions are in use, so the panel and option
                // borders stay as they are.
                if (!ExamViewModel.Instance.UseSavedSessions) {
                    AnswerPanel.Visibility = Visibility.Collapsed;
                    foreach (ExamRadioView item in AnswerList.Children)
                    {
                        item.HideBorders();
                    }
                }
            }

        }

        private void AnswerScroll_ScrollRequiredByOneLine(object sender, double e)
        {
            // Subtracting e from the current offset means a positive e scrolls the answers up by
            // that many units.
            AnswerScroll.ScrollToVerticalOffset(AnswerScroll.VerticalOffset - e);
        }

        /// <summary>
        /// Both fields are reset first, so if no option is checked they stay empty and the empty
        /// answer is saved.
        /// </summary>
        public void readNewUserAnswer()
        {
            Question iQuestion = DataContext as Question;

            if (iQuestion != null)
            {
                iQuestion.UserAnswer = "";
                iQuestion.StoredAnswer = "";
                foreach (ExamRadioView item in AnswerList.Children)
                {
                    if (item.AnswerRadio.IsChecked.Value == true)
                    {
                        // The index of the checked child in AnswerList is used to look up both
                        // HeaderText and Answers. This relies on the children being added in the
                        // same order as Answers. If several were checked, the last one would win.
                        iQuestion.UserAnswer = ExamViewModel.Instance.HeaderText[AnswerList.Children.IndexOf(item)].ToString();
                        iQuestion.StoredAnswer = iQuestion.Answers[AnswerList.Children.IndexOf(item)].Note;
                    }
                }

                updateSessionItem();
            }
        }
        
        /// <summary>
        /// Unchecking raises no Checked event, so readNewUserAnswer never runs here. The fields are
        /// cleared directly and then saved.
        /// </summary>
        internal void ClearAnswers()
        {
            Question iQuestion = DataContext as Question;
            if (iQuestion != null)
            {
                iQuestion.UserAnswer = "";
                iQuestion.StoredAnswer = "";

                foreach (ExamRadioView item in AnswerList.Children)
                {
                    item.AnswerRadio.IsChecked = false;
                }

                updateSessionItem();
                if (AnswerPanel.Visibility == Visibility.Visible)
                {
                    AnswerPanel.RefreshHint();
                }
            }
        }

        private void updateSessionItem()
        {
            // The attempt is looked up by the question's Id in
            // ExamViewModel.Instance.CurrentSession.
            Question iQuestion = DataContext as Question;
            if (iQuestion != null)
            {
                ExamAttempt esi = ExamViewModel.Instance.CurrentSession.FindAttempt(iQuestion.Id);
                if (esi != null)
                {
                    // The chosen option's import-order letter is stored in Answer, as
                    // ExamScreen.SaveUserAnswer stores it. If the session has no item for this
                    // question, nothing is saved.
                    esi.Answer = iQuestion.StoredAnswer;
                    SessionItemRepository.UpdateAsync(esi);
                }
            }
        }

        /// <summary>
        /// A handled PreviewMouseWheel keeps the wheel event from reaching the viewer, so
        /// Ctrl+wheel neither scrolls nor zooms it. The equality test means only Control alone is
        /// caught, not Control combined with Shift.
        /// </summary>
        private void QuestionViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                e.Handled = true;
            } 
        }
    }
}
