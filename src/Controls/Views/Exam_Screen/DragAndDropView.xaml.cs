/*
 * A WPF control for a drag-and-drop exam question: the question HTML sits beside or above a canvas
 * built from crops of one question image. When the DataContext changes, the RightAnswers JSON is
 * parsed into a tree, target regions and answer tiles are cut from the image, and earlier
 * placements are restored from UserAnswer. Clicking a tile starts a drag in DraggedTile, the copy
 * follows the mouse over the canvas, and releasing it over a region places it there. Each release
 * writes the placed tiles back into the question and its session attempt, as pairs of position
 * indexes from the markup tree.
 */
using Newtonsoft.Json;
using Simulator.DataClasses;
using Simulator.ServiceClasses;
using Simulator.Repos;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Simulator.Controls.Views.Exam_Screen
{
    /// <summary>
    /// Interaction logic for DragAndDropView.xaml
    /// </summary>
    public partial class DragAndDropView : UserControl
    {
        /// <summary>
        /// Null when no drag is in progress; otherwise the floating tile, whose Tag holds the bank
        /// tile it stands for.
        /// </summary>
        public AnswerTile DraggedTile = null;

        public DragAndDropView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Rebuilds the whole canvas for the new question, so any placement made for the previous
        /// question is discarded first.
        /// </summary>
        private void this_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ApplyLayout();

            AnswerCanvas.Children.Clear();

            var vm = DataContext as Question;
            if (vm == null) return;
            // The question text is shown even when there is no image; without an image no regions
            // or tiles are built.
            QuestionViewer.Document = XamlTextHelper.HtmlToDocument(vm.QuestionHtml);
            image.Source = vm.Image;
            if (vm.Image == null) return;

            // Markup rectangles are in 96-dpi units, so dividing by this rate turns them into
            // image pixels: at DpiX 144 the rate is 0.667 and X = 60 becomes pixel 90; a 96-dpi
            // image gives rate 1 and leaves values unchanged.
            double x_dpi_rate = 96.0 / vm.Image.DpiX;
            double y_dpi_rate = 96.0 / vm.Image.DpiY;

            // gegevens opnieuw inlezen uit string ivm dpi herberekeningen
            TreeNode dataset = JsonConvert.DeserializeObject<TreeNode>(vm.RightAnswers);

            // first make question images (statice) insertable
            foreach (DoubleRect image in dataset.Categories)
            {
                // maak een image object aan
                RegionImage dragableImage = null;


                // Top-level categories become drop regions that have no answer tile of their own.
                dragableImage = new RegionImage(image);
                DoubleRect corrected_image = new DoubleRect(
                        image.X,
                        image.Y,
                        image.WidthValue,
                        image.HeightValue
                        );

                // correcteer waarden, want als applicatie gestart wordt op ander scherm, dan kunnen wartes anders zijn
                System.Windows.Int32Rect sourceRect = new Int32Rect((int)Math.Round(corrected_image.X / x_dpi_rate),
                    (int)Math.Round(corrected_image.Y / y_dpi_rate),
                    (int)Math.Round(corrected_image.WidthValue / x_dpi_rate),
                    (int)Math.Round(corrected_image.HeightValue / y_dpi_rate));

                // correct extreme faults
                if (vm.Image.Width / x_dpi_rate < sourceRect.X + sourceRect.Width) sourceRect.Width = (int)Math.Round(vm.Image.Width / x_dpi_rate) - sourceRect.X;
                // Width and Height are in device-independent units, so dividing by the rate gives
                // the pixel size: a 400-wide image at 144 dpi is 600 px, and a rect at X 550 with
                // width 100 is cut to width 50.
                if (vm.Image.Height / y_dpi_rate < sourceRect.Y + sourceRect.Height) sourceRect.Height = (int)Math.Round(vm.Image.Height / y_dpi_rate) - sourceRect.Y;
                // CroppedBitmap needs a positive size, so a rect that lies fully outside the image
                // is skipped and no region is added for it.
                if ((sourceRect.Width <= 0) || (sourceRect.Height <= 0))
                { continue; }

                dragableImage.image.Source = new CroppedBitmap(vm.Image, sourceRect);

                // Regions react to the mouse only for highlighting; the handlers do nothing unless
                // a tile is being dragged.
                dragableImage.MouseMove += DragableImage_MouseMove;
                dragableImage.MouseLeave += DragableImage_MouseLeave;

                // Inserting at index 0 puts regions ahead of all tiles in Children, so tiles added
                // later are drawn on top of them.
                AnswerCanvas.Children.Insert(0, dragableImage);
            }
            // second make questions (dynamic) available
            foreach (TreeNode imageData in dataset.Children)
            {
                // Each child node's Label is one answer tile in the bank.
                AnswerTile dragableImageData = new AnswerTile(imageData.Label);
                DoubleRect corrected_image = new DoubleRect(
                        imageData.Label.X,
                        imageData.Label.Y,
                        imageData.Label.WidthValue,
                        imageData.Label.HeightValue
                        );

                // correcteer waarden, want als applicatie gestart wordt op ander scherm, dan kunnen wartes anders zijn
                System.Windows.Int32Rect sourceRect = new Int32Rect((int)Math.Round(corrected_image.X / x_dpi_rate),
                    (int)Math.Round(corrected_image.Y / y_dpi_rate),
                    (int)Math.Round(corrected_image.WidthValue / x_dpi_rate),
                    (int)Math.Round(corrected_image.HeightValue / y_dpi_rate));

                // correct extreme faults
                if (vm.Image.Width / x_dpi_rate < sourceRect.X + sourceRect.Width) sourceRect.Width = (int)Math.Round(vm.Image.Width / x_dpi_rate) - sourceRect.X;
                if (vm.Image.Height / y_dpi_rate < sourceRect.Y + sourceRect.Height) sourceRect.Height = (int)Math.Round(vm.Image.Height / y_dpi_rate) - sourceRect.Y;
                // Here the start is clamped to the image after the width clamp, so a negative X
                // keeps the width it already had.
                if (sourceRect.X < 0) sourceRect.X = 0;
                if (sourceRect.Y < 0) sourceRect.Y = 0;

                if ((sourceRect.Width <= 0) || (sourceRect.Height <= 0))
                { continue; }


                // Normal marks a bank tile; clicking it starts a new drag instead of moving a
                // placement.
                dragableImageData.state = AnswerTile.TileState.normal;
                dragableImageData.image.Source = new CroppedBitmap(vm.Image, sourceRect);
                // With saved sessions no click handler is attached, so tiles cannot be dragged.
                if (!ExamViewModel.Instance.UseSavedSessions) dragableImageData.MouseLeftButtonDown += DragableImage_LeftMouseButtonDown;

                AnswerCanvas.Children.Add(dragableImageData);


                // A child's own categories are further drop regions, built the same way as the
                // top-level ones.
                foreach (DoubleRect image in imageData.Categories)
                {
                    // maak een image object aan
                    RegionImage dragableImage = null;


                    dragableImage = new RegionImage(image);
                    corrected_image = new DoubleRect(
                            image.X,
                            image.Y,
                            image.WidthValue,
                            image.HeightValue
                            );


                    // correcteer waarden, want als applicatie gestart wordt op ander scherm, dan kunnen wartes anders zijn
                    sourceRect = new Int32Rect((int)Math.Round(corrected_image.X / x_dpi_rate),
                        (int)Math.Round(corrected_image.Y / y_dpi_rate),
                        (int)Math.Round(corrected_image.WidthValue / x_dpi_rate),
                        (int)Math.Round(corrected_image.HeightValue / y_dpi_rate));

                    // correct extreme faults
                    if (vm.Image.Width / x_dpi_rate < sourceRect.X + sourceRect.Width) sourceRect.Width = (int)Math.Round(vm.Image.Width / x_dpi_rate) - sourceRect.X;
                    if (vm.Image.Height / y_dpi_rate < sourceRect.Y + sourceRect.Height) sourceRect.Height = (int)Math.Round(vm.Image.Height / y_dpi_rate) - sourceRect.Y;
                    if (sourceRect.X < 0) sourceRect.X = 0;
                    if (sourceRect.Y < 0) sourceRect.Y = 0;

                    if ((sourceRect.Width <= 0) || (sourceRect.Height <= 0))
                    { continue; }

                    dragableImage.image.Source = new CroppedBitmap(vm.Image, sourceRect);

                    dragableImage.MouseMove += DragableImage_MouseMove;
                    dragableImage.MouseLeave += DragableImage_MouseLeave;

                    AnswerCanvas.Children.Insert(0, dragableImage);
                }
            }

            // Stays null when UserAnswer is empty or not valid JSON, and then no placements are
            // restored.
            List<Dimensions> userDataList = null;
            try
            {
                userDataList = JsonConvert.DeserializeObject<List<Dimensions>>(vm.UserAnswer);
            }
            catch { }
            if (userDataList != null)
                foreach (Dimensions userData in userDataList)
                {
                    if (userData == null) continue;

                    // Width holds the tile's position index and Height the region's, in the form
                    // written by the drop handler.
                    AnswerTile bankTile = FindTile(userData.Width);
                    RegionImage region = FindRegion(userData.Height);

                    // A pair whose tile or region is no longer found in the markup is dropped
                    // silently.
                    if ((region != null) && (bankTile != null))
                    {
                        // The placed tile takes the region's bounds, so it covers that region
                        // exactly.
                        AnswerTile placedTile = new AnswerTile(region.Bounds);
                        placedTile.image.Source = bankTile.image.Source;
                        placedTile.state = AnswerTile.TileState.animation;
                        // Tag holds the Dimensions so readNewUserAnswer can serialize this
                        // placement again unchanged.
                        placedTile.Tag = userData;
                        if (!ExamViewModel.Instance.UseSavedSessions) placedTile.MouseLeftButtonDown += DragableImage_LeftMouseButtonDown;
                        AnswerCanvas.Children.Add(placedTile);
                    }
                }


            // A locked session opens with the solution panel shown; otherwise it starts hidden.
            if (ExamViewModel.Instance.IsLocked)
                SolutionPanel.Visibility = Visibility.Visible;
            else
                SolutionPanel.Visibility = Visibility.Collapsed;

            // The question viewer keeps its scroll position across DataContext changes, so it is
            // reset to the top for each new question.
            ScrollViewer svScrollViewer = QuestionViewer.Template.FindName("PART_ContentHost", QuestionViewer) as ScrollViewer;
            svScrollViewer?.ScrollToHome();
        }

        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            // LayoutChanged is a static event, so the handler is removed again on Unloaded so the
            // settings do not keep a reference to this control.
            AppSettings.LayoutChanged += AppSettings_LayoutChanged;
        }
        private void this_Unloaded(object sender, RoutedEventArgs e)
        {
            AppSettings.LayoutChanged -= AppSettings_LayoutChanged;
        }
        private void AppSettings_LayoutChanged(object sender, EventArgs e)
        {
            ApplyLayout();

        }
        /// <summary>
        /// Moves the question viewer and the answer area between a stacked layout (horizontal
        /// setting) and a side-by-side one, and shows only the matching splitter.
        /// </summary>
        public void ApplyLayout()
        {
            // devide layout screen 's
            if (AppSettings.GetInstance().Layout == AppSettings.LayoutDirection.Horizontal)
            {
                // Horizontal: the question takes row 0 across all three columns and the answers
                // take row 2.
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
                // Vertical: the question takes column 0 across all three rows and the answers take
                // column 2.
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
        /// Highlights the region under the mouse, but only while a tile is being dragged.
        /// </summary>
        private void DragableImage_MouseMove(object sender, MouseEventArgs e)
        {
            if (DraggedTile == null) return;

            RegionImage region = sender as RegionImage;
            region.Highlight(true);
        }

        private void DragableImage_MouseLeave(object sender, MouseEventArgs e)
        {
            if (DraggedTile == null) return;

            RegionImage region = sender as RegionImage;
            region.Highlight(false);
        }

        /// <summary>
        /// Starts a drag from a bank tile, or picks up a tile already placed on a region.
        /// </summary>
        private void DragableImage_LeftMouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            AnswerTile tile = sender as AnswerTile;
            // The bank tile itself stays put; a copy is dragged, so the same answer can be placed
            // on more than one region.
            if (tile.state == AnswerTile.TileState.normal)
            {
                // start dragging
                AnswerTile copy = new AnswerTile(tile.Bounds);
                copy.image.Source = tile.image.Source;
                copy.state = AnswerTile.TileState.normal;
                // The copy gets the click handler so that, once placed, it can be picked up again.
                copy.MouseLeftButtonDown += DragableImage_LeftMouseButtonDown;
                AnswerCanvas.Children.Add(copy);
                DraggedTile = copy;
                DraggedTile.Tag = tile;
                // With hit testing off, the mouse goes to the regions and the canvas underneath
                // instead of the dragged tile.
                DraggedTile.IsHitTestVisible = false;
            }
            else
            {
                // this one is already dragging, stop dragging
                DraggedTile = tile;
                // A placed tile's Tag holds its Dimensions, not a tile. It is swapped for the
                // matching bank tile so the drop code can read markupRect from it.
                if (tile.Tag is Dimensions)
                {
                    AnswerTile bankTile = FindTile((tile.Tag as Dimensions).Width);
                    DraggedTile.Tag = bankTile;
                }
                else
                    DraggedTile.Tag = tile;
                // The picked-up tile keeps its animation state, so if it is released off any
                // region the release handler removes it and its answer is gone.
                DraggedTile.IsHitTestVisible = false;
            }
        }
        /// <summary>
        /// Returns the first AnswerTile in canvas order whose markup rect has the given position
        /// index, or null if none matches.
        /// </summary>
        public AnswerTile FindTile(int id)
        {
            // The markup is parsed again on each call and is not cached.
            TreeNode data = LoadPageMarkup();

            foreach (var child in AnswerCanvas.Children)
            {
                if (child is AnswerTile)
                {
                    if (data.FindPosition((child as AnswerTile).markupRect) == id)
                        return child as AnswerTile;
                }
            }

            return null;
        }
        /// <summary>
        /// Same lookup as FindTile, but over the drop regions.
        /// </summary>
        public RegionImage FindRegion(int id)
        {
            TreeNode data = LoadPageMarkup();

            foreach (var child in AnswerCanvas.Children)
            {
                if (child is RegionImage)
                {
                    if (data.FindPosition((child as RegionImage).markupRect) == id)
                        return child as RegionImage;
                }
            }

            return null;
        }

        /// <summary>
        /// Parses the question's RightAnswers into a tree; returns null with no Question or when
        /// the JSON cannot be parsed.
        /// </summary>
        public TreeNode LoadPageMarkup()
        {
            var vm = DataContext as Question;
            if (vm == null) return null;

            try
            {
                return JsonConvert.DeserializeObject<TreeNode>(vm.RightAnswers);
            }
            catch
            {
                return null;
            }

        }


        /// <summary>
        /// Ends a drag: drops the tile on the region under the mouse, or discards it when no region
        /// is hit.
        /// </summary>
        private void storage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Becomes true once the tile has been dropped on a region.
            bool wasRemoved = false;
            if (DraggedTile != null)
            {
                var mousePoint = e.GetPosition(AnswerCanvas); // mouse in storage
                // Hit testing is restored so the tile can be clicked again after it is placed.
                DraggedTile.IsHitTestVisible = true;
                for (int index = 0; index < AnswerCanvas.Children.Count; index++)
                {
                    var child = AnswerCanvas.Children[index];

                    if (child is RegionImage)
                    {
                        RegionImage region = child as RegionImage;
                        DoubleRect box = region.Bounds;
                        // Regions are tested in canvas order; the bounds are those set by the
                        // RegionImage constructor.
                        if (box.contains(mousePoint.X, mousePoint.Y))
                        {
                            // drop the element here
                            TreeNode data = LoadPageMarkup();
                            // This is always the bank tile: a new drag stores it in Tag, and
                            // picking up a placed tile swaps its Dimensions for it.
                            AnswerTile draggingElement = DraggedTile.Tag as AnswerTile;

                            // verwijder eventuele bestaande beelden
                            for (int key = 0; key < AnswerCanvas.Children.Count; key++)
                            {
                                var child2 = AnswerCanvas.Children[key];

                                if (child2 is AnswerTile)
                                {
                                    DoubleRect box2 = (child2 as AnswerTile).Bounds;
                                    // The dragged tile itself is not an earlier placement.
                                    if (child2 != DraggedTile && box2.IsSameAs(box))
                                    {
                                        // the element here should be removed
                                        AnswerCanvas.Children.Remove(child2 as AnswerTile);
                                    }
                                }
                            }

                            // Answers are stored as position indexes in the markup tree: Width for
                            // the tile, Height for the region.
                            Dimensions moveObject = new Dimensions
                            {
                                Width = data.FindPosition(draggingElement.markupRect),
                                Height = data.FindPosition(new DoubleRect(region.markupRect)),
                            };

                            // Moving the dragged tile onto the region's bounds also makes its
                            // bounds match any later placement on the same region.
                            DraggedTile.Bounds = region.Bounds;
                            // place the dragging element in the holder
                            DraggedTile.state = AnswerTile.TileState.animation;
                            DraggedTile.Tag = moveObject;
                            wasRemoved = true;
                        }
                        // Every region loses its highlight, whether or not it received the tile.
                        region.Highlight(false);
                    }
                }
            }

            // A tile released off any region is removed, whether it was a new copy or a placement
            // being moved.
            if (!wasRemoved && DraggedTile != null) AnswerCanvas.Children.Remove(DraggedTile);
            DraggedTile = null;
            // Runs on every release, even without a drag, so the stored answer always matches the
            // canvas.
            updateUserAnswer();
        }

        private void storage_MouseMove(object sender, MouseEventArgs e)
        {
            if (DraggedTile == null) return;
            var mousePoint = e.GetPosition(AnswerCanvas); // mouse in storage

            // The tile's top-left corner follows the mouse pointer within the canvas.
            Canvas.SetLeft(DraggedTile, mousePoint.X);
            Canvas.SetTop(DraggedTile, mousePoint.Y);

        }

        internal void ToggleSolutionPanel(bool? forceShow = null)
        {
            // With no argument the solution panel visibility flips. A forced value overrides the flip.
            var show = SolutionPanel.Visibility == Visibility.Collapsed;
            // Callers can pass true or false to show or hide the panel no matter what state it is
            // in now.
            if (forceShow.HasValue) show = forceShow.Value;


            if (show)
            {
                var vm = DataContext as Question;
                // Nothing is shown without a Question, even when the panel was asked to open.
                if (vm == null) return;

                SolutionPanel.Visibility = Visibility.Visible;
                SolutionPanel.RefreshHint();

                // The result, answer, explanation and comment show only in locked sessions.
                if (ExamViewModel.Instance.IsLocked)
                {
                    SolutionPanel.ResultHeader.Visibility = Visibility.Visible;
                    SolutionPanel.CorrectAnswer.Visibility = Visibility.Visible;
                    SolutionPanel.Explanation.Visibility = Visibility.Visible;
                    SolutionPanel.ExplanationHeader.Visibility = Visibility.Visible;
                    SolutionPanel.CommentPanel.Visibility = Visibility.Visible;
                }
                else
                {
                    SolutionPanel.ResultHeader.Visibility = Visibility.Collapsed;
                    SolutionPanel.CorrectAnswer.Visibility = Visibility.Collapsed;
                    SolutionPanel.Explanation.Visibility = Visibility.Collapsed;
                    SolutionPanel.ExplanationHeader.Visibility = Visibility.Collapsed;
                    SolutionPanel.CommentPanel.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                // With saved sessions the panel cannot be hidden.
                if (!ExamViewModel.Instance.UseSavedSessions)
                {
                    SolutionPanel.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Saves the canvas answer, then refreshes the hint if the solution panel is open.
        /// </summary>
        private void updateUserAnswer()
        {
            Question vm = DataContext as Question;
            if (vm != null)
            {
                readNewUserAnswer();
                if (SolutionPanel.Visibility == Visibility.Visible)
                {
                    SolutionPanel.RefreshHint();
                }
            }
        }

        /// <summary>
        /// Ctrl with the mouse wheel is marked handled so the question viewer does not act on it.
        /// </summary>
        private void QuestionViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// The answer is the list of Dimensions from every placed tile (animation state); bank
        /// tiles are skipped.
        /// </summary>
        internal void readNewUserAnswer()
        {
            Question vm = DataContext as Question;
            if (vm != null)
            {
                List<Dimensions> answers = new List<Dimensions>();
                foreach (var child in AnswerCanvas.Children)
                {
                    if (child is AnswerTile)
                    {
                        AnswerTile tile = child as AnswerTile;
                        if (tile.state == AnswerTile.TileState.animation) answers.Add(tile.Tag as Dimensions);
                    }
                }
                // No placements give an empty string rather than an empty JSON list.
                if (0 < answers.Count)
                {
                    vm.UserAnswer = JsonConvert.SerializeObject(answers);
                    vm.StoredAnswer = vm.UserAnswer;
                }
                else
                {
                    vm.UserAnswer = "";
                    vm.StoredAnswer = "";
                }
                // Copies the new answer into the session attempt so it is saved.
                updateSessionItem();
            }
        }

        /// <summary>
        /// Removes every placed tile and stores the now empty answer.
        /// </summary>
        internal void ClearSelectedAnswers()
        {
            Question vm = DataContext as Question;
            if (vm != null)
            {
                // Walking backwards keeps the indexes still to be visited valid while children are
                // removed.
                for (int i = AnswerCanvas.Children.Count - 1; i >= 0; i--)
                {
                    if (AnswerCanvas.Children[i] is AnswerTile)
                        if ((AnswerCanvas.Children[i] as AnswerTile).state == AnswerTile.TileState.animation)
                            AnswerCanvas.Children.Remove(AnswerCanvas.Children[i]);
                }
                readNewUserAnswer();
                updateSessionItem();
                if (SolutionPanel.Visibility == Visibility.Visible)
                {
                    SolutionPanel.RefreshHint();
                }
            }
        }

        /// <summary>
        /// Copies UserAnswer into the current session's attempt for this question; nothing is saved
        /// when no attempt is found.
        /// </summary>
        private void updateSessionItem()
        {
            Question vm = DataContext as Question;
            if (vm != null)
            {
                ExamAttempt item = ExamViewModel.Instance.CurrentSession.FindAttempt(vm.Id);
                if (item != null)
                {
                    // The session item keeps the answer JSON in Answer.
                    item.Answer = vm.UserAnswer;
                    // The returned task is not awaited here.
                    SessionItemRepository.UpdateAsync(item);
                }
            }
        }
    }
}
