/*
 * Lets the user answer a question by clicking a point on a canvas, marks that point with a cursor
 * element, and stores it as JSON in the question's answer fields and in the matching attempt of
 * the current session. When the bound Question changes, the marker is restored from the saved
 * JSON, and the question's HTML, image, overlay state and scroll position are reset. Grid
 * placement switches between a horizontal and a vertical arrangement whenever the app-wide layout
 * setting fires its change event, which is subscribed only while the control is loaded. An overlay
 * panel shows hints, and result details only when the exam is locked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Newtonsoft.Json;
using Simulator.DataClasses;
using Simulator.ServiceClasses;
using Simulator.Repos;

namespace Simulator.Controls.Views.Exam_Screen {

    /// <summary>
    /// SourceAnswer
    /// </summary>
    public partial class ExamPointerView : UserControl {

        public ExamPointerView() {
            InitializeComponent();
        }

        /// <summary>
        /// Clicks are ignored while saved sessions are in use. Subtracting 17 centres the marker on
        /// the click, and readNewUserAnswer adds 17 back. For example, a click at (100, 50) puts
        /// the marker's corner at (83, 33) and stores (100, 50).
        /// </summary>
        private void PointerCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            if (!ExamViewModel.Instance.UseSavedSessions) {
                Point point = e.GetPosition(PointerCanvas);
                Canvas.SetLeft(cursor, point.X - 17d);
                Canvas.SetTop(cursor, point.Y - 17d);
                cursor.Visibility = Visibility.Visible;
                SaveAnswer();
            }
        }

        private void RootView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
            ApplyLayout();
            var question = this.DataContext as Question;
            if (question == null) return;
            try {
                cursor.Visibility = Visibility.Visible;
                // If deserialization throws, the catch parks the marker at -30, -30 and hides it,
                // so that question shows no selection.
                Point point = JsonConvert.DeserializeObject<Point>(question.UserAnswer);
                Canvas.SetLeft(cursor, point.X - 17d);
                Canvas.SetTop(cursor, point.Y - 17d);
            } catch {
                Canvas.SetLeft(cursor, -30d);
                Canvas.SetTop(cursor, -30d);
                cursor.Visibility = Visibility.Hidden;
            }
            // A locked exam shows the overlay on every question. Otherwise the overlay starts
            // collapsed each time the question changes.
            if (ExamViewModel.Instance.IsLocked) OverlayPanel.Visibility = Visibility.Visible; else OverlayPanel.Visibility = Visibility.Collapsed;
            DocumentViewer.Document = XamlTextHelper.HtmlToDocument(question.QuestionHtml);
            image.Source = question.Image;
            // The content host is found by its template part name. The null-conditional call skips
            // scrolling when the part is not found.
            var scrollViewer = DocumentViewer.Template.FindName("PART_ContentHost", DocumentViewer) as ScrollViewer;
            scrollViewer?.ScrollToHome();
        }

        /// <summary>
        /// The handler is added on Loaded and removed on Unloaded, so only loaded views follow
        /// layout changes. Removing it with a new delegate works because delegates with the same
        /// target and method compare equal.
        /// </summary>
        private void RootView_Loaded(object sender, RoutedEventArgs e) => AppSettings.LayoutChanged += new EventHandler(AppSettings_LayoutChanged);

        private void RootView_Unloaded(object sender, RoutedEventArgs e) => AppSettings.LayoutChanged -= new EventHandler(AppSettings_LayoutChanged);

        private void AppSettings_LayoutChanged(object sender, EventArgs e) => ApplyLayout();

        /// <summary>
        /// In horizontal mode the document sits in row 0 across three columns, with the content
        /// below in row 2. In vertical mode the document fills column 0 across three rows, with the
        /// content in column 2. Each mode shows only its own splitter.
        /// </summary>
        public void ApplyLayout() {
            if (AppSettings.GetInstance().Layout == AppSettings.LayoutDirection.Horizontal) {
                Grid.SetRow(DocumentViewer, 0);
                Grid.SetColumnSpan(DocumentViewer, 3);
                Grid.SetRowSpan(DocumentViewer, 1);
                HorizontalSplitter.Visibility = Visibility.Visible;
                VerticalSplitter.Visibility = Visibility.Collapsed;
                Grid.SetRow(ContentScroller, 2);
                Grid.SetColumn(ContentScroller, 0);
                Grid.SetColumnSpan(ContentScroller, 3);
                Grid.SetRowSpan(ContentScroller, 1);
                Grid.SetRow(ContentBorder, 2);
                Grid.SetColumn(ContentBorder, 0);
                Grid.SetColumnSpan(ContentBorder, 3);
                Grid.SetRowSpan(ContentBorder, 1);
                DocumentViewer.Margin = new Thickness(50d, 0d, 10d, 0d);
                ContentScroller.Margin = new Thickness(50d, 0d, 10d, 0d);
            } else {
                Grid.SetRow(DocumentViewer, 0);
                Grid.SetColumnSpan(DocumentViewer, 1);
                Grid.SetRowSpan(DocumentViewer, 3);
                HorizontalSplitter.Visibility = Visibility.Collapsed;
                VerticalSplitter.Visibility = Visibility.Visible;
                Grid.SetRow(ContentScroller, 0);
                Grid.SetColumn(ContentScroller, 2);
                Grid.SetColumnSpan(ContentScroller, 1);
                Grid.SetRowSpan(ContentScroller, 3);
                Grid.SetRow(ContentBorder, 0);
                Grid.SetColumn(ContentBorder, 2);
                Grid.SetColumnSpan(ContentBorder, 1);
                Grid.SetRowSpan(ContentBorder, 3);
                DocumentViewer.Margin = new Thickness(20d, 0d, 0d, 0d);
                ContentScroller.Margin = new Thickness(0d, 0d, 0d, 0d);
            }
        }

        /// <summary>
        /// With no argument this toggles the overlay: it is shown if collapsed and hidden
        /// otherwise. A value for show forces the choice instead. Showing needs a Question
        /// DataContext. Hiding is skipped under saved sessions, so there the overlay stays visible.
        /// </summary>
        internal void UpdateAnswerVisibility(bool? show = null) {
            bool visible = OverlayPanel.Visibility == Visibility.Collapsed;
            if (show.HasValue) visible = show.Value;
            if (visible) {
                var question = this.DataContext as Question;
                if (question == null) return;
                OverlayPanel.Visibility = Visibility.Visible;
                OverlayPanel.RefreshHint();
                if (ExamViewModel.Instance.IsLocked) {
                    OverlayPanel.ResultHeader.Visibility = Visibility.Visible;
                    OverlayPanel.CorrectAnswer.Visibility = Visibility.Visible;
                    OverlayPanel.Explanation.Visibility = Visibility.Visible;
                    OverlayPanel.ExplanationHeader.Visibility = Visibility.Visible;
                    OverlayPanel.CommentPanel.Visibility = Visibility.Visible;
                } else {
                    OverlayPanel.CommentPanel.Visibility = Visibility.Collapsed;
                    OverlayPanel.ResultHeader.Visibility = Visibility.Collapsed;
                    OverlayPanel.CorrectAnswer.Visibility = Visibility.Collapsed;
                    OverlayPanel.Explanation.Visibility = Visibility.Collapsed;
                    OverlayPanel.ExplanationHeader.Visibility = Visibility.Collapsed;
                }
            } else {
                if (!ExamViewModel.Instance.UseSavedSessions) {
                    OverlayPanel.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// The offset is subtracted from the current position, so a positive offset scrolls the
        /// content up.
        /// </summary>
        private void OnScrollRequested(object sender, double offset) {
            ContentScroller.ScrollToVerticalOffset(ContentScroller.VerticalOffset - offset);
        }

        private void SaveAnswer() {
            var question = this.DataContext as Question;
            if (question != null) {
                readNewUserAnswer();
                if (OverlayPanel.Visibility == Visibility.Visible) {
                    OverlayPanel.RefreshHint();
                }
            }
        }

        internal void readNewUserAnswer() {
            var question = this.DataContext as Question;
            if (question != null) {
                if (cursor.Visibility == Visibility.Visible) {
                    // Adding 17 back turns the marker's top-left position into the clicked point.
                    var point = new Point(Canvas.GetLeft(cursor) + 17d, Canvas.GetTop(cursor) + 17d);
                    question.UserAnswer = JsonConvert.SerializeObject(point);
                    question.StoredAnswer = question.UserAnswer;
                } else {
                    // A hidden marker means no answer, so both fields are emptied.
                    question.UserAnswer = "";
                    question.StoredAnswer = "";
                }
                updateSessionItem();
            }
        }

        internal void ClearAnswer() {
            var question = this.DataContext as Question;
            if (question != null) {
                question.UserAnswer = "";
                Canvas.SetLeft(cursor, -30d);
                Canvas.SetTop(cursor, -30d);
                cursor.Visibility = Visibility.Hidden;
                // Because the marker is now hidden, this clears UserAnswer and StoredAnswer and
                // updates the session attempt. The next call writes the same empty answer a second
                // time.
                readNewUserAnswer();
                updateSessionItem();
                if (OverlayPanel.Visibility == Visibility.Visible) {
                    OverlayPanel.RefreshHint();
                }
            }
        }

        private void updateSessionItem() {
            var question = this.DataContext as Question;
            if (question != null) {
                // The attempt is looked up by question id. When none is found, only the Question
                // object changes and nothing is persisted.
                ExamAttempt sessionItem = ExamViewModel.Instance.CurrentSession.FindAttempt(question.Id);
                if (sessionItem != null) {
                    // The session record's Answer receives the answer text.
                    sessionItem.Answer = question.UserAnswer;
                    // The returned task is not awaited, so this method returns before the update
                    // finishes.
                    SessionItemRepository.UpdateAsync(sessionItem);
                }
            }
        }

        private void DocumentViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e) {
            // Only Ctrl on its own matches this check. Those wheel events are marked handled so
            // the document viewer does not act on them. Other combinations, such as Ctrl+Shift,
            // and plain wheel input pass through.
            if (Keyboard.Modifiers == ModifierKeys.Control) {
                e.Handled = true;
            }
        }
    }
}
