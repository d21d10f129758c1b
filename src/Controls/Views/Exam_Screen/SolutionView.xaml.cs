/*
 * Shows the correct answer and explanation for a Question set as the DataContext, and passes mouse
 * wheel movement on to listeners. When the context changes, OnDataContextChanged fills the
 * explanation, sets the question image for some kinds, and draws green answer markers on
 * AnswerCanvas from the JSON in RightAnswers, whose shape depends on the question kind.
 * RefreshHint is called separately and picks the hint panel from the rounded score.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Newtonsoft.Json;
using Simulator.DataClasses;
using Image = System.Windows.Controls.Image;

namespace Simulator.Controls.Views.Exam_Screen {
    /// <summary>
    /// 試題作答畫面使用者控制項；依試題類型在畫布上繪製正確答案區域
    /// </summary>
    public partial class SolutionView : UserControl {

        /// <summary>
        /// Raised by both wheel handlers with the raw wheel Delta, so subscribers get positive
        /// values when the wheel turns away from the user.
        /// </summary>
        public event EventHandler<double> WheelScrolled; // 滑鼠滾輪事件

        /// <summary>
        /// 使用者控制項初始化方法
        /// </summary>
        public SolutionView() {
            InitializeComponent();
        }

        /// <summary>
        /// 試題資料變更事件回呼函式；清除畫布上的子元素；依試題類型在畫布上繪製正確答案區域
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
            // This clears the previous question's answer before the new one is drawn. A null or
            // non-Question context leaves the canvas empty.
            AnswerCanvas.Children.Clear();
            Question question = this.DataContext as Question;
            if (question != null) {
                Explanation.Document = ServiceClasses.XamlTextHelper.HtmlToDocument(question.Explanation);
                // The image is shown only for kinds at or after Quaternary in enum order; earlier
                // kinds clear it.
                QuestionImage.Source = question.Kind >= ContentObjectKind.Quaternary ? question.Image : null;
                switch (question.Kind) {
                    case ContentObjectKind.Quaternary:
                        // Any exception while parsing RightAnswers or building shapes is
                        // swallowed, so a malformed answer leaves the canvas holding whatever was
                        // added before the failure.
                        try {
                            // RightAnswers here holds one JSON Rect; the rectangle takes its size
                            // and canvas position from it, and its fill alpha of 50 keeps the
                            // image visible beneath.
                            Rect answerRect = JsonConvert.DeserializeObject<Rect>(question.RightAnswers);
                            Rectangle rectangle = new Rectangle { Stroke = Brushes.Green, StrokeThickness = 2, Fill = new SolidColorBrush(Color.FromArgb(50, 20, 150, 20)), Width = answerRect.Width, Height = answerRect.Height };
                            AnswerCanvas.Children.Add(rectangle);
                            Canvas.SetLeft(rectangle, answerRect.X);
                            Canvas.SetTop(rectangle, answerRect.Y);
                        }
                        catch {
                        }
                        break;
                    case ContentObjectKind.Quinary:
                        try {
                            List<WindowPlacement> placements = JsonConvert.DeserializeObject<List<WindowPlacement>>(question.RightAnswers);
                            // Only placements whose DisplayIndex is 1 get a marker, each drawn the
                            // same way as the single Quaternary rectangle.
                            foreach (WindowPlacement placement in placements.Where(x => x.DisplayIndex == 1)) {
                                Rectangle marker = new Rectangle { Stroke = Brushes.Green, StrokeThickness = 2, Fill = new SolidColorBrush(Color.FromArgb(50, 20, 150, 20)), Width = placement.Bounds.Width, Height = placement.Bounds.Height };
                                AnswerCanvas.Children.Add(marker);
                                Canvas.SetLeft(marker, placement.Bounds.X);
                                Canvas.SetTop(marker, placement.Bounds.Y);
                            }
                        }
                        catch {
                        }
                        break;
                    case ContentObjectKind.Senary:
                        try {
                            TreeNode tree = JsonConvert.DeserializeObject<TreeNode>(question.RightAnswers);
                            if (question.Image != null) {
                                // The scale turns image pixels into 96-DPI units, and dividing by
                                // it turns label coordinates back into pixels: at 192 DPI scaleX
                                // is 0.5, so a label at X 100 crops from pixel 200.
                                double scaleX = 96 / question.Image.DpiX;
                                double scaleY = 96 / question.Image.DpiY;
                                foreach (TreeNode child in tree.Children) {
                                    // The crop comes from the child's Label rather than the
                                    // category, so the same label image is drawn once at each
                                    // category position.
                                    foreach (DoubleRect category in child.Categories) {
                                        DoubleRect region = new DoubleRect(child.Label.X, child.Label.Y, child.Label.WidthValue, child.Label.HeightValue);
                                        int cropX = (int)(Math.Round(region.X / scaleX) - 0);
                                        int cropY = (int)(Math.Round(region.Y / scaleY) - 0);
                                        int cropWidth = (int)(Math.Round(region.WidthValue / scaleX) - 0);
                                        int cropHeight = (int)(Math.Round(region.HeightValue / scaleY) - 0);
                                        Int32Rect crop = new Int32Rect(cropX, cropY, cropWidth, cropHeight);
                                        // Clipping a negative origin shrinks the size by the
                                        // overshoot: X -10 with Width 50 becomes X 0, Width 40. A
                                        // size still below zero is then floored at 0.
                                        if (0 > crop.X) {
                                            crop.Width += crop.X;
                                            crop.X = 0;
                                        }
                                        if (0 > crop.Y) {
                                            crop.Height += crop.Y;
                                            crop.Y = 0;
                                        }
                                        if (0 > crop.Width) crop.Width = 0;
                                        if (0 > crop.Height) crop.Height = 0;
                                        Border frame = new Border { BorderThickness = new Thickness(2), BorderBrush = Brushes.Green, Child = new Image { Source = new CroppedBitmap(question.Image, crop), Stretch = Stretch.None } };
                                        AnswerCanvas.Children.Add(frame);
                                        // Offsetting by the 2-pixel border thickness makes the
                                        // image content start exactly at the category's X and Y.
                                        Canvas.SetLeft(frame, category.X - 2);
                                        Canvas.SetTop(frame, category.Y - 2);
                                    }
                                }
                            }
                        }
                        catch {
                        }
                        break;
                    default:
                        AnswerCanvas.Children.Clear();
                        break;
                }
            }
        }
        /// <summary>
        /// Shows the select hint only when the score rounds to exactly 1000 and the mark hint
        /// otherwise, and collapses every hint when there is no Question. DrawAnswerHint is
        /// collapsed on every path. Math.Round rounds halves to even, so 999.5 becomes 1000 and
        /// 999.4 becomes 999.
        /// </summary>
        public void RefreshHint() {
            Question question = this.DataContext as Question;
            if (question != null) {
                double value = Math.Round(question.CalculateScore(), 0);
                if (1000 == value) {
                    SelectAnswerHint.Visibility = Visibility.Visible;
                    DrawAnswerHint.Visibility = Visibility.Collapsed;
                    MarkAnswerHint.Visibility = Visibility.Collapsed;
                }
                else {
                    SelectAnswerHint.Visibility = Visibility.Collapsed;
                    DrawAnswerHint.Visibility = Visibility.Collapsed;
                    MarkAnswerHint.Visibility = Visibility.Visible;
                }
            }
            else {
                SelectAnswerHint.Visibility = Visibility.Collapsed;
                DrawAnswerHint.Visibility = Visibility.Collapsed;
                MarkAnswerHint.Visibility = Visibility.Collapsed;
            }
        }

        private void OnExplanationMouseWheel(object sender, MouseWheelEventArgs e) {
            WheelScrolled?.Invoke(this, e.Delta);
        }
        /// <summary>
        /// Handled is set on every call after WheelScrolled is raised, so the wheel input ends here
        /// and its delta reaches only the subscribers.
        /// </summary>
        private void OnExplanationPreviewMouseWheel(object sender, MouseWheelEventArgs e) {
            if (Keyboard.Modifiers == ModifierKeys.Control) {
                e.Handled = true;
            }
            WheelScrolled?.Invoke(this, e.Delta);
            e.Handled = true;
        }
    }
}
