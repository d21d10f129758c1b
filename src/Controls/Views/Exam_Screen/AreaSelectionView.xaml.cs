/*
 * Shows one area-selection exam question: the question text and image, plus a canvas of clickable
 * regions laid over the image. When the data context changes, each region is built from the
 * question's RightAnswers JSON and starts marked if it matches a rectangle saved in UserAnswer.
 * Each change to a region reads every marked region back into UserAnswer and StoredAnswer as JSON
 * and copies that answer into the current session's attempt for the question. The control also
 * switches between two grid layouts when the app layout setting changes, and shows or hides a
 * result panel.
 */
using Newtonsoft.Json;
using Simulator.Controls.Views.Exam_Screen;
using Simulator.DataClasses;
using Simulator.ServiceClasses;
using Simulator.Repos;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;

namespace Simulator.Controls.Views.Exam_Screen
{
    /// <summary>
    /// Interaction logic for AreaSelectionView.xaml
    /// </summary>
    public partial class AreaSelectionView : UserControl
    {
        public AreaSelectionView()
        {
            InitializeComponent();
                      
        }

        

        /// <summary>
        /// Rebuilds the view for the new Question: it applies the layout, clears the old regions,
        /// recreates them, sets the result panel and loads the question text and image. If the
        /// context is not a Question, it returns after clearing, so the canvas is left empty.
        /// </summary>
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ApplyLayout();

            AnswerCanvas.Children.Clear();

            var dataContext = DataContext as Question;
            if (dataContext == null)
                return;

            List< Rect> allRubberBands = null;
            List<WindowPlacement> allUserRubberBands = null;
            // RightAnswers is parsed first. If it is invalid JSON, the UserAnswer parse is skipped
            // and both lists stay null. If only UserAnswer fails, the regions still load with no
            // saved picks. Either way the null checks below turn a null into an empty list.
            try
            {


                allUserRubberBands = JsonConvert.DeserializeObject<List<WindowPlacement>>(dataContext.RightAnswers);
                allRubberBands = JsonConvert.DeserializeObject<List<Rect>>(dataContext.UserAnswer);

            } catch
            {
            }

            if (allRubberBands == null)
                allRubberBands = new List<Rect>();

            if (allUserRubberBands == null)
                allUserRubberBands = new List<WindowPlacement>();

            if (allUserRubberBands != null && 0 < allUserRubberBands.Count)
            {
                foreach (var userRubberBandItem in allUserRubberBands)
                {
                    PartialRubberBandItem rb = new PartialRubberBandItem()
                    {
                        Width = userRubberBandItem.Bounds.Width,
                        Height = userRubberBandItem.Bounds.Height
                    };

                    // With no saved picks, IsMarked is not set here and keeps the
                    // item's own default.
                    if (0 < allRubberBands.Count)
                    {
                        // A region counts as picked if any saved rectangle equals its bounds,
                        // contains them, or lies inside them; a partial overlap does not count.
                        // For example, with bounds (10,10,50,20), a saved rect (10,10,50,20) or
                        // (0,0,100,100) marks it, but (40,10,50,20) does not.
                        int isInCorrectBand = allRubberBands.Where(x => x.Equals(userRubberBandItem.Bounds) || x.Contains(userRubberBandItem.Bounds) || userRubberBandItem.Bounds.Contains(x)).Count();
                        if (0 < isInCorrectBand)
                        {
                            rb.IsMarked = true;
                        }
                        else
                        {
                            rb.IsMarked = false;
                        }
                    }

                    // Canvas position comes from the region bounds, and the size was set from the
                    // same bounds, so each region sits exactly over its area of the image.
                    Canvas.SetLeft(rb, userRubberBandItem.Bounds.X);
                    Canvas.SetTop(rb, userRubberBandItem.Bounds.Y);

                    AnswerCanvas.Children.Add(rb);

                    // Every region reports its changes here, so any click rewrites the stored
                    // answer. The regions are dropped by the Clear call on the next context
                    // change.
                    rb.OnContentChanged += Rubberbandcanvas_ConteiningRubberbandChanged;

                    // In saved-session mode, regions are shown but cannot be changed.
                    if (ExamViewModel.Instance.UseSavedSessions)
                        rb.IsEditable = false;
                }
            }

            if (ExamViewModel.Instance.IsLocked)
                ResultPanel.Visibility = Visibility.Visible;
            else
                ResultPanel.Visibility = Visibility.Collapsed;

            QuestionDocument.Document = XamlTextHelper.HtmlToDocument(dataContext.QuestionHtml);
            image.Source = dataContext.Image;
            // The scroll viewer is looked up by its template part name so the question starts at
            // the top. If the template has no such part, the null-conditional skips the scroll.
            ScrollViewer scrollViewer = QuestionDocument.Template.FindName("PART_ContentHost", QuestionDocument) as ScrollViewer;
            scrollViewer?.ScrollToHome();
        }
        /// <summary>
        /// The layout event is static, so the handler is only attached while the control is loaded.
        /// Unloaded detaches it so the static event does not keep a reference to an unloaded
        /// control.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            AppSettings.LayoutChanged += AppSettings_LayoutChanged;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            AppSettings.LayoutChanged -= AppSettings_LayoutChanged;
        }

        private void AppSettings_LayoutChanged(object sender, EventArgs e)
        {
            ApplyLayout();
        }


        /// <summary>
        /// In Horizontal mode, the question spans row 0 across all three columns and the answer
        /// area sits in row 2. In any other mode, the question fills column 0 over all three rows
        /// and the answer area sits in column 2. Each element's row, column and span are set on
        /// both paths, so switching back and forth leaves no stale values.
        /// </summary>
        public void ApplyLayout()
        {
            if (AppSettings.GetInstance().Layout == AppSettings.LayoutDirection.Horizontal)
            {
                Grid.SetRow(QuestionDocument, 0);
                Grid.SetColumnSpan(QuestionDocument, 3);
                Grid.SetRowSpan(QuestionDocument, 1);
                HorizontalSplitter.Visibility = Visibility.Visible;
                VerticalSplitter.Visibility = Visibility.Collapsed;

                Grid.SetRow(ContentScroller, 2);
                Grid.SetColumn(ContentScroller, 0);
                Grid.SetColumnSpan(ContentScroller, 3);
                Grid.SetRowSpan(ContentScroller, 1);

                Grid.SetRow(AnswerBorder, 2);
                Grid.SetColumn(AnswerBorder, 0);
                Grid.SetColumnSpan(AnswerBorder, 3);
                Grid.SetRowSpan(AnswerBorder, 1);

                QuestionDocument.Margin = new Thickness(50, 0, 10, 0);
                ContentScroller.Margin = new Thickness(50, 0, 10, 0);
            }
            else
            {
                Grid.SetRow(QuestionDocument, 0);
                Grid.SetColumnSpan(QuestionDocument, 1);
                Grid.SetRowSpan(QuestionDocument, 3);
                HorizontalSplitter.Visibility = Visibility.Collapsed;
                VerticalSplitter.Visibility = Visibility.Visible;

                Grid.SetRow(ContentScroller, 0);
                Grid.SetColumn(ContentScroller, 2);
                Grid.SetColumnSpan(ContentScroller, 1);
                Grid.SetRowSpan(ContentScroller, 3);

                Grid.SetRow(AnswerBorder, 0);
                Grid.SetColumn(AnswerBorder, 2);
                Grid.SetColumnSpan(AnswerBorder, 1);
                Grid.SetRowSpan(AnswerBorder, 3);

                QuestionDocument.Margin = new Thickness(20, 0, 0, 0);
                ContentScroller.Margin = new Thickness(0, 0, 0, 0);
            }
        }

        /// <summary>
        /// The hint is refreshed only when the result panel is open, so it matches the new
        /// selection.
        /// </summary>
        private void Rubberbandcanvas_ConteiningRubberbandChanged(object sender, EventArgs e)
        {
            var dataContext = DataContext as Question;
            if(dataContext != null)
            {
                readNewUserAnswer();
                if (ResultPanel.Visibility == Visibility.Visible)
                {
                    ResultPanel.RefreshHint();
                }
            }
        }

        /// <summary>
        /// With no argument it toggles the panel; true forces it open and false forces it closed.
        /// Opening needs a Question context, otherwise nothing changes. In saved-session mode a
        /// close request is ignored and the panel stays as it is.
        /// </summary>
        internal void ToggleAnswerPanel(bool? forceShow = null)
        {

            if (forceShow == null ? ResultPanel.Visibility == Visibility.Collapsed : (bool)forceShow)
            {

                var dataContext = DataContext as Question;
                if (dataContext == null)
                    return;

                ResultPanel.Visibility = Visibility.Visible;
                ResultPanel.RefreshHint();
                // The result, correct answer, explanation and comments are shown only when the
                // exam is locked; otherwise only the hint is visible.
                if (ExamViewModel.Instance.IsLocked)
                {
                    ResultPanel.ResultHeader.Visibility = Visibility.Visible;
                    ResultPanel.CorrectAnswer.Visibility = Visibility.Visible;
                    ResultPanel.Explanation.Visibility = Visibility.Visible;
                    ResultPanel.ExplanationHeader.Visibility = Visibility.Visible;
                    ResultPanel.CommentPanel.Visibility = Visibility.Visible;
                }
                else
                {
                    ResultPanel.ResultHeader.Visibility = Visibility.Collapsed;
                    ResultPanel.CorrectAnswer.Visibility = Visibility.Collapsed;
                    ResultPanel.Explanation.Visibility = Visibility.Collapsed;
                    ResultPanel.ExplanationHeader.Visibility = Visibility.Collapsed;
                    ResultPanel.CommentPanel.Visibility = Visibility.Collapsed;
                }

            }
            else
            {
                if (!ExamViewModel.Instance.UseSavedSessions)
                {
                    ResultPanel.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// The scroll delta is subtracted from the answer scroller's offset. For example, offset
        /// 100 with a delta of 30 moves to 70.
        /// </summary>
        private void QuestionDocument_ScrollChanged(object sender, double e)
        {
            ContentScroller.ScrollToVerticalOffset(ContentScroller.VerticalOffset - e);
        }

        /// <summary>
        /// Every canvas child is cast to PartialRubberBandItem, so the canvas must only ever hold
        /// those items. Each marked item becomes a Rect made from its canvas position and its
        /// rendered ActualWidth and ActualHeight.
        /// </summary>
        internal void readNewUserAnswer()
        {
            var dataContext = DataContext as Question;
            if (dataContext != null)
            {
                List<Rect> userAnswers = new List<Rect>();
                foreach (var x in AnswerCanvas.Children)
                {
                    if (((PartialRubberBandItem)x).IsMarked)
                    {
                        var rubberBand = new Rect(Canvas.GetLeft((PartialRubberBandItem)x), Canvas.GetTop((PartialRubberBandItem)x), ((PartialRubberBandItem)x).ActualWidth, ((PartialRubberBandItem)x).ActualHeight);
                        userAnswers.Add(rubberBand);
                    }
                }
                // When nothing is marked, UserAnswer is an empty string, not an empty JSON array.
                // StoredAnswer always mirrors UserAnswer.
                if (0 < userAnswers.Count)
                {
                    dataContext.UserAnswer = JsonConvert.SerializeObject(userAnswers);
                    dataContext.StoredAnswer = dataContext.UserAnswer;
                }
                else
                {
                    dataContext.UserAnswer = "";
                    dataContext.StoredAnswer = "";
                }

                // Storing the answer on the Question alone does not persist it; this copies it
                // into the session attempt.
                updateSessionItem();
            }
        }

        /// <summary>
        /// Unmarks every region and then stores the now-empty answer through readNewUserAnswer.
        /// </summary>
        internal void ClearSelections()
        {
            var dataContext = DataContext as Question;
            if (dataContext != null)
            {
                foreach (var x in AnswerCanvas.Children)
                    ((PartialRubberBandItem)x).IsMarked = false;
                readNewUserAnswer();
                updateSessionItem();
                if (ResultPanel.Visibility == Visibility.Visible)
                {
                    ResultPanel.RefreshHint();
                }
            }
        }
        /// <summary>
        /// The attempt is looked up by question Id in the current session. If there is none, the
        /// answer stays only on the Question object.
        /// </summary>
        private void updateSessionItem()
        {
            var session = DataContext as Question;
            if (session != null)
            {
                var sessionItemData = ExamViewModel.Instance.CurrentSession.FindAttempt(session.Id);
                if (sessionItemData != null)
                {
                    sessionItemData.Answer = session.UserAnswer;
                    SessionItemRepository.UpdateAsync(sessionItemData);
                }
            }
        }

        /// <summary>
        /// Marking a Ctrl+wheel preview as handled stops the document from receiving that wheel
        /// input, while a wheel without Ctrl still reaches it.
        /// </summary>
        private void QuestionDocument_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (Keyboard.Modifiers == ModifierKeys.Control)
                e.Handled = true;
        }
    }
}
